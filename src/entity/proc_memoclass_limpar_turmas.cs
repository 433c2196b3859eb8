/*
 * Has no properties, so the call is CALL `proc_memoclass_limpar_turmas`(); Execute returns ret, or
 * 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_limpar_turmas : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
    }
}
