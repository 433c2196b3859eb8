/*
 * Pair of student and text ids read from tb_mytext_aluno through ModelBase.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_mytext_aluno : ModelBase<tb_mytext_aluno>
    {
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_TEXTO { get; set; }
    }
}
