/*
 * Reads a user's permissions from the vw_seg_usuario_permissao view through the entity helpers
 * getFirst and getList, and stores the actions granted for one permission as a single number in
 * tb_seg_usuario_permissao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class seg_usuario_permissao : ServicoBase
    {
        public seg_usuario_permissao(tb_seg_sessao sessao) : base(sessao) { }

        public vw_seg_usuario_permissao listar(long ID_USUARIO, long ID_PERMISSAO)
        {
            return new vw_seg_usuario_permissao { ID_USUARIO = ID_USUARIO, ID_PERMISSAO = ID_PERMISSAO }.getFirst();
        }

        public WISELista<vw_seg_usuario_permissao> listar(long ID_USUARIO)
        {
            // Every permission row of the user is returned, with no paging.
            return new WISELista<vw_seg_usuario_permissao>(new vw_seg_usuario_permissao { ID_USUARIO = ID_USUARIO }.getList(), null);
        }

        /// <summary>Grava as ações concedidas (a soma das marcadas em ACAO) na permissão do usuário.</summary>
        public void salvar(vw_seg_usuario_permissao seg_usuario_permissao)
        {
            var p = seg_usuario_permissao;
            // The marked ACAO values are added up, so 1 and 4 give 5, a null or empty array gives
            // 0, and a repeated 4 counts twice; an existing row has its NR_ACAO replaced, not
            // added to.
            Banco.executar("INSERT INTO tb_seg_usuario_permissao (ID_USUARIO, ID_PERMISSAO, NR_ACAO) VALUES (@ID_USUARIO, @ID_PERMISSAO, @NR_ACAO) " +
                "ON DUPLICATE KEY UPDATE NR_ACAO = @NR_ACAO",
                new { p.ID_USUARIO, p.ID_PERMISSAO, NR_ACAO = (p.ACAO ?? new long[0]).Sum() });
        }
    }
}
