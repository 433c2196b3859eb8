/*
 * Report row of tb_notifica_relatorio with per-notification counts (QT_ALUNOS, QT_ENVIADO,
 * QT_LIDO, QT_RESPONDIDO); filled properties that are columns of that table become getList
 * equality filters.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_notifica_relatorio : ModelBase<tb_notifica_relatorio>
    {
        public long? ID_NOTIFICACAO { get; set; }
        public string DS_TITULO_PT { get; set; }
        public long? ID_ALUNO { get; set; }
        public string DS_NOME { get; set; }
        public string DH_ENVIO_TEXT { get; set; }
        public long? QT_ALUNOS { get; set; }
        public long? QT_ENVIADO { get; set; }
        public long? QT_LIDO { get; set; }
        public long? QT_RESPONDIDO { get; set; }
    }
}
