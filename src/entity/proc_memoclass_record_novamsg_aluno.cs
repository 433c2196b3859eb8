/*
 * Calls proc_memoclass_record_novamsg_aluno with @DS_ANEXO, @DS_MSG, @ID_ALUNO, @ID_MEMO_RECORD,
 * @ID_PASSAPORTE and @TP_ANEXO in declared order; nulls go as SQL NULL, and Execute returns ret or
 * 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_record_novamsg_aluno : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public string DS_ANEXO { get; set; }
        public string DS_MSG { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_RECORD { get; set; }
        public string ID_PASSAPORTE { get; set; }
        public long? TP_ANEXO { get; set; }
    }
}
