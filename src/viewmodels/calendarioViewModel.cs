using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class calendarioViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_calendario calendario { get; set; }
        /// <summary>
        /// Paged list of calendar entries for the calendar screen.
        /// </summary>
        public WISELista<tb_calendario> listcalendario { get; set; }
    }
}
