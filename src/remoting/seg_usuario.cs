/*
 * Manages portal users in tb_seg_usuario and their passwords. Users can be listed with optional
 * filters, inserted or updated, given a new password, or have their password changed only when the
 * current one matches. enviarsenha reads the user, builds an SmtpClient from the mailSettings
 * section and mails the login together with the stored DS_SENHA. novasenha generates the
 * eight-character passwords used by salvar, by resetarsenha and by professor.registrar; each of
 * these paths sets FL_TROCARSENHA to 1.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class seg_usuario : ServicoBase
    {
        public seg_usuario(tb_seg_sessao sessao) : base(sessao) { }

        public tb_seg_usuario listar(long ID_USUARIO)
        {
            return new tb_seg_usuario { ID_USUARIO = ID_USUARIO }.getFirst();
        }

        public WISELista<tb_seg_usuario> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_seg_usuario seg_usuario)
        {
            seg_usuario = seg_usuario ?? new tb_seg_usuario();
            var where = new List<string> { "1 = 1" };
            // Domain, partner and client are filtered whenever they are non-null, so a 0 there
            // still filters; only the situation treats 0 as "any".
            if (seg_usuario.ID_DOMINIO != null) where.Add("ID_DOMINIO = @ID_DOMINIO");
            if (seg_usuario.ID_PAR != null) where.Add("ID_PAR = @ID_PAR");
            if (seg_usuario.ID_CLIENTE != null) where.Add("ID_CLIENTE = @ID_CLIENTE");
            if (!string.IsNullOrWhiteSpace(seg_usuario.DS_NOME)) where.Add("DS_NOME LIKE CONCAT('%', @DS_NOME, '%')");
            if ((seg_usuario.ID_SITUACAO ?? 0) != 0) where.Add("ID_SITUACAO = @ID_SITUACAO");
            var ordens = new List<SelectValue> { new SelectValue { value = "DS_NOME", text = "Nome" }, new SelectValue { value = "CD_LOGIN", text = "Login" } };
            // All five values are always sent, and the SQL text uses only those whose conditions
            // were added.
            var linhas = Banco.consultar<tb_seg_usuario>("SELECT * FROM tb_seg_usuario WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens), new
            {
                seg_usuario.ID_DOMINIO, seg_usuario.ID_PAR, seg_usuario.ID_CLIENTE, seg_usuario.DS_NOME, seg_usuario.ID_SITUACAO
            });
            return new WISELista<tb_seg_usuario>(linhas, paginacao, ordens);
        }

        /// <summary>Inclui (com uma senha nova, a trocar no primeiro acesso) ou altera o usuário; devolve o id incluído.</summary>
        public long salvar(tb_seg_usuario seg_usuario)
        {
            var u = seg_usuario;
            // On insert a missing domain falls back to the session's domain, situation and active
            // default to 1, and the password is always generated here, so any DS_SENHA the caller
            // set is ignored.
            if (u.ID_USUARIO == null)
                return Banco.inserir("INSERT INTO tb_seg_usuario (ID_DOMINIO, ID_PAR, ID_CLIENTE, ID_LOJA, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA, ID_SITUACAO, FL_ATIVO, FL_TROCARSENHA) " +
                    "VALUES (@ID_DOMINIO, @ID_PAR, @ID_CLIENTE, @ID_LOJA, @CD_LOGIN, @DS_NOME, @DS_EMAIL, @DS_SENHA, COALESCE(@ID_SITUACAO, 1), COALESCE(@FL_ATIVO, 1), 1)", new
                {
                    ID_DOMINIO = u.ID_DOMINIO ?? sessao.ID_DOMINIO, u.ID_PAR, u.ID_CLIENTE, u.ID_LOJA, u.CD_LOGIN, u.DS_NOME, u.DS_EMAIL, DS_SENHA = novasenha(), u.ID_SITUACAO, u.FL_ATIVO
                });
            // The update never touches the password, domain, partner, client or store; a null
            // login keeps the stored one, but name and e-mail are overwritten even when they are
            // null.
            Banco.executar("UPDATE tb_seg_usuario SET CD_LOGIN = COALESCE(@CD_LOGIN, CD_LOGIN), DS_NOME = @DS_NOME, DS_EMAIL = @DS_EMAIL, " +
                "ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO), FL_ATIVO = COALESCE(@FL_ATIVO, FL_ATIVO) WHERE ID_USUARIO = @ID_USUARIO",
                new { u.ID_USUARIO, u.CD_LOGIN, u.DS_NOME, u.DS_EMAIL, u.ID_SITUACAO, u.FL_ATIVO });
            return u.ID_USUARIO.Value;
        }

        public WISESelect selectlistUsuarioSituacao()
        {
            return lista("SITUACAO");
        }

        /// <summary>Troca a senha do usuário se a atual confere.</summary>
        public void trocarsenha(long ID_USUARIO, string DS_ATUAL, string DS_NOVA)
        {
            // The current password is part of the WHERE clause, so a wrong password updates zero
            // rows and throws; an unknown ID_USUARIO also updates zero rows and gets the same
            // message. On success FL_TROCARSENHA is cleared.
            if (Banco.executar("UPDATE tb_seg_usuario SET DS_SENHA = @DS_NOVA, FL_TROCARSENHA = 0 WHERE ID_USUARIO = @ID_USUARIO AND DS_SENHA = @DS_ATUAL",
                    new { ID_USUARIO, DS_ATUAL, DS_NOVA }) == 0)
                throw new Exception("Senha atual inválida");
        }

        /// <summary>Dá ao usuário uma senha nova, a trocar no próximo acesso.</summary>
        public void resetarsenha(long ID_USUARIO)
        {
            // The affected row count is not checked, so an unknown id changes nothing and raises
            // no error.
            Banco.executar("UPDATE tb_seg_usuario SET DS_SENHA = @DS_SENHA, FL_TROCARSENHA = 1 WHERE ID_USUARIO = @ID_USUARIO", new { ID_USUARIO, DS_SENHA = novasenha() });
        }

        /// <summary>
        /// Manda ao e-mail do usuário o seu login e senha, pelo mailSettings do Web.config (o Mono não o aplica sozinho);
        /// a pasta de coleta pode ser relativa à raiz do site.
        /// </summary>
        public void enviarsenha(long ID_USUARIO, int tipo)
        {
            tb_seg_usuario u = listar(ID_USUARIO);
            // A missing user or a blank e-mail throws before the mail configuration is read.
            if (u == null || string.IsNullOrWhiteSpace(u.DS_EMAIL))
                throw new Exception("Usuário sem e-mail");
            var cfg = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            using (var smtp = new SmtpClient
            {
                DeliveryMethod = cfg.DeliveryMethod,
                PickupDirectoryLocation = Path.GetFullPath(Path.Combine(HttpRuntime.AppDomainAppPath, cfg.SpecifiedPickupDirectory.PickupDirectoryLocation))
            })
            using (var msg = new MailMessage { From = new MailAddress(cfg.From) })
            {
                msg.To.Add(u.DS_EMAIL);
                msg.Subject = "Senha do portal";
                // The body is CRLF-separated lines with the name, domain, login and the DS_SENHA
                // value read from the database.
                msg.Body = "Olá, " + u.DS_NOME + ".\r\nDomínio: " + u.ID_DOMINIO + "\r\nLogin: " + u.CD_LOGIN + "\r\nSenha: " + u.DS_SENHA + "\r\n";
                smtp.Send(msg);
            }
        }

        /// <summary>Senha nova de oito caracteres, para usuários novos e senhas resetadas.</summary>
        internal static string novasenha()
        {
            // The "N" format gives 32 hex digits without hyphens; taking the first 8 yields a
            // password such as "3f2a9c01", made only of 0-9 and a-f.
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
