/*
 * The property is a non-nullable DateTime, so a NULL _DATE_NOW_ column leaves DateTime.MinValue.
 */
using System;

namespace fentera.entity
{
    public class proc_getdate_ret
    {
        public DateTime _DATE_NOW_ { get; set; }
    }
}
