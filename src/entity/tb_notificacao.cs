/*
 * Notification row of tb_notificacao with Portuguese and English title and text.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_notificacao : ModelBase<tb_notificacao>
    {
        public string CD_NIVEL { get; set; }
        public string DH_ALT_TEXT { get; set; }
        public string DS_TEXTO_EN { get; set; }
        public string DS_TEXTO_PT { get; set; }
        public string DS_TITULO_EN { get; set; }
        public string DS_TITULO_PT { get; set; }
        /// <summary>
        /// FL_LIDO is held as a string, not a number or bool, and filters getList only when not
        /// null.
        /// </summary>
        public string FL_LIDO { get; set; }
        public long? ID_NOTIFICACAO { get; set; }
        public long? ID_SITUACAO { get; set; }
    }
}
