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
    /// Homework: os pacotes de exercícios (ID_MEMO_HOMEWORK é o ID_PACOTE) liberados às turmas e a cada aluno, com os
    /// seus exercícios (tb_memo_exercicio_aluno, que o celular lê e responde), a nota e a conversa do aluno (TP_ORIGEM 3);
    /// e o resumo das atividades de um aluno numa turma.
    /// </summary>
    public class homework_aluno : ServicoBase
    {
        public homework_aluno(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>Os pacotes do nível da turma (e os já liberados a ela), com a marca de liberado, filtrados pelo nome.</summary>
        public WISELista<tb_homework_turma> listar_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            var linhas = Banco.consultar<tb_homework_turma>(
                "SELECT p.ID_PACOTE AS ID_MEMO_HOMEWORK, p.DS_PACOTE AS DS_TITULO, COALESCE(ht.FL_LIBERADO, 0) AS FL_LIBERADO " +
                "FROM tb_turma t CROSS JOIN tb_pacote_exercicio p LEFT JOIN tb_homework_turma ht ON ht.ID_MEMO_HOMEWORK = p.ID_PACOTE AND ht.CODIGO_TURMA = t.CODIGO " +
                "WHERE t.CODIGO = @CODIGO_TURMA AND (p.ID_NIVEL = t.NIVEL_CODIGO OR ht.ID_MEMO_HOMEWORK IS NOT NULL) " +
                "AND p.DS_PACOTE LIKE CONCAT('%', @filtro, '%') ORDER BY p.DS_PACOTE", new { CODIGO_TURMA, filtro = filtro ?? "" });
            return new WISELista<tb_homework_turma>(linhas, null);
        }

        /// <summary>O pacote do aluno com a quantidade dos seus exercícios e dos respondidos.</summary>
        public tb_homework_aluno obtem_homework_corrigir(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            return Banco.consultar<tb_homework_aluno>(
                "SELECT h.*, p.DS_PACOTE AS DS_TITULO, a.DS_NOME AS NM_ALUNO, " +
                "(SELECT COUNT(*) FROM tb_memo_exercicio_aluno e WHERE e.ID_ALUNO = h.ID_ALUNO AND e.ID_PACOTE = h.ID_MEMO_HOMEWORK) AS QTD_EXERCICIO, " +
                "(SELECT COUNT(*) FROM tb_memo_exercicio_aluno e WHERE e.ID_ALUNO = h.ID_ALUNO AND e.ID_PACOTE = h.ID_MEMO_HOMEWORK AND e.ID_SITUACAO = 2) AS QTD_FEITO " +
                "FROM tb_homework_aluno h JOIN tb_pacote_exercicio p ON p.ID_PACOTE = h.ID_MEMO_HOMEWORK JOIN tb_aluno a ON a.ID_ALUNO = h.ID_ALUNO " +
                "WHERE h.ID_ALUNO = @ID_ALUNO AND h.ID_MEMO_HOMEWORK = @ID_MEMO_HOMEWORK", new { ID_ALUNO, ID_MEMO_HOMEWORK }).FirstOrDefault();
        }

        /// <summary>A nota do pacote: a parte, em por cento, dos objetivos alcançados nos exercícios respondidos; sem resposta, nenhuma.</summary>
        public long? obtem_homework_nota_corrigir(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            object nota = Banco.escalar("SELECT ROUND(100 * SUM(NR_GOALS_OK) / SUM(NR_GOALS_TOT)) FROM tb_memo_exercicio_aluno " +
                "WHERE ID_ALUNO = @ID_ALUNO AND ID_PACOTE = @ID_MEMO_HOMEWORK AND ID_SITUACAO = 2 AND NR_GOALS_TOT > 0", new { ID_ALUNO, ID_MEMO_HOMEWORK });
            return nota == null ? (long?)null : Convert.ToInt64(nota);
        }

        /// <summary>
        /// Os totais do aluno na turma: textos (feitos: enviados pelo aluno; corrigidos: corrigidos ou finalizados),
        /// recordings (feitos: respondidos) e exercícios (feitos: respondidos).
        /// </summary>
        public tb_memoclass_aluno_resumo buscar_resumo_aluno(long ID_ALUNO, long CODIGO_TURMA)
        {
            string texto = "SELECT COUNT(*) FROM tb_memo_textos_aluno WHERE ID_ALUNO = @ID_ALUNO AND ID_TURMA = @CODIGO_TURMA";
            string record = "SELECT COUNT(*) FROM tb_recording_aluno WHERE ID_ALUNO = @ID_ALUNO AND ID_TURMA = @CODIGO_TURMA";
            string exercicio = "SELECT COUNT(*) FROM tb_memo_exercicio_aluno WHERE ID_ALUNO = @ID_ALUNO AND ID_TURMA = @CODIGO_TURMA";
            return Banco.consultar<tb_memoclass_aluno_resumo>("SELECT (" + texto + ") AS QTD_TEXTO_TOTAL, (" + texto + " AND ID_SITUACAO >= 2) AS QTD_TEXTO_FEITO, " +
                "(" + texto + " AND ID_SITUACAO >= 4) AS QTD_TEXTO_CORRIGIDO, (" + record + ") AS QTD_RECORD_TOTAL, (" + record + " AND ID_SITUACAO >= 2) AS QTD_RECORD_FEITO, " +
                "(" + exercicio + ") AS QTD_EXERCICIO_TOTAL, (" + exercicio + " AND ID_SITUACAO >= 2) AS QTD_EXERCICIO_FEITO", new { ID_ALUNO, CODIGO_TURMA }).First();
        }

        public WISELista<tb_homework_pacote_exercicio> listar_exercicio_pacote(long ID_MEMO_HOMEWORK)
        {
            return new WISELista<tb_homework_pacote_exercicio>(Banco.consultar<tb_homework_pacote_exercicio>(
                "SELECT ID_PACOTE, ID_EXERCICIO FROM tb_exercicio WHERE ID_PACOTE = @ID_MEMO_HOMEWORK ORDER BY ID_EXERCICIO", new { ID_MEMO_HOMEWORK }), null);
        }

        public WISELista<tb_homework> listar_homework_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            var linhas = Banco.consultar<tb_homework>(
                "SELECT h.ID_MEMO_HOMEWORK, p.DS_PACOTE AS DS_TITULO FROM tb_homework_aluno h JOIN tb_pacote_exercicio p ON p.ID_PACOTE = h.ID_MEMO_HOMEWORK " +
                "WHERE h.ID_ALUNO = @ID_ALUNO AND h.ID_TURMA = @ID_TURMA AND p.DS_PACOTE LIKE CONCAT('%', @filtro, '%') ORDER BY h.DH_LIBERACAO, p.DS_PACOTE",
                new { ID_ALUNO, ID_TURMA, filtro = filtro ?? "" });
            return new WISELista<tb_homework>(linhas, null);
        }

        public void liberar_homework_turma(int ID_MEMO_HOMEWORK, int CODIGO_TURMA)
        {
            Banco.executar("INSERT INTO tb_homework_turma (ID_MEMO_HOMEWORK, CODIGO_TURMA) VALUES (@ID_MEMO_HOMEWORK, @CODIGO_TURMA) " +
                "ON DUPLICATE KEY UPDATE FL_LIBERADO = 1", new { ID_MEMO_HOMEWORK, CODIGO_TURMA });
        }

        /// <summary>O pacote para o aluno, na turma dele; o que já existe fica como está.</summary>
        public void liberar_homework_aluno(tb_homework_aluno homework_aluno)
        {
            Banco.executar("INSERT IGNORE INTO tb_homework_aluno (ID_ALUNO, ID_MEMO_HOMEWORK, ID_TURMA) " +
                "SELECT a.ID_ALUNO, p.ID_PACOTE, a.ACCESS_TURMA FROM tb_aluno a JOIN tb_pacote_exercicio p ON p.ID_PACOTE = @ID_MEMO_HOMEWORK WHERE a.ID_ALUNO = @ID_ALUNO",
                new { homework_aluno.ID_ALUNO, homework_aluno.ID_MEMO_HOMEWORK });
        }

        /// <summary>A cópia do exercício e do seu pacote para o aluno, pendente; a que já existe fica como está.</summary>
        public void liberar_homework_aluno_exercicio(long ID_PACOTE, long ID_EXERCICIO, long ID_ALUNO)
        {
            Banco.executar("INSERT IGNORE INTO tb_memo_exercicio_aluno (ID_ALUNO, ID_EXERCICIO, ID_PACOTE, ID_TURMA, ID_NIVEL, ID_TIPO, ID_SEQ, " +
                "FL_CHECKPOINT, DS_PACOTE, DT_LIBERACAO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO) " +
                "SELECT a.ID_ALUNO, e.ID_EXERCICIO, p.ID_PACOTE, a.ACCESS_TURMA, e.ID_NIVEL, e.ID_TIPO, e.ID_EXERCICIO, p.FL_CHECKPOINT, p.DS_PACOTE, " +
                "COALESCE(p.DT_LIBERACAO, NOW()), e.DS_TITULO, e.DS_TEXTO, e.DS_IMAGEM, e.DS_AUDIO, e.DS_VIDEO " +
                "FROM tb_aluno a JOIN tb_exercicio e ON e.ID_EXERCICIO = @ID_EXERCICIO JOIN tb_pacote_exercicio p ON p.ID_PACOTE = @ID_PACOTE WHERE a.ID_ALUNO = @ID_ALUNO",
                new { ID_PACOTE, ID_EXERCICIO, ID_ALUNO });
        }

        public List<tb_homework_mensagem> obtem_lista_mensagens_homework(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            return mensagem.conversa<tb_homework_mensagem>(3, "m.ID_ALUNO = @ID_ALUNO AND m.ID_ORIGEM = @ID_MEMO_HOMEWORK",
                new { TP_ORIGEM = 3, ID_ALUNO, ID_MEMO_HOMEWORK });
        }

        public void enviar_mensagem(tb_homework_mensagem mensagem)
        {
            remoting.mensagem.gravar(3, mensagem.ID_MEMO_HOMEWORK, mensagem.ID_ALUNO, mensagem.CODIGO_TURMA, mensagem.ID_PROFESSOR, 1, 1, mensagem.DS_MSG, mensagem.DS_ANEXO);
        }
    }
}
