using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_evento_aluno : ModelBase<tb_evento_aluno>
    {
        public int? FL_SITUACAO { get; set; }
        public long? ID_EVENTO { get; set; }
    }
}
