/*
 * Row of tb_mytext_turma pairing a text with its FL_LIBERADO flag, read through ModelBase.getList.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_mytext_turma : ModelBase<tb_mytext_turma>
    {
        public string DS_TITULO { get; set; }
        public int? FL_LIBERADO { get; set; }
        public long? ID_MEMO_TEXTO { get; set; }
    }
}
