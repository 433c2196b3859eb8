/*
 * Action row of tb_notificacao_acao, tied to a notification by ID_NOTIFICACAO, with Portuguese and
 * English text, an icon, a position, a type and level codes; read through ModelBase.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_notificacao_acao : ModelBase<tb_notificacao_acao>
    {
        public string CD_NIVEL { get; set; }
        public string CD_PRX_NIVEL { get; set; }
        public string DS_ICON { get; set; }
        public string DS_TEXTO_EN { get; set; }
        public string DS_TEXTO_PT { get; set; }
        public long? ID_ACAO { get; set; }
        public long? ID_NOTIFICACAO { get; set; }
        public long? ID_POSICAO { get; set; }
        public long? ID_TIPO { get; set; }
    }
}
