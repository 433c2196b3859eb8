/*
 * View models for class dashboards. turmadashboardViewModels gathers one class's students and
 * activity lists, and turmasViewModels lists a teacher's classes. The item classes hold
 * per-student counts, per-activity state and per-class totals. turmaItemViewModel sets its
 * activity counts in the constructor and builds student pictures only when CarregaAlunosTurma runs
 * after QtdAlunos is set.
 */
using System;
using System.Collections.Generic;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class turmadashboardViewModels : BaseViewModel
    {
        public List<alunoItemViewModel> AlunoList { get; set; }

        public List<atividadesViewModel> HomeworkList { get; set; }
        public List<atividadesViewModel> ListeningsList { get; set; }
        public List<atividadesViewModel> MyTextList { get; set; }

        public string NomeTurma { get; set; }
        public string CodigoTurma { get; set; }
        /// <summary>
        /// ProfessorId is an int here, a string in dashboardViewModels and a long in
        /// videoViewModels, so it must be converted when copied between them.
        /// </summary>
        public int ProfessorId { get; set; }
        
    }
    public class atividadesViewModel
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public int TipoId { get; set; }
        public Boolean IsChecked { get; set; }
        public Boolean IsRemovedCheck { get; set; }
        public long IdAluno { get; set; }
        public long IdTurma { get; set; }
        public long IsContent { get; set; }
        public int IdSituacao { get; set; }
        public int NrMensagens { get; set; }
    }

    public class alunoItemViewModel
    {
        public long IdAluno { get; set; }
        public string NomeAluno{ get; set; }
        public string NomeTurma { get; set; }
        public string Matricula { get; set; }
        public int QtdHomework { get; set; }
        public int QtdHomeworkFeito { get; set; }
        public int QtdListening { get; set; }
        public int QtdListeningFeito { get; set; }
        public int QtdMyText { get; set; }
        public int QtdMyTextFeito { get; set; }
        public int QtdMyTextCorrigido { get; set; }
        /// <summary>
        /// This is set by the caller. Nothing here computes it from the Qtd counts.
        /// </summary>
        public int PorTarefasConcluidas { get; set; }
        public long IdTurma { get; set; }

    }

    public class turmasViewModels : BaseViewModel
    {
        public int ProfessorId { get; set; }

        public List<turmaItemViewModel> TurmasList { get; set; }
    }
    public class turmaItemViewModel
    {
        public int IdTurma { get; set; }
        public string TituloTurma { get; set; }
        public string NivelTurma { get; set; }
        public string DescricaoTurma { get; set; }
        public List<pessoaTurmaViewmModel> AlunosList { get; set; }
        public int QtdHomework { get; set; }
        public int QtdListening { get; set; }
        public int QtdMyText { get; set; }
        public int PorTarefasConcluidas { get; set; }

        public int QtdAlunos { get; set; }

        /// <summary>
        /// Each instance draws QtdHomework from 5 to 29, since Random.Next excludes its upper
        /// bound. QtdListening and QtdMyText are always 11 and 4.
        /// </summary>
        public turmaItemViewModel()
        {
            var rd = new Random();
            int c = rd.Next(5, 30);

            this.QtdHomework = c;
            this.QtdListening = 11;
            this.QtdMyText = 04;
            
        }

        /// <summary>
        /// Call this after setting QtdAlunos. It replaces AlunosList, never leaving it null, with
        /// one entry per student sharing a default picture path. For example, QtdAlunos 3 gives
        /// three entries, and 0 or below gives an empty list.
        /// </summary>
        public void CarregaAlunosTurma()
        {
            AlunosList = new List<pessoaTurmaViewmModel>();
            if(QtdAlunos > 0)
            {
                // i runs from 0 to QtdAlunos-1, so exactly QtdAlunos entries are added.
                for (int i = 0; i <= QtdAlunos - 1; i++)
                {
                    AlunosList.Add(new pessoaTurmaViewmModel()
                    {
                        photo = "../Content/Images/user.png"
                    });
                }
            }
        }
    }
    public class pessoaTurmaViewmModel
    {
        public string photo { get; set; }
    }
}
