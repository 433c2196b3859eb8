/*
 * Has no properties, so the call is CALL `proc_homework_liberar_automatico`(); Execute returns
 * ret, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_homework_liberar_automatico : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
    }
}
