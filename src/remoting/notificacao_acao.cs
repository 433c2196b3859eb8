/*
 * Reads and writes the buttons (actions) of notifications in tb_notificacao_acao through the
 * shared Banco helper. The overloaded listar methods fetch one action by id, list the actions of
 * one notification or of every notification, or list the actions a student should see since a
 * reference time. salvar chooses between INSERT and UPDATE from whether ID_ACAO is set. The two
 * select lists delegate to the base class's lista with a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class notificacao_acao : ServicoBase
    {
        public notificacao_acao(tb_seg_sessao sessao) : base(sessao) { }

        public tb_notificacao_acao listar(long ID_ACAO)
        {
            // FirstOrDefault yields null when no row has this ID_ACAO.
            return Banco.consultar<tb_notificacao_acao>("SELECT * FROM tb_notificacao_acao WHERE ID_ACAO = @ID_ACAO", new { ID_ACAO }).FirstOrDefault();
        }

        public WISELista<tb_notificacao_acao> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notificacao_acao notificacao_acao)
        {
            // A null filter object becomes an empty one, so ID_NOTIFICACAO is null and the
            // "@ID_NOTIFICACAO IS NULL" branch lets every action through; filtro is not applied
            // and the order is fixed.
            notificacao_acao = notificacao_acao ?? new tb_notificacao_acao();
            // Rows are grouped by notification, then by level, position and id, so the buttons of
            // one notification come out together and in display order.
            var linhas = Banco.consultar<tb_notificacao_acao>("SELECT * FROM tb_notificacao_acao WHERE (@ID_NOTIFICACAO IS NULL OR ID_NOTIFICACAO = @ID_NOTIFICACAO) " +
                "ORDER BY ID_NOTIFICACAO, CD_NIVEL, ID_POSICAO, ID_ACAO", new { notificacao_acao.ID_NOTIFICACAO });
            return new WISELista<tb_notificacao_acao>(linhas, paginacao);
        }

        /// <summary>Os botões das notificações do aluno cuja hora de envio chegou, alterados ou enviados desde DH_REF.</summary>
        public List<tb_notificacao_acao> listar(long ID_ALUNO, DateTime DH_REF)
        {
            // GREATEST takes the later of the button's edit time and the send time, so a button
            // edited before DH_REF still returns when its notification was sent after DH_REF;
            // sends scheduled later than NOW() are left out.
            return Banco.consultar<tb_notificacao_acao>(
                "SELECT a.* FROM tb_notificacao_acao a JOIN tb_notificacao_envio e ON e.ID_NOTIFICACAO = a.ID_NOTIFICACAO " +
                "WHERE e.ID_ALUNO = @ID_ALUNO AND e.DH_ENVIO <= NOW() AND GREATEST(a.DH_ALT, e.DH_ENVIO) > @DH_REF " +
                "ORDER BY a.ID_NOTIFICACAO, a.CD_NIVEL, a.ID_POSICAO, a.ID_ACAO", new { ID_ALUNO, DH_REF });
        }

        public long salvar(tb_notificacao_acao notificacao_acao)
        {
            // A null ID_ACAO means a new row; a missing ID_TIPO becomes 1 on insert, while the
            // update keeps the stored type, and the update never changes ID_NOTIFICACAO.
            if (notificacao_acao.ID_ACAO == null)
                return Banco.inserir("INSERT INTO tb_notificacao_acao (ID_NOTIFICACAO, DS_TEXTO_PT, DS_TEXTO_EN, DS_ICON, ID_TIPO, ID_POSICAO, CD_NIVEL, CD_PRX_NIVEL) " +
                    "VALUES (@ID_NOTIFICACAO, @DS_TEXTO_PT, @DS_TEXTO_EN, @DS_ICON, COALESCE(@ID_TIPO, 1), @ID_POSICAO, @CD_NIVEL, @CD_PRX_NIVEL)", notificacao_acao);
            Banco.executar("UPDATE tb_notificacao_acao SET DS_TEXTO_PT = @DS_TEXTO_PT, DS_TEXTO_EN = @DS_TEXTO_EN, DS_ICON = @DS_ICON, " +
                "ID_TIPO = COALESCE(@ID_TIPO, ID_TIPO), ID_POSICAO = @ID_POSICAO, CD_NIVEL = @CD_NIVEL, CD_PRX_NIVEL = @CD_PRX_NIVEL WHERE ID_ACAO = @ID_ACAO", notificacao_acao);
            // Value cannot throw here, because the null case already returned from the insert
            // branch.
            return notificacao_acao.ID_ACAO.Value;
        }

        public WISESelect selectlistTipoAcao()
        {
            // The option list comes from the base class's lista, keyed by this string.
            return lista("NOTIFICACAO_TIPO_ACAO");
        }

        public WISESelect selectlistIcone()
        {
            return lista("NOTIFICACAO_ICONE");
        }
    }
}
