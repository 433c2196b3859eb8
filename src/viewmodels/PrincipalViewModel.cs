using System;
using System.Collections.Generic;
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class PrincipalViewModel
    {
        // Objetos utilizados na tela
        public String DS_LOGIN { get; set; }
        /// <summary>
        /// Last access time, already formatted as text for display.
        /// </summary>
        public String DH_ULT_ACESSO_TEXT { get; set; }
        public Boolean FL_TROCASENHA { get; set; }
        /// <summary>
        /// The signed-in user record, with the menus that user may open.
        /// </summary>
        public tb_seg_usuario seg_usuario { get; set; }
        public List<tb_seg_menu> list_menu { get; set; }
       }
}
