/*
 * Runs CALL `proc_getdate`(@ID_PASSAPORTE) and returns the first row as proc_getdate_ret, or null
 * if there is none.
 */
using System;

namespace fentera.entity
{
    public class proc_getdate : ProcBase
    {
        public proc_getdate_ret Execute()
        {
            return executarLinha<proc_getdate_ret>();
        }
        public string ID_PASSAPORTE { get; set; }
    }
}
