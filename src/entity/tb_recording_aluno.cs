/*
 * Row of tb_recording_aluno with ids ID_ALUNO, ID_MEMO_RECORDING, ID_TURMA and ID_SEQ; setting any
 * of them before getList narrows the rows returned.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_recording_aluno : ModelBase<tb_recording_aluno>
    {
        public string DS_AUDIO_ALUNO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_RECORDING { get; set; }
        public long? ID_TURMA { get; set; }
        public long? ID_SEQ { get; set; }
        public long? ID_SITUACAO { get; set; }
        public string DS_TITULO { get; set; }
        public string NM_ALUNO { get; set; }
    }
}
