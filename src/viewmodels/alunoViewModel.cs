using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class alunoViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_aluno aluno { get; set; }
        /// <summary>
        /// Paged student list with the course dropdown used to filter it.
        /// </summary>
        public WISELista<tb_aluno> listaluno { get; set; }
        public WISESelect listCurso { get; set; }
    }
}
