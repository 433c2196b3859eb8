/*
 * Calls proc_memoclass_record_audioaluno with @DS_ARQUIVO, @ID_ALUNO, @ID_MEMO_RECORDING and
 * @ID_PASSAPORTE in declared order; Execute returns ret, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_record_audioaluno : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public string DS_ARQUIVO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_RECORDING { get; set; }
        public string ID_PASSAPORTE { get; set; }
    }
}
