/*
 * Row shape of tb_mytext; as with every ModelBase entity, getList builds its WHERE from the filled
 * properties that match the table's columns, joined by AND.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_mytext : ModelBase<tb_mytext>
    {
        public string DS_TITULO { get; set; }
        public long? ID_MEMO_TEXTO { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? NR_MSG { get; set; }
        public long? NR_MSG_ABERTAS { get; set; }
        public string DS_INTRO { get; set; }
        public string DS_TEXTO { get; set; }
        public long? ID_NIVEL { get; set; }
        public string NIVEL { get; set; }
    }
}
