/*
 * Holds one flat set of values, scalar fields plus lists of other API* types, with no logic of its
 * own, so whatever fills it decides which parts are set. With no access modifier, the class is
 * internal to its assembly.
 */
using System.Collections.Generic;
using System.Web;

namespace fentera.portal.Controllers
{
    class APIMODEL
    {

        /// <summary>
        /// When nothing sets them, ID_ERROR stays 0 and DS_ERROR stays null.
        /// </summary>
        public int ID_ERROR { get; set; }
        public string DS_ERROR { get; set; }
        public long DEVICE_ID { get; set; }
        public long ALUNO_ID { get; set; }
        public long USUARIO_ID { get; set; }
        public string DS_NOME { get; set; }
        public string EMAIL { get; set; }
        public string CD_TIPO { get; set; }
        public string DS_SEMESTRE { get; set; }
        public string DS_LEVEL { get; set; }
        public string DS_TURMA { get; set; }
        public long QTD_MEMO_EX { get; set; }
        public long QTD_MEMO_EX_FEITO { get; set; }
        /// <summary>
        /// Each list property starts as null rather than empty until assigned, so code reading
        /// TURMAS or any list below must check for null first.
        /// </summary>
        public List<APITurma> TURMAS { get; set; }        
        public List<APICALENDAR> CALENDAR { get; set; }
        public List<APINotifyButtons> NOTIFY_BUTTON { get; set; }
        public List<APINotifyMessage> NOTIFY_CHAT { get; set; }
        public List<APINotify> NOTIFY { get; set; }
        public List<APIBlog> BLOG { get; set; }
        /// <summary>
        /// EVENT, EVENT_LIST and EVENT_INSCR share the element type APIEvent, so an item's type
        /// alone does not show which list it came from.
        /// </summary>
        public List<APIEvent> EVENT { get; set; }
        public List<APIEvent> EVENT_LIST { get; set; }
        public List<APIEvent> EVENT_INSCR { get; set; }
        public List<APIScore> SCORE { get; set; }

        public List<APIMemoClassTexto> MC_TEXTO { get; set; }
        public List<APIMemoClassTextoMessage> MC_TEXTO_MSG { get; set; }

        public List<APIMemoClassRecording> MC_REC { get; set; }
        public List<APIMemoClassRecordingMessage> MC_REC_MSG { get; set; }

        public List<APIMemoClassExercise> MC_EXERCISE { get; set; }
        public List<APIMemoClassExerciseOpcao> MC_EXERCISE_OPCAO { get; set; }

        
        /// <summary>
        /// DT_REF is a long, unlike the string DS_DATA fields of the MemoClass types.
        /// </summary>
        public long DT_REF { get; set; }

        public string DS_TEXTO_LIVRE { get; set; }

}
}
