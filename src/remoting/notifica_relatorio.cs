/*
 * Builds the delivery report of notifications from their scheduled sends in tb_notificacao_envio:
 * one total row per notification and one detail row per student. A send counts as answered when
 * the same student has any tb_notifica_msg row for that notification with FL_USUARIO 1.
 */
using System;
using System.Collections.Generic;
using fentera.entity;

namespace fentera.remoting
{
    public class notifica_relatorio : ServicoBase
    {
        public notifica_relatorio(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// Refers to the alias e, so it works only in queries that alias tb_notificacao_envio as e.
        /// It yields 1 or 0, which SUM turns into a count.
        /// </summary>
        const string RESPONDIDO = "EXISTS (SELECT 1 FROM tb_notifica_msg m WHERE m.ID_NOTIFICACAO = e.ID_NOTIFICACAO AND m.ID_ALUNO = e.ID_ALUNO AND m.FL_USUARIO = 1)";

        /// <summary>Por notificação agendada: para quantos alunos, quantas enviadas, lidas e respondidas.</summary>
        public List<tb_notifica_relatorio> listar()
        {
            // The inner JOIN leaves out notifications with no scheduled send. COUNT(*) counts send
            // rows, so 3 sends with 2 sent give QT_ALUNOS 3 and QT_ENVIADO 2.
            return Banco.consultar<tb_notifica_relatorio>(
                "SELECT n.ID_NOTIFICACAO, n.DS_TITULO_PT, COUNT(*) AS QT_ALUNOS, SUM(e.FL_ENVIADO) AS QT_ENVIADO, SUM(e.FL_LIDO) AS QT_LIDO, " +
                "SUM(" + RESPONDIDO + ") AS QT_RESPONDIDO FROM tb_notificacao n JOIN tb_notificacao_envio e ON e.ID_NOTIFICACAO = n.ID_NOTIFICACAO " +
                "GROUP BY n.ID_NOTIFICACAO, n.DS_TITULO_PT ORDER BY n.ID_NOTIFICACAO DESC");
        }

        /// <summary>Os alunos da notificação, cada um com o envio agendado e se foi enviada, lida e respondida (0 ou 1).</summary>
        public List<tb_notifica_relatorio> listarDetalhe(long ID_NOTIFICACAO)
        {
            // QT_ALUNOS is fixed at 1 and the flags are per row, so a detail row has the same
            // shape as a total row.
            return Banco.consultar<tb_notifica_relatorio>(
                "SELECT e.ID_NOTIFICACAO, n.DS_TITULO_PT, e.ID_ALUNO, a.DS_NOME, DATE_FORMAT(e.DH_ENVIO, '%d/%m/%Y %H:%i') AS DH_ENVIO_TEXT, 1 AS QT_ALUNOS, " +
                "e.FL_ENVIADO AS QT_ENVIADO, e.FL_LIDO AS QT_LIDO, " + RESPONDIDO + " AS QT_RESPONDIDO FROM tb_notificacao_envio e " +
                "JOIN tb_notificacao n ON n.ID_NOTIFICACAO = e.ID_NOTIFICACAO LEFT JOIN tb_aluno a ON a.ID_ALUNO = e.ID_ALUNO " +
                "WHERE e.ID_NOTIFICACAO = @ID_NOTIFICACAO ORDER BY a.DS_NOME", new { ID_NOTIFICACAO });
        }
    }
}
