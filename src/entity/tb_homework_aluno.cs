using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework_aluno : ModelBase<tb_homework_aluno>
    {
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_HOMEWORK { get; set; }
    }
}
