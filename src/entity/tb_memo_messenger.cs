/*
 * Declares the row shape over ModelBase<tb_memo_messenger> with settable properties and a filtrar
 * override that changes how DH_MSG narrows the where-condition list.
 */
using System;
using System.Collections.Generic;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memo_messenger : ModelBase<tb_memo_messenger>
    {
        public DateTime? DH_MSG { get; set; }
        public string DH_MSG_TEXT { get; set; }
        public string DS_ANEXO { get; set; }
        public string DS_MSG { get; set; }
        public int? FL_DIR { get; set; }
        public long? FL_ENVIADO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MSG { get; set; }
        public long? ID_ORIGEM { get; set; }
        public long? ID_SEQ { get; set; }
        public long? TP_ANEXO { get; set; }
        public long? TP_ORIGEM { get; set; }
        /// <summary>DH_MSG: as mensagens gravadas ou alteradas desde essa data.</summary>
        protected override void filtrar(List<string> where, Dictionary<string, object> parametros)
        {
            // When DH_MSG is set, the exact text `DH_MSG` = @DH_MSG is removed from where (Remove
            // does nothing if that text is absent) and DH_ALT >= @DH_MSG is added; no parameter is
            // added here, so @DH_MSG must already be in parametros.
            if (DH_MSG != null)
            {
                where.Remove("`DH_MSG` = @DH_MSG");
                where.Add("DH_ALT >= @DH_MSG");
            }
        }
    }
}
