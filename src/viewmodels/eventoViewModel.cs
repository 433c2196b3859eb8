using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class eventoViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_evento evento { get; set; }
        /// <summary>
        /// Events with the students linked to them, plus the level dropdown.
        /// </summary>
        public WISELista<tb_evento> listevento { get; set; }
        public WISELista<tb_evento_aluno> listevento_aluno { get; set; }
        public WISESelect listNivel { get; set; }

    }
}
