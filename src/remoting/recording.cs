/*
 * Maintains the recordings in tb_recording, each optionally tied to a level. Every read goes
 * through the SELECT constant, whose LEFT JOIN adds the level's name and still returns recordings
 * with no level or an unknown one (NIVEL is then null). The filtered listar adds conditions only
 * for the fields that are set and orders by a column chosen through ordem. salvar shares one
 * parameter object between its INSERT and UPDATE, and selectlistNivel feeds the level choices.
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
    /// <summary>Os recordings (áudio e vídeo da pasta nivel_ID_NIVEL), cada um de um nível.</summary>
    public class recording : ServicoBase
    {
        public recording(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// The trailing space lets callers append "WHERE ..." directly.
        /// </summary>
        const string SELECT = "SELECT r.*, n.NIVEL FROM tb_recording r LEFT JOIN tb_access_niveis n ON n.CODIGO = r.ID_NIVEL ";

        public tb_recording listar(long ID_MEMO_RECORDING)
        {
            return Banco.consultar<tb_recording>(SELECT + "WHERE r.ID_MEMO_RECORDING = @ID_MEMO_RECORDING", new { ID_MEMO_RECORDING }).FirstOrDefault();
        }

        public WISELista<tb_recording> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_recording recording)
        {
            recording = recording ?? new tb_recording();
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(recording.DS_TITULO)) where.Add("r.DS_TITULO LIKE CONCAT('%', @DS_TITULO, '%')");
            // A level of null or 0 means any level.
            if ((recording.ID_NIVEL ?? 0) != 0) where.Add("r.ID_NIVEL = @ID_NIVEL");
            var ordens = new List<SelectValue> { new SelectValue { value = "DS_TITULO", text = "Título" }, new SelectValue { value = "ID_MEMO_RECORDING", text = "Código" } };
            // ordem's result is prefixed with "r.", so each value in ordens must be a column of
            // tb_recording; both are.
            var linhas = Banco.consultar<tb_recording>(SELECT + "WHERE " + string.Join(" AND ", where) + " ORDER BY r." + ordem(filtro, ordens),
                new { recording.DS_TITULO, recording.ID_NIVEL });
            return new WISELista<tb_recording>(linhas, paginacao, ordens);
        }

        public long salvar(tb_recording recording)
        {
            var r = recording;
            // One parameter object serves both statements; the INSERT simply does not reference
            // ID_MEMO_RECORDING.
            var campos = new { r.ID_MEMO_RECORDING, r.ID_NIVEL, r.DS_TITULO, r.DS_INTRO, r.DS_AUDIO, r.DS_VIDEO, r.ID_SITUACAO };
            if (r.ID_MEMO_RECORDING == null)
                return Banco.inserir("INSERT INTO tb_recording (ID_NIVEL, DS_TITULO, DS_INTRO, DS_AUDIO, DS_VIDEO, ID_SITUACAO) " +
                    "VALUES (@ID_NIVEL, @DS_TITULO, @DS_INTRO, @DS_AUDIO, @DS_VIDEO, COALESCE(@ID_SITUACAO, 1))", campos);
            // On update the method returns whatever Banco.executar returns, not ID_MEMO_RECORDING,
            // while the insert branch returns Banco.inserir's value.
            return Banco.executar("UPDATE tb_recording SET ID_NIVEL = @ID_NIVEL, DS_TITULO = @DS_TITULO, DS_INTRO = @DS_INTRO, DS_AUDIO = @DS_AUDIO, " +
                "DS_VIDEO = @DS_VIDEO, ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO) WHERE ID_MEMO_RECORDING = @ID_MEMO_RECORDING", campos);
        }

        /// <summary>Os níveis ativos.</summary>
        public WISESelect selectlistNivel()
        {
            // The value and text aliases give selecionar the shape it reads.
            return selecionar("SELECT CODIGO AS value, NIVEL AS text FROM tb_access_niveis WHERE FL_ATIVO = 1 ORDER BY CODIGO");
        }
    }
}
