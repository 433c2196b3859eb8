using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class myTextViewModel : BaseViewModel
    {
        /// <summary>
        /// Nullable domain id for the text screen.
        /// </summary>
        public long? ID_DOMINIO { get; set; }
        public tb_mytext texto { get; set; }
        public WISELista<tb_mytext> listatexto { get; set; }
        public WISESelect listanivel { get; set; }
    }
}
