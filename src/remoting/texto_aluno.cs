using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    /// <summary>
    /// Os textos liberados às turmas e a cada aluno (a cópia do aluno, tb_memo_textos_aluno) e a correção deles
    /// na conversa do aluno (TP_ORIGEM 1). Situação da cópia: 1 liberado, 2 enviado pelo aluno, 3 em correção,
    /// 4 corrigido e enviado ao aluno, 5 finalizado.
    /// </summary>
    public class texto_aluno : ServicoBase
    {
        public texto_aluno(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>Os textos do nível da turma (e os já liberados a ela), com a marca de liberado, filtrados pelo título.</summary>
        public WISELista<tb_mytext_turma> listar_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            var linhas = Banco.consultar<tb_mytext_turma>(
                "SELECT m.ID_MEMO_TEXTO, m.DS_TITULO, COALESCE(mt.FL_LIBERADO, 0) AS FL_LIBERADO FROM tb_turma t CROSS JOIN tb_mytext m " +
                "LEFT JOIN tb_mytext_turma mt ON mt.ID_MEMO_TEXTO = m.ID_MEMO_TEXTO AND mt.CODIGO_TURMA = t.CODIGO " +
                "WHERE t.CODIGO = @CODIGO_TURMA AND (m.ID_NIVEL IS NULL OR m.ID_NIVEL = t.NIVEL_CODIGO OR mt.ID_MEMO_TEXTO IS NOT NULL) " +
                "AND m.DS_TITULO LIKE CONCAT('%', @filtro, '%') ORDER BY m.DS_TITULO", new { CODIGO_TURMA, filtro = filtro ?? "" });
            return new WISELista<tb_mytext_turma>(linhas, null);
        }

        public tb_mytext_mensagem obtem_texto_corrigir(long ID_MSG)
        {
            return mensagem.conversa<tb_mytext_mensagem>(1, "m.ID_MSG = @ID_MSG", new { TP_ORIGEM = 1, ID_MSG }).FirstOrDefault();
        }

        /// <summary>A conversa do aluno sobre o texto (a cópia é uma por aluno e texto, seja qual for a turma).</summary>
        public List<tb_mytext_mensagem> obtem_lista_mensagens_texto(long ID_ALUNO, long ID_MEMO_TEXTO, long ID_TURMA)
        {
            return mensagem.conversa<tb_mytext_mensagem>(1, "m.ID_ALUNO = @ID_ALUNO AND m.ID_ORIGEM = @ID_MEMO_TEXTO",
                new { TP_ORIGEM = 1, ID_ALUNO, ID_MEMO_TEXTO });
        }

        public void liberar_turma(int ID_MEMO_TEXTO, int CODIGO_TURMA)
        {
            Banco.executar("INSERT INTO tb_mytext_turma (ID_MEMO_TEXTO, CODIGO_TURMA) VALUES (@ID_MEMO_TEXTO, @CODIGO_TURMA) " +
                "ON DUPLICATE KEY UPDATE FL_LIBERADO = 1", new { ID_MEMO_TEXTO, CODIGO_TURMA });
        }

        /// <summary>A cópia do texto para o aluno, na turma dele e depois dos seus outros textos; a que já existe fica como está.</summary>
        public void liberar_aluno(tb_mytext_aluno texto_aluno)
        {
            Banco.executar("INSERT IGNORE INTO tb_memo_textos_aluno (ID_ALUNO, ID_MEMO_TEXTO, ID_TURMA, ID_NIVEL, NIVEL, ID_SEQ, DS_TITULO, DS_INTRO, DS_TEXTO) " +
                "SELECT a.ID_ALUNO, m.ID_MEMO_TEXTO, a.ACCESS_TURMA, COALESCE(m.ID_NIVEL, t.NIVEL_CODIGO, 0), n.NIVEL, " +
                "(SELECT COUNT(*) + 1 FROM tb_memo_textos_aluno x WHERE x.ID_ALUNO = a.ID_ALUNO), m.DS_TITULO, m.DS_INTRO, '' " +
                "FROM tb_aluno a JOIN tb_mytext m ON m.ID_MEMO_TEXTO = @ID_MEMO_TEXTO LEFT JOIN tb_turma t ON t.CODIGO = a.ACCESS_TURMA " +
                "LEFT JOIN tb_access_niveis n ON n.CODIGO = COALESCE(m.ID_NIVEL, t.NIVEL_CODIGO) WHERE a.ID_ALUNO = @ID_ALUNO",
                new { texto_aluno.ID_ALUNO, texto_aluno.ID_MEMO_TEXTO });
        }

        /// <summary>Os textos do aluno na turma, com a situação, o total de mensagens e as que esperam resposta.</summary>
        public WISELista<tb_mytext> listar_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            string conversa = "FROM tb_memo_messenger m WHERE m.ID_ALUNO = c.ID_ALUNO AND m.TP_ORIGEM = 1 AND m.ID_ORIGEM = c.ID_MEMO_TEXTO";
            var linhas = Banco.consultar<tb_mytext>(
                "SELECT c.ID_MEMO_TEXTO, c.DS_TITULO, c.DS_INTRO, c.DS_TEXTO, c.ID_NIVEL, c.NIVEL, c.ID_SITUACAO, (SELECT COUNT(*) " + conversa + ") AS NR_MSG, " +
                "(SELECT COUNT(*) " + conversa + " AND " + mensagem.PENDENTE + ") AS NR_MSG_ABERTAS FROM tb_memo_textos_aluno c " +
                "WHERE c.ID_ALUNO = @ID_ALUNO AND c.ID_TURMA = @ID_TURMA AND c.DS_TITULO LIKE CONCAT('%', @filtro, '%') ORDER BY c.ID_SEQ",
                new { ID_ALUNO, ID_TURMA, filtro = filtro ?? "" });
            return new WISELista<tb_mytext>(linhas, null);
        }

        /// <summary>Guarda o texto corrigido (ainda não enviado ao aluno): no rascunho que se editou, ou num novo; devolve o seu ID_MSG.</summary>
        public long salvar_texto_corrigido(tb_mytext_mensagem texto)
        {
            long? id = rascunho(texto.ID_MSG);
            if (id != null)
                Banco.executar("UPDATE tb_memo_messenger SET DS_MSG = @DS_MSG, TP_ANEXO = IF(COALESCE(@DS_ANEXO, '') = '', NULL, 1), " +
                    "DS_ANEXO = NULLIF(@DS_ANEXO, ''), DH_MSG = NOW() WHERE ID_MSG = @id", new { texto.DS_MSG, texto.DS_ANEXO, id });
            else
                id = mensagem.gravar(1, texto.ID_MEMO_TEXTO, texto.ID_ALUNO, texto.CODIGO_TURMA, texto.ID_PROFESSOR, 1, 0, texto.DS_MSG, texto.DS_ANEXO);
            situacao(texto, 3);
            return id.Value;
        }

        /// <summary>Envia ao aluno o texto corrigido: o rascunho passa a enviado, ou o texto da mensagem escolhida vai numa nova.</summary>
        public void enviar_texto_corrigido(tb_mytext_mensagem texto)
        {
            long? id = rascunho(texto.ID_MSG);
            if (id != null)
                Banco.executar("UPDATE tb_memo_messenger SET FL_ENVIADO = 1, DS_MSG = @DS_MSG, DS_ANEXO = COALESCE(NULLIF(@DS_ANEXO, ''), DS_ANEXO), " +
                    "TP_ANEXO = IF(COALESCE(DS_ANEXO, '') = '', NULL, 1), DH_MSG = NOW() WHERE ID_MSG = @id", new { texto.DS_MSG, texto.DS_ANEXO, id });
            else
                mensagem.gravar(1, texto.ID_MEMO_TEXTO, texto.ID_ALUNO, texto.CODIGO_TURMA, texto.ID_PROFESSOR, 1, 1, texto.DS_MSG,
                    string.IsNullOrEmpty(texto.DS_ANEXO) ? (string)Banco.escalar("SELECT DS_ANEXO FROM tb_memo_messenger WHERE ID_MSG = @ID_MSG", new { texto.ID_MSG }) : texto.DS_ANEXO);
            situacao(texto, 4);
        }

        public void enviar_mensagem(tb_mytext_mensagem texto)
        {
            mensagem.gravar(1, texto.ID_MEMO_TEXTO, texto.ID_ALUNO, texto.CODIGO_TURMA, texto.ID_PROFESSOR, 1, 1, texto.DS_MSG, texto.DS_ANEXO);
        }

        /// <summary>A última mensagem ao aluno, e o texto passa a finalizado.</summary>
        public void finalizar_texto_mensagem(tb_mytext_mensagem texto)
        {
            mensagem.gravar(1, texto.ID_MEMO_TEXTO, texto.ID_ALUNO, texto.CODIGO_TURMA, texto.ID_PROFESSOR, 1, 1, texto.DS_MSG, texto.DS_ANEXO);
            Banco.executar("UPDATE tb_memo_textos_aluno SET ID_SITUACAO = 5 WHERE ID_ALUNO = @ID_ALUNO AND ID_MEMO_TEXTO = @ID_MEMO_TEXTO",
                new { texto.ID_ALUNO, texto.ID_MEMO_TEXTO });
        }

        /// <summary>
        /// O professor pega o texto atual do aluno para corrigi-lo: ele entra na conversa como texto do aluno, só para o
        /// professor (FL_ENVIADO 0), e o texto fica em correção.
        /// </summary>
        public void capturar(long ID_ALUNO, long ID_MEMO_TEXTO)
        {
            Banco.executar("INSERT INTO tb_memo_messenger (TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, FL_DIR, FL_ENVIADO, DS_MSG, TP_ANEXO, DS_ANEXO, DH_MSG) " +
                "SELECT 1, ID_MEMO_TEXTO, ID_ALUNO, ID_TURMA, 0, 0, @DS_MSG, IF(COALESCE(DS_TEXTO, '') = '', NULL, 1), NULLIF(DS_TEXTO, ''), NOW() " +
                "FROM tb_memo_textos_aluno WHERE ID_ALUNO = @ID_ALUNO AND ID_MEMO_TEXTO = @ID_MEMO_TEXTO",
                new { ID_ALUNO, ID_MEMO_TEXTO, DS_MSG = "[Capturado] - Texto do aluno" });
            situacao(new tb_mytext_mensagem { ID_ALUNO = ID_ALUNO, ID_MEMO_TEXTO = ID_MEMO_TEXTO }, 3);
        }

        /// <summary>O ID_MSG, se é um texto corrigido pelo professor ainda não enviado.</summary>
        static long? rascunho(long? ID_MSG)
        {
            var id = Banco.escalar("SELECT ID_MSG FROM tb_memo_messenger WHERE ID_MSG = @ID_MSG AND TP_ORIGEM = 1 AND FL_DIR = 1 AND FL_ENVIADO = 0", new { ID_MSG });
            return id == null ? (long?)null : Convert.ToInt64(id);
        }

        /// <summary>A cópia do aluno avança até a situação dada (não volta).</summary>
        static void situacao(tb_mytext_mensagem texto, int ID_SITUACAO)
        {
            Banco.executar("UPDATE tb_memo_textos_aluno SET ID_SITUACAO = GREATEST(ID_SITUACAO, @ID_SITUACAO) WHERE ID_ALUNO = @ID_ALUNO AND ID_MEMO_TEXTO = @ID_MEMO_TEXTO",
                new { texto.ID_ALUNO, texto.ID_MEMO_TEXTO, ID_SITUACAO });
        }
    }
}
