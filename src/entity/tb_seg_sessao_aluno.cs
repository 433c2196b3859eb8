/*
 * Row of tb_seg_sessao_aluno with an origin type and id, a text and a status, read through
 * ModelBase.getList.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_seg_sessao_aluno : ModelBase<tb_seg_sessao_aluno>
    {
        public string DS_TEXTO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_ORIGEM { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? TP_ORIGEM { get; set; }
    }
}
