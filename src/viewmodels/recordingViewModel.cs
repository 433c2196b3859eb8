using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class recordingViewModel : BaseViewModel
    {
        /// <summary>
        /// A recording, its paged list, the level dropdown and one student's answer.
        /// </summary>
        public tb_recording recording { get; set; }
        public WISELista<tb_recording> listarecording { get; set; }
        public WISESelect listanivel { get; set; }
        public tb_recording_aluno recording_aluno { get; set; }

    }
}
