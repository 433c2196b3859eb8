/*
 * Wraps one exercise for a view, alongside BaseViewModel's paging and filter.
 */
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class exercicioViewMode : BaseViewModel
    {
        public tb_exercicio exercicio { get; set; }

    }
}
