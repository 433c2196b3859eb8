using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class blogViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_blog blog { get; set; }
        public WISELista<tb_blog> listblog { get; set; }
        /// <summary>
        /// Blog body kept as raw bytes rather than text.
        /// </summary>
        public byte[] htmlcontent { get; set; }

        public WISESelect listAtivo { get; set; }

    }
}
