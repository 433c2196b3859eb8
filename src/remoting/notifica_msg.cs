/*
 * Reads and writes messages tied to notifications (tb_notifica_msg), each joined to the student's
 * name and the notification's Portuguese title. Messages can be read by id, as a filtered and
 * ordered page, or as a student's feed since DH_REF. salvar inserts when ID_MENSAGEM is null;
 * otherwise it rewrites only the two message texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class notifica_msg : ServicoBase
    {
        public notifica_msg(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// The LEFT JOINs keep messages that have no student or no notification; those columns then
        /// come back null.
        /// </summary>
        const string SELECT = "SELECT m.*, a.DS_NOME, n.DS_TITULO_PT, DATE_FORMAT(m.DH_ALT, '%d/%m/%Y %H:%i') AS DH_ALT_TEXT FROM tb_notifica_msg m " +
            "LEFT JOIN tb_aluno a ON a.ID_ALUNO = m.ID_ALUNO LEFT JOIN tb_notificacao n ON n.ID_NOTIFICACAO = m.ID_NOTIFICACAO";

        public tb_notifica_msg listar(long ID_MENSAGEM)
        {
            // Returns null when no message has the id.
            return Banco.consultar<tb_notifica_msg>(SELECT + " WHERE m.ID_MENSAGEM = @ID_MENSAGEM", new { ID_MENSAGEM }).FirstOrDefault();
        }

        public WISELista<tb_notifica_msg> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notifica_msg notifica_msg)
        {
            notifica_msg = notifica_msg ?? new tb_notifica_msg();
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(notifica_msg.DS_NOME)) where.Add("a.DS_NOME LIKE CONCAT('%', @DS_NOME, '%')");
            // A null or 0 notification means any notification.
            if ((notifica_msg.ID_NOTIFICACAO ?? 0) != 0) where.Add("m.ID_NOTIFICACAO = @ID_NOTIFICACAO");
            // Unlike the notification filter, the student filter applies to any non-null value, 0
            // included.
            if (notifica_msg.ID_ALUNO != null) where.Add("m.ID_ALUNO = @ID_ALUNO");
            var ordens = new List<SelectValue> { new SelectValue { value = "m.ID_MENSAGEM DESC", text = "Mais recentes" }, new SelectValue { value = "a.DS_NOME, m.ID_MENSAGEM", text = "Aluno" } };
            var linhas = Banco.consultar<tb_notifica_msg>(SELECT + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens),
                new { notifica_msg.DS_NOME, notifica_msg.ID_NOTIFICACAO, notifica_msg.ID_ALUNO });
            return new WISELista<tb_notifica_msg>(linhas, paginacao, ordens);
        }

        /// <summary>As mensagens do aluno, de e para o celular, escritas ou alteradas desde DH_REF.</summary>
        public List<tb_notifica_msg> listar(long ID_ALUNO, DateTime DH_REF)
        {
            // The comparison is strict, so a message changed exactly at DH_REF is left out.
            return Banco.consultar<tb_notifica_msg>(SELECT + " WHERE m.ID_ALUNO = @ID_ALUNO AND m.DH_ALT > @DH_REF ORDER BY m.ID_MENSAGEM", new { ID_ALUNO, DH_REF });
        }

        public long salvar(tb_notifica_msg notifica_msg)
        {
            // In an insert, a null FL_USUARIO is stored as 0.
            if (notifica_msg.ID_MENSAGEM == null)
                return Banco.inserir("INSERT INTO tb_notifica_msg (ID_NOTIFICACAO, ID_ALUNO, ID_ACAO, DS_MENSAGEM, DS_MENSAGEM_EN, FL_USUARIO) " +
                    "VALUES (@ID_NOTIFICACAO, @ID_ALUNO, @ID_ACAO, @DS_MENSAGEM, @DS_MENSAGEM_EN, COALESCE(@FL_USUARIO, 0))", notifica_msg);
            // The update leaves the notification, student, action and FL_USUARIO as they were.
            Banco.executar("UPDATE tb_notifica_msg SET DS_MENSAGEM = @DS_MENSAGEM, DS_MENSAGEM_EN = @DS_MENSAGEM_EN WHERE ID_MENSAGEM = @ID_MENSAGEM", notifica_msg);
            return notifica_msg.ID_MENSAGEM.Value;
        }
    }
}
