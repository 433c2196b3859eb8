/*
 * Model for exercise types: one type being edited, the full list of types, and the idNivel value.
 */
using System.Collections.Generic;
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class tipo_exercicioViewMode : BaseViewModel
    {
        public tb_tipo_exercicio tipoExercicio { get; set; }

        public List<tb_tipo_exercicio> listTipoExercicio { get; set; }

        public int idNivel { get; set; }
    }
}
