using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memo_exercicio_aluno : ModelBase<tb_memo_exercicio_aluno>
    {
        public string DS_AUDIO { get; set; }
        public string DS_IMAGEM { get; set; }
        public string DS_PACOTE { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_TITULO { get; set; }
        public string DS_VIDEO { get; set; }
        public DateTime? DT_LIBERACAO { get; set; }
        public long? FL_CHECKPOINT { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_EXERCICIO { get; set; }
        public long? ID_EXERCICIO_DIFER { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_PACOTE { get; set; }
        public long? ID_SEQ { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_TIPO { get; set; }
        public long? ID_TURMA { get; set; }
    }
}
