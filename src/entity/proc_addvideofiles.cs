/*
 * Calls the stored procedure proc_addvideofiles through ProcBase, passing its twelve properties as
 * @-parameters in the order they are declared; moving or renaming a property changes the CALL
 * arguments.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class proc_addvideofiles : ProcBase
    {
        public int id { get; set; }
        public string TITLE { get; set; }
        public string DESCRIPTION { get; set; }
        public int ACCESS_LEVEL { get; set; }
        public string ACCESS_ClASS { get; set; }
        public string MEDIA_NAME { get; set; }
        public string THUMBNAIL { get; set; }
        public string DURATION { get; set; }
        public long? ID_USER { get; set; }
        public long? ID_TEACHER { get; set; }
        public long? ID_DOMINIO { get; set; }
        /// <summary>
        /// id, ACCESS_LEVEL and CREATED_BY are non-nullable, so when unset they are sent as 0,
        /// while unset nullable ids are sent as NULL.
        /// </summary>
        public long CREATED_BY { get; set; }

        /// <summary>
        /// Returns the ret column of the first row, or 0 when there is no row or ret is NULL.
        /// </summary>
        public int Execute()
        {
            return executarNumero();
        }
    }
}
