/*
 * Teacher dashboard model whose constructor fills the display fields with default text, so a view
 * renders before real data arrives. Counters are strings, so they keep leading zeros such as "00".
 */
using System;
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class dashboardViewModels : BaseViewModel
    {

        public int IdDominio { get; set; }
        public string NomePessoa { get; set; }
        public string TituloPessoa { get; set; }
        public string FotoPessoa { get; set; }
        public string DescricaoPessoa { get; set; }
        public string InfoDireita { get; set; }
        public string InfoEsquerda { get; set; }
        public string ProfessorId { get; set; }
        public string QtdAlertas { get; set; }
        public string TxtAlertas { get; set; }
        public string QtdMensagens { get; set; }
        public string QtdTextos { get; set; }
        public string QtdListenings { get; set; }
        public string QtdHomeworks { get; set; }
        public string QtdTurmas { get; set; }
        public string QtdAlunos { get; set; }
        public string MsgDescricao { get; set; }
        public string MsgHorario { get; set; }
        public string MsgData { get; set; }
        public string MsgNomeUsuario { get; set; }

        /// <summary>
        /// IdDominio, ProfessorId and QtdTextos-related labels are set by callers. IdDominio stays
        /// 0 and ProfessorId stays null unless assigned.
        /// </summary>
        public dashboardViewModels()
        {
            this.NomePessoa = "-";
            this.TituloPessoa = "-";
            // This is a relative path, resolved against the page that renders it.
            this.FotoPessoa = "../Content/Images/IcoTeacher.png";
            this.DescricaoPessoa = "-";
            // These strings embed a count in their text, so they do not change when QtdMensagens
            // or QtdTextos are updated.
            this.InfoDireita = "00 Msg";
            this.InfoEsquerda = "00 Textos";
            this.QtdMensagens = "00";
            this.QtdTextos = "00";
            this.QtdHomeworks = "00";
            this.QtdListenings = "00";
            this.QtdTurmas = "00";
            this.QtdAlunos = "00";
            this.TxtAlertas = "";
            this.QtdAlertas = "0";

            // Uses local server time in the current culture's short date pattern, so the text
            // varies with machine settings.
            this.MsgData = DateTime.Now.ToShortDateString();
            this.MsgHorario = "10:00 hrs";
            this.MsgNomeUsuario = "Usuário Padrão";
            this.MsgDescricao = " - Teste.";
            
            
        }

    }
}
