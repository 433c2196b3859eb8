/*
 * Calls proc_por_aluno_salva_texto with @DS_TEXTO, @ID_ALUNO, @ID_MEMO_TEXTO and @ID_PASSAPORTE in
 * declared order; Execute returns ret, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_por_aluno_salva_texto : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public string DS_TEXTO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_TEXTO { get; set; }
        public string ID_PASSAPORTE { get; set; }
    }
}
