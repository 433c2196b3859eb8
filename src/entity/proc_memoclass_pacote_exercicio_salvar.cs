/*
 * Calls proc_memoclass_pacote_exercicio_salvar with @DT_LIBERACAO, @FL_CHECKPOINT, @ID_PACOTE and
 * @ID_PASSAPORTE in declared order; Execute returns ret, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_pacote_exercicio_salvar : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public DateTime? DT_LIBERACAO { get; set; }
        public int? FL_CHECKPOINT { get; set; }
        public long? ID_PACOTE { get; set; }
        public string ID_PASSAPORTE { get; set; }
    }
}
