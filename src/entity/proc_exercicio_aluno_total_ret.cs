/*
 * Four int counters filled from columns of the same names; a NULL column leaves 0, and a long
 * value is narrowed to int.
 */
using System;

namespace fentera.entity
{
    public class proc_exercicio_aluno_total_ret
    {
        public int CP_FEITO { get; set; }
        public int CP_TOTAL { get; set; }
        public int EX_FEITO { get; set; }
        public int EX_TOTAL { get; set; }
    }
}
