/*
 * Carries one item as int and string auto-properties with no logic or checks, so unset ints stay 0
 * and unset strings stay null.
 */
using System.Web;

namespace fentera.portal.Controllers
{
    class APIMemoClassExercise
    {
        /// <summary>
        /// ID_EXERCICIO has the same name and type as in APIMemoClassExerciseOpcao, but nothing
        /// here makes the two match.
        /// </summary>
        public int ID_EXERCICIO { get; set; }
        public int ID_TIPO { get; set; }
        public int ID_TURMA { get; set; }
        public int ID_SITUACAO { get; set; }
        public string DS_TITULO_PT { get; set; }
        public string DS_TEXTO_PT { get; set; }
        public string DS_PATH { get; set; }
        public string DS_IMAGEM { get; set; }
        public string DS_AUDIO { get; set; }
        public string DS_VIDEO { get; set; }
        public int ID_SEQ { get; set; }
        public string DS_PACOTE { get; set; }
        /// <summary>
        /// DS_DATA is a plain string, and nothing here parses or checks its format.
        /// </summary>
        public string DS_DATA { get; set; }
    }
}
