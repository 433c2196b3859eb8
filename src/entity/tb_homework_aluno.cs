/*
 * Declares the row shape over ModelBase<tb_homework_aluno>; the ids and the QTD_EXERCICIO and
 * QTD_FEITO counters are long?, so unset values stay null rather than 0.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework_aluno : ModelBase<tb_homework_aluno>
    {
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_HOMEWORK { get; set; }
        public long? ID_TURMA { get; set; }
        public long? ID_SITUACAO { get; set; }
        public string DS_TITULO { get; set; }
        public string NM_ALUNO { get; set; }
        public long? QTD_EXERCICIO { get; set; }
        public long? QTD_FEITO { get; set; }
    }
}
