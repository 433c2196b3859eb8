/*
 * Student dashboard model with a student summary, three activity lists and a message list.
 * QtdMensagens is set on its own, so nothing ties it to MensagensList.Count.
 */
using System.Collections.Generic;
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class alunodashboardViewModel :  BaseViewModel
    {
        public alunoItemViewModel Aluno { get; set; }
        public List<atividadesViewModel> HomeworkList { get; set; }
        public List<atividadesViewModel> ListeningsList { get; set; }
        public List<atividadesViewModel> MyTextList { get; set; }

        public List<MensagemItem> MensagensList { get; set; }

        public int QtdMensagens { get; set; }

    }

    public class MensagemItem
    {
        public int Id { get; set; }
        public string Descricap { get; set; }
    }
}
