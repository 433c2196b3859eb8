/*
 * Exercise package row of tb_pacote_exercicio.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_pacote_exercicio : ModelBase<tb_pacote_exercicio>
    {
        /// <summary>
        /// CK_CHECKPOINT (bool?) and FL_CHECKPOINT (int?) are separate properties; each filters
        /// getList only when set and named like a column.
        /// </summary>
        public bool? CK_CHECKPOINT { get; set; }
        public string DS_PACOTE { get; set; }
        public DateTime? DT_LIBERACAO { get; set; }
        public int? FL_CHECKPOINT { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_PACOTE { get; set; }
    }
}
