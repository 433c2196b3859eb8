/*
 * Model for editing one exercise option, plus a src_imagem string for the view.
 */
using System;
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class exercicioOpcaoViewMode : BaseViewModel
    {
        public tb_exercicio_opcao exercicioOpcao { get; set; }

        public String src_imagem { get; set; }

    }
}
