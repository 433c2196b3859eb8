/*
 * Carries one item as int and string auto-properties with no checks, and the internal modifier
 * keeps it within its own assembly.
 */
using System.Web;

namespace fentera.portal.Controllers
{
    internal class APIMemoClassRecording
    {
        
        public int ID_NIVEL { get; set; }
        /// <summary>
        /// ID_REC matches APIMemoClassRecordingMessage.ID_REC by name and type only.
        /// </summary>
        public int ID_REC { get; set; }
        public int ID_TURMA { get; set; }
        public string DS_DATA { get; set; }
        public int ID_SITUACAO { get; set; }
        public string DS_INTRO_PT { get; set; }
        public string DS_TITULO_PT { get; set; }
        public string DS_PATH { get; set; }
        public string DS_AUDIO { get; set; }
        public string DS_VIDEO { get; set; }
        /// <summary>
        /// FL_NOVO is an int, not a bool, so any integer value is accepted.
        /// </summary>
        public int FL_NOVO { get; set; }
        public int ID_SEQ { get; set; }
        public string DS_NIVEL { get; set; } 
}
}
