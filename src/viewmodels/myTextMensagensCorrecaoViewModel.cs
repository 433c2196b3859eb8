/*
 * Model for correcting a student text. It holds a student summary, the text record, and user and
 * teacher messages. NrMensagensAbertas and NrMensagens are set separately, not derived from the
 * lists.
 */
using fentera.entity;
using System.Collections.Generic;
using System.Web;

namespace fentera.viewmodels
{
    public class myTextMensagensCorrecaoViewModel : BaseViewModel
    {
        public alunoItemViewModel Aluno { get; set; }
        public tb_mytext_mensagem texto { get; set; }
        public List<mensagemUsuario> mensagens { get; set; }
        public List<tb_mensagens_professor> mensagensProfessor { get; set; }
        public string Descricao { get; set; }
        public int IdSituacao { get; set; }
        public int NrMensagensAbertas { get; set; }
        public int NrMensagens { get; set; }
    }
}
