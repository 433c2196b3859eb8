/*
 * A plain holder whose fields match APIMemoClassRecordingMessage apart from the ID_TEXTO key. With
 * no modifier, it is internal.
 */
using System.Web;

namespace fentera.portal.Controllers
{
    class APIMemoClassTextoMessage
    {
        public int ID_TEXTO { get; set; }
        public int ID_MSG { get; set; }
        public string DS_DATA { get; set; }
        public int FL_DIR { get; set; }
        /// <summary>
        /// DS_TEXTO_PT and DS_DATA stay null until set, and nothing here trims or validates them.
        /// </summary>
        public string DS_TEXTO_PT { get; set; }
        public int FL_NOVO { get; set; }
        public int ID_SEQ { get; set; }
        public int TP_ANEXO { get; set; }
    }
}
