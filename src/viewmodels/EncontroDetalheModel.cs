/*
 * Form model for one meeting. The constructor fills encontro with an empty EncontroDetalhe so
 * views can bind without null checks. The dropdown lists stay null until set.
 */
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    public class EncontroDetalheModel : BaseViewModel
    {
        public EncontroDetalheModel()
        {
            this.encontro = new EncontroDetalhe();
        }

        public EncontroDetalhe encontro { get; set; }

        public WISESelect list_nivel { get; set; }
        public WISESelect list_turma { get; set; }
        public WISESelect list_recurrence { get; set; }
        public WISESelect list_timezone { get; set; }
        public WISESelect list_professor { get; set; }
    }
}
