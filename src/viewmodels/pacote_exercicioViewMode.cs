/*
 * Exercise package screen model: one package, all packages, their exercises and a level dropdown,
 * with paging inherited from BaseViewModel.
 */
using System.Collections.Generic;
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class pacote_exercicioViewMode : BaseViewModel
    {
        public tb_pacote_exercicio pacote { get; set; }
        public List<tb_pacote_exercicio> pacotes { get; set; }
        public List<tb_exercicio> exercicios { get; set; }

        public WISESelect listNivel { get; set; }
    }
}
