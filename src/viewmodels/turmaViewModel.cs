using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class turmaViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_turma turma { get; set; }
        /// <summary>
        /// Paged class list, the students of the selected class and the course dropdown.
        /// </summary>
        public WISELista<tb_turma> listturma { get; set; }
        public WISELista<tb_aluno> listaluno { get; set; }
        public WISESelect listCurso { get; set; }
    }
}
