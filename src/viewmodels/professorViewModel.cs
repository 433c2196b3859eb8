using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class professorViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_professor professor { get; set; }
        /// <summary>
        /// Paged list of teachers with the permission rows shown alongside.
        /// </summary>
        public WISELista<tb_professor> listprofessor { get; set; }
        public WISELista<vw_seg_usuario_permissao> listseg_usuario_permissao { get; set; }
        public vw_seg_usuario_permissao seg_usuario_permissao { get; set; }
    }
}
