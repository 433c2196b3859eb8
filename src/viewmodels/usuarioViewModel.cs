using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class usuarioViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_seg_usuario seg_usuario { get; set; }
        /// <summary>
        /// Paged list of users plus their permission rows, for the users screen.
        /// </summary>
        public WISELista<tb_seg_usuario> listseg_usuario { get; set; }
        public WISELista<vw_seg_usuario_permissao> listseg_usuario_permissao { get; set; }
        public vw_seg_usuario_permissao seg_usuario_permissao { get; set; }

        /// <summary>
        /// Current and new password, entered when the user changes a password.
        /// </summary>
        public string DS_ATUAL { get; set; }
        public string DS_NOVA { get; set; }
    }
}
