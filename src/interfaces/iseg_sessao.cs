using System.Collections.Generic;
using fentera.entity;

namespace fentera.interfaces
{
    /// <summary>Entrada no sistema: abre a sessão de um usuário e monta o seu menu.</summary>
    public interface iseg_sessao
    {
        /// <summary>Abre a sessão de "dominio.login" com a senha; lança exceção com o motivo quando não pode.</summary>
        tb_seg_sessao login(string usuario, string senha, string ip, long ID_PAR, long ID_CLIENTE, long ID_LOJA);

        /// <summary>Abre a sessão de "dominio.login" sem senha (troca de usuário).</summary>
        tb_seg_sessao login2(string usuario, string ip, long ID_PAR, long ID_CLIENTE, string origem);

        /// <summary>Itens de menu das permissões que o usuário da sessão pode consultar.</summary>
        List<tb_seg_menu> getMenu(tb_seg_sessao sessao);
    }
}
