/*
 * List screen model. The constructor starts with an empty Encontro and an empty list, so a view
 * can loop over encontros without a null check.
 */
using System.Collections.Generic;
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    public class EncontroListModel : BaseViewModel
    {
        public EncontroListModel()
        {
            this.encontro = new Encontro();
            this.encontros = new List<Encontro>();
        }

        public Encontro encontro { get; set; }

        public List<Encontro> encontros { get; set; }

    }
}
