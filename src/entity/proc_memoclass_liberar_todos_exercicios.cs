/*
 * Has no properties, so the call is CALL `proc_memoclass_liberar_todos_exercicios`(); Execute
 * returns ret, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_liberar_todos_exercicios : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
    }
}
