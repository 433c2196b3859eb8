using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class alunoViewModels
    {
        /// <summary>
        /// Codes, title and text shown alongside one student record.
        /// </summary>
        public string idcode { get; set; }
        public string qrcode { get; set; }
        public string titulo { get; set; }
        public string texto_ds { get; set; }
        public tb_aluno aluno { get; set; }

    }
}
