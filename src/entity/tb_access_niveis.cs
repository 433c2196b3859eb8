/*
 * Declares the row shape over ModelBase<tb_access_niveis> with four settable properties; FL_ATIVO
 * is long? rather than bool, so it holds a number or null.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_access_niveis : ModelBase<tb_access_niveis>
    {
        public long? CODIGO { get; set; }
        public string NIVEL { get; set; }
        public long? FL_ATIVO { get; set; }
        public string DS_IDIOMA { get; set; }
    }
}
