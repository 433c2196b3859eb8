/*
 * Declares the row shape over ModelBase<tb_evento_aluno>; FL_SITUACAO is int? and both ids are
 * long?, so unset values stay null.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_evento_aluno : ModelBase<tb_evento_aluno>
    {
        public int? FL_SITUACAO { get; set; }
        public long? ID_EVENTO { get; set; }
        public long? ID_ALUNO { get; set; }
        public string DS_NOME { get; set; }
        public string DH_ALT_TEXT { get; set; }
    }
}
