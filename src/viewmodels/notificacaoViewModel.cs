/*
 * One model shared by several notification screens. Each group pairs a single record with a
 * WISELista of the same type: notifications, their actions, messages, blog posts and students.
 * Reports use a plain List instead. WISESelect dropdowns cover types, icons, courses, languages,
 * levels and classes. Only the members a given screen fills are set; the rest stay null.
 */
using System.Collections.Generic;
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class notificacaoViewModel : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public tb_notificacao notificacao { get; set; }
        public WISELista<tb_notificacao> listnotificacao { get; set; }
        /// <summary>
        /// A notification dropdown, kept apart from the paged list above.
        /// </summary>
        public WISESelect selectlistNotificacao { get; set; }

        public tb_notificacao_acao notificacao_acao { get; set; }
        public WISELista<tb_notificacao_acao> listnotificacao_acao { get; set; }
        public WISESelect listTipoAcao { get; set; }
        public WISESelect listIcone { get; set; }
        public tb_notifica_msg notifica_msg { get; set; }
        public WISELista<tb_notifica_msg> listnotifica_msg { get; set; }

        public tb_blog blog { get; set; }
        public WISELista<tb_blog> listblog { get; set; }

        public tb_aluno aluno { get; set; }
        public WISELista<tb_aluno> listaluno { get; set; }
        public WISESelect listCurso { get; set; }

        public WISESelect listIdioma { get; set; }
        public WISESelect listNivel { get; set; }
        public WISESelect listTurma { get; set; }

        public tb_notifica_relatorio notifica_relatorio { get; set; }
        public List<tb_notifica_relatorio> listnotifica_relatorio { get; set; }
    }
}
