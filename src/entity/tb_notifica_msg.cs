/*
 * Notification message row of tb_notifica_msg.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_notifica_msg : ModelBase<tb_notifica_msg>
    {
        /// <summary>
        /// DH_ALT_TEXT is a string, and getList compares it by equality only if the table has a
        /// column of that name.
        /// </summary>
        public string DH_ALT_TEXT { get; set; }
        public string DS_MENSAGEM { get; set; }
        public string DS_MENSAGEM_EN { get; set; }
        public string DS_NOME { get; set; }
        public int? FL_USUARIO { get; set; }
        public long? ID_ACAO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MENSAGEM { get; set; }
        public long? ID_NOTIFICACAO { get; set; }
        public string DS_TITULO_PT { get; set; }
    }
}
