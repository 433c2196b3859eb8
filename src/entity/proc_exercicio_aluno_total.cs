/*
 * Runs CALL `proc_exercicio_aluno_total`(@ID_ALUNO, @ID_TURMA) and maps the first row to
 * proc_exercicio_aluno_total_ret, or returns null when there is no row.
 */
using System;

namespace fentera.entity
{
    public class proc_exercicio_aluno_total : ProcBase
    {
        public proc_exercicio_aluno_total_ret Execute()
        {
            return executarLinha<proc_exercicio_aluno_total_ret>();
        }
        public long? ID_ALUNO { get; set; }
        public long? ID_TURMA { get; set; }
    }
}
