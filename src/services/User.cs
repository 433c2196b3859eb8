/*
 * Holds a user's e-mail, a string id and an optional professor id.
 */
using System;

namespace fentera.services
{
    public class User
    {
        public string ds_email { get; set; }
        public string id { get; set; }
        public long? id_professor { get; set; }
    }
}
