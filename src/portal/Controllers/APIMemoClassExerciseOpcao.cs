/*
 * A plain internal holder of two ints and three strings, with no behaviour.
 */
using System.Web;

namespace fentera.portal.Controllers
{
    class APIMemoClassExerciseOpcao
    {
        /// <summary>
        /// Matches APIMemoClassExercise.ID_EXERCICIO by name and type only.
        /// </summary>
        public int ID_EXERCICIO { get; set; }
        public int ID_OPCAO { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_IMAGEM { get; set; }
        public string DS_TEXTO2 { get; set; }
    }
}
