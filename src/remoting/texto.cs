/*
 * Maintains the teacher's texts in tb_mytext, each optionally tied to a level. Reads go through
 * the SELECT constant, whose LEFT JOIN adds the level name and keeps texts whose level is missing
 * or unknown. The filtered listar adds conditions only for the fields that are set and orders by a
 * column picked through ordem. salvar inserts when ID_MEMO_TEXTO is null and updates otherwise,
 * and selectlistNivel supplies the active levels.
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
    /// <summary>Os textos do professor (tb_mytext), cada um de um nível.</summary>
    public class texto : ServicoBase
    {
        public texto(tb_seg_sessao sessao) : base(sessao) { }

        const string SELECT = "SELECT m.*, n.NIVEL FROM tb_mytext m LEFT JOIN tb_access_niveis n ON n.CODIGO = m.ID_NIVEL ";

        public tb_mytext listar(long ID_MEMO_TEXTO)
        {
            return Banco.consultar<tb_mytext>(SELECT + "WHERE m.ID_MEMO_TEXTO = @ID_MEMO_TEXTO", new { ID_MEMO_TEXTO }).FirstOrDefault();
        }

        public WISELista<tb_mytext> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_mytext texto)
        {
            texto = texto ?? new tb_mytext();
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(texto.DS_TITULO)) where.Add("m.DS_TITULO LIKE CONCAT('%', @DS_TITULO, '%')");
            // A level of null or 0 means any level.
            if ((texto.ID_NIVEL ?? 0) != 0) where.Add("m.ID_NIVEL = @ID_NIVEL");
            var ordens = new List<SelectValue> { new SelectValue { value = "DS_TITULO", text = "Título" }, new SelectValue { value = "ID_MEMO_TEXTO", text = "Código" } };
            // The "m." prefix means each value in ordens must be a column of tb_mytext; DS_TITULO
            // and ID_MEMO_TEXTO both are.
            var linhas = Banco.consultar<tb_mytext>(SELECT + "WHERE " + string.Join(" AND ", where) + " ORDER BY m." + ordem(filtro, ordens),
                new { texto.DS_TITULO, texto.ID_NIVEL });
            return new WISELista<tb_mytext>(linhas, paginacao, ordens);
        }

        public long salvar(tb_mytext texto)
        {
            var t = texto;
            // One parameter object serves both statements; the INSERT leaves out ID_MEMO_TEXTO,
            // and a null situation becomes 1 on insert or keeps the stored value on update.
            var campos = new { t.ID_MEMO_TEXTO, t.ID_NIVEL, t.DS_TITULO, t.DS_INTRO, t.DS_TEXTO, t.ID_SITUACAO };
            if (t.ID_MEMO_TEXTO == null)
                return Banco.inserir("INSERT INTO tb_mytext (ID_NIVEL, DS_TITULO, DS_INTRO, DS_TEXTO, ID_SITUACAO) " +
                    "VALUES (@ID_NIVEL, @DS_TITULO, @DS_INTRO, @DS_TEXTO, COALESCE(@ID_SITUACAO, 1))", campos);
            // The update branch returns Banco.executar's result rather than ID_MEMO_TEXTO.
            return Banco.executar("UPDATE tb_mytext SET ID_NIVEL = @ID_NIVEL, DS_TITULO = @DS_TITULO, DS_INTRO = @DS_INTRO, DS_TEXTO = @DS_TEXTO, " +
                "ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO) WHERE ID_MEMO_TEXTO = @ID_MEMO_TEXTO", campos);
        }

        /// <summary>Os níveis ativos.</summary>
        public WISESelect selectlistNivel()
        {
            // The aliases value and text give selecionar the columns it reads, ordered by level
            // code.
            return selecionar("SELECT CODIGO AS value, NIVEL AS text FROM tb_access_niveis WHERE FL_ATIVO = 1 ORDER BY CODIGO");
        }
    }
}
