/*
 * Opens login sessions: a user is found by "domain.login", checked, and written as a new
 * tb_seg_sessao row, and menus are built from that user's permissions. Create hands out
 * seg_sessao_acesso, whose login and login2 share buscar for the lookup and abrir for the insert.
 */
using System;
using System.Collections.Generic;
using fentera.comum;
using fentera.entity;
using fentera.interfaces;

namespace fentera.remoting
{
    /// <summary>Fábrica dos objetos de acesso ao sistema.</summary>
    public static class Create
    {
        public static iseg_sessao seg_sessao()
        {
            // A new instance per call; it has no fields, so callers need not share one.
            return new seg_sessao_acesso();
        }
    }

    /// <summary>Abre sessões em tb_seg_sessao e monta menus pelas permissões do usuário.</summary>
    class seg_sessao_acesso : iseg_sessao
    {
        public tb_seg_sessao login(string usuario, string senha, string ip, long ID_PAR, long ID_CLIENTE, long ID_LOJA)
        {
            tb_seg_usuario u = buscar(usuario);
            // Exact string comparison of the stored DS_SENHA with the given one; buscar has
            // already thrown for an unknown or inactive user.
            if (u.DS_SENHA != senha)
                throw new Exception("Senha inválida");
            return abrir(u, ip);
        }

        public tb_seg_sessao login2(string usuario, string ip, long ID_PAR, long ID_CLIENTE, string origem)
        {
            return abrir(buscar(usuario), ip);
        }

        public List<tb_seg_menu> getMenu(tb_seg_sessao sessao)
        {
            // Items with no ID_PERMISSAO always show; the rest need bit 1 of the user's NR_ACAO
            // for that permission, so NR_ACAO 5 shows the item and 6 hides it.
            return Banco.consultar<tb_seg_menu>(
                "SELECT m.* FROM tb_seg_menu m WHERE m.ID_PERMISSAO IS NULL OR EXISTS (SELECT 1 FROM vw_seg_usuario_permissao p " +
                "WHERE p.ID_USUARIO = @ID_USUARIO AND p.ID_PERMISSAO = m.ID_PERMISSAO AND (p.NR_ACAO & 1) <> 0) ORDER BY m.NR_ORDEM, m.ID_MENU",
                new { sessao.ID_USUARIO });
        }

        /// <summary>O usuário ativo de "dominio.login"; um login sem domínio é procurado só pelo login.</summary>
        static tb_seg_usuario buscar(string usuario)
        {
            // Splits at the first dot: "10.a.b" gives domain 10 and login "a.b"; without a dot any
            // domain matches and getFirst takes the first row returned.
            int p = usuario.IndexOf('.');
            var filtro = new tb_seg_usuario { CD_LOGIN = p < 0 ? usuario : usuario.Substring(p + 1) };
            // A domain part that getInt64 turns into null becomes -1.
            if (p >= 0)
                filtro.ID_DOMINIO = FormataDados.getInt64(usuario.Substring(0, p)) ?? -1;
            tb_seg_usuario u = filtro.getFirst();
            if (u == null)
                throw new Exception("Usuário não encontrado");
            if (u.FL_ATIVO == false)
                throw new Exception("Usuário inativo");
            return u;
        }

        static tb_seg_sessao abrir(tb_seg_usuario u, string ip)
        {
            var s = new tb_seg_sessao
            {
                ID_PASSAPORTE = Guid.NewGuid().ToString("N"),
                ID_USUARIO = u.ID_USUARIO,
                ID_DOMINIO = u.ID_DOMINIO,
                ID_PAR = u.ID_PAR,
                ID_CLIENTE = u.ID_CLIENTE,
                CD_LOGIN = u.CD_LOGIN,
                FL_TROCARSENHA = u.FL_TROCARSENHA == true,
                DH_ULT_ACESSO_TEXT = u.DH_ULT_ACESSO == null ? "" : u.DH_ULT_ACESSO.Value.ToString("dd/MM/yyyy HH:mm")
            };
            s.ID_SESSAO = Banco.inserir(
                "INSERT INTO tb_seg_sessao (ID_PASSAPORTE, ID_USUARIO, DS_IP, DH_INICIO) VALUES (@ID_PASSAPORTE, @ID_USUARIO, @ip, NOW())",
                new { s.ID_PASSAPORTE, s.ID_USUARIO, ip });
            // DH_ULT_ACESSO_TEXT above was read before this UPDATE, so the session shows the
            // previous access, not this one.
            Banco.executar("UPDATE tb_seg_usuario SET DH_ULT_ACESSO = NOW() WHERE ID_USUARIO = @ID_USUARIO", new { u.ID_USUARIO });
            return s;
        }
    }
}
