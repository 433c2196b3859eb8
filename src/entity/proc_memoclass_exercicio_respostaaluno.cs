/*
 * Calls proc_memoclass_exercicio_respostaaluno with @ID_ALUNO, @ID_EXERCICIO, @ID_PASSAPORTE,
 * @NR_GOALS_OK and @NR_GOALS_TOT in declared order; nulls go as SQL NULL, and Execute returns ret
 * or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_exercicio_respostaaluno : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public long? ID_ALUNO { get; set; }
        public long? ID_EXERCICIO { get; set; }
        public string ID_PASSAPORTE { get; set; }
        public long? NR_GOALS_OK { get; set; }
        public long? NR_GOALS_TOT { get; set; }
    }
}
