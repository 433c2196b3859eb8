/*
 * Runs CALL `proc_por_aluno_recupera_texto`(@ID_ALUNO, @ID_MEMO_TEXTO, @ID_PASSAPORTE) and returns
 * the first row as the _ret class, or null when there is no row.
 */
using System;

namespace fentera.entity
{
    public class proc_por_aluno_recupera_texto : ProcBase
    {
        public proc_por_aluno_recupera_texto_ret Execute()
        {
            return executarLinha<proc_por_aluno_recupera_texto_ret>();
        }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_TEXTO { get; set; }
        public string ID_PASSAPORTE { get; set; }
    }
}
