/*
 * Same fields as APIMemoClassTextoMessage, except that its key is ID_REC instead of ID_TEXTO. All
 * are unchecked auto-properties.
 */
using System.Web;

namespace fentera.portal.Controllers
{
    internal class APIMemoClassRecordingMessage
    {
        public int ID_REC { get; set; }
        public int ID_MSG { get; set; }
        public string DS_DATA { get; set; }
        /// <summary>
        /// FL_DIR and FL_NOVO are ints, so nothing limits them to 0 and 1.
        /// </summary>
        public int FL_DIR { get; set; }
        public string DS_TEXTO_PT { get; set; }
        public int FL_NOVO { get; set; }
        public int ID_SEQ { get; set; }
        public int TP_ANEXO { get; set; }
    }
}
