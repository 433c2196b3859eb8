/*
 * Releases recordings to classes and to single students, and lists them with the student's
 * conversation for correction. A teacher sees the candidate recordings for a class, marks them
 * released in tb_recording_turma, and gives a student a row in tb_recording_aluno with its own
 * sequence number. The correction list counts the student's pending messages per recording, using
 * the shared mensagem.PENDENTE condition. Conversations are read and written through the mensagem
 * class with origin type 2, the same table that text corrections use with type 1.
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
    /// <summary>
    /// Os recordings liberados às turmas e a cada aluno (tb_recording_aluno, com o áudio que o aluno respondeu) e a
    /// conversa do aluno sobre cada um (TP_ORIGEM 2).
    /// </summary>
    public class recording_aluno : ServicoBase
    {
        public recording_aluno(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>Os recordings do nível da turma (e os já liberados a ela), com a marca de liberado, filtrados pelo título.</summary>
        public WISELista<tb_recording_turma> listar_recording_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            // The CROSS JOIN pairs the single class row with every recording, and the LEFT JOIN
            // attaches that class's release row when one exists. The WHERE clause keeps recordings
            // with no level, recordings of the class's level, and any recording already linked to
            // the class even from another level. COALESCE turns a missing link into FL_LIBERADO 0,
            // and an empty filtro gives LIKE '%%', which matches every non-null title.
            var linhas = Banco.consultar<tb_recording_turma>(
                "SELECT r.ID_MEMO_RECORDING, r.DS_TITULO, COALESCE(rt.FL_LIBERADO, 0) AS FL_LIBERADO FROM tb_turma t CROSS JOIN tb_recording r " +
                "LEFT JOIN tb_recording_turma rt ON rt.ID_MEMO_RECORDING = r.ID_MEMO_RECORDING AND rt.CODIGO_TURMA = t.CODIGO " +
                "WHERE t.CODIGO = @CODIGO_TURMA AND (r.ID_NIVEL IS NULL OR r.ID_NIVEL = t.NIVEL_CODIGO OR rt.ID_MEMO_RECORDING IS NOT NULL) " +
                "AND r.DS_TITULO LIKE CONCAT('%', @filtro, '%') ORDER BY r.DS_TITULO", new { CODIGO_TURMA, filtro = filtro ?? "" });
            // A null paging object is passed, so all matching rows go to the list.
            return new WISELista<tb_recording_turma>(linhas, null);
        }

        public tb_recording_aluno obtem_recording_corrigir(long ID_ALUNO, long ID_MEMO_RECORDING, long ID_TURMA)
        {
            // FirstOrDefault yields null when the student has no row for this recording.
            return Banco.consultar<tb_recording_aluno>(
                "SELECT ra.*, r.DS_TITULO, a.DS_NOME AS NM_ALUNO FROM tb_recording_aluno ra JOIN tb_recording r ON r.ID_MEMO_RECORDING = ra.ID_MEMO_RECORDING " +
                "JOIN tb_aluno a ON a.ID_ALUNO = ra.ID_ALUNO WHERE ra.ID_ALUNO = @ID_ALUNO AND ra.ID_MEMO_RECORDING = @ID_MEMO_RECORDING",
                new { ID_ALUNO, ID_MEMO_RECORDING }).FirstOrDefault();
        }

        public List<tb_recording_mensagem> obtem_lista_mensagens_recording(long ID_ALUNO, long ID_MEMO_RECORDING, long ID_TURMA)
        {
            // Origin type 2 is passed both as the first argument and as the @TP_ORIGEM parameter,
            // and the conversation is narrowed to this student and recording.
            return mensagem.conversa<tb_recording_mensagem>(2, "m.ID_ALUNO = @ID_ALUNO AND m.ID_ORIGEM = @ID_MEMO_RECORDING",
                new { TP_ORIGEM = 2, ID_ALUNO, ID_MEMO_RECORDING });
        }

        public void liberar_recording_turma(int ID_MEMO_RECORDING, int CODIGO_TURMA)
        {
            // A new class and recording pair is inserted, with FL_LIBERADO taken from the table
            // default; when the insert hits a duplicate key, the existing row is set to
            // FL_LIBERADO 1.
            Banco.executar("INSERT INTO tb_recording_turma (ID_MEMO_RECORDING, CODIGO_TURMA) VALUES (@ID_MEMO_RECORDING, @CODIGO_TURMA) " +
                "ON DUPLICATE KEY UPDATE FL_LIBERADO = 1", new { ID_MEMO_RECORDING, CODIGO_TURMA });
        }

        /// <summary>O recording para o aluno, na turma dele e depois dos seus outros recordings; o que já existe fica como está.</summary>
        public void liberar_recording_aluno(tb_recording_aluno recording_aluno)
        {
            // ID_SEQ is the student's current number of rows plus one, so a student with three
            // recordings gets 4 for the next. The class comes from the student's ACCESS_TURMA, not
            // from the argument. The inner joins insert nothing when the student or the recording
            // does not exist, and INSERT IGNORE leaves an existing row unchanged.
            Banco.executar("INSERT IGNORE INTO tb_recording_aluno (ID_ALUNO, ID_MEMO_RECORDING, ID_TURMA, ID_SEQ) " +
                "SELECT a.ID_ALUNO, r.ID_MEMO_RECORDING, a.ACCESS_TURMA, (SELECT COUNT(*) + 1 FROM tb_recording_aluno x WHERE x.ID_ALUNO = a.ID_ALUNO) " +
                "FROM tb_aluno a JOIN tb_recording r ON r.ID_MEMO_RECORDING = @ID_MEMO_RECORDING WHERE a.ID_ALUNO = @ID_ALUNO",
                new { recording_aluno.ID_ALUNO, recording_aluno.ID_MEMO_RECORDING });
        }

        /// <summary>Os recordings do aluno na turma, com as mensagens que esperam resposta (QTD_MSG).</summary>
        public WISELista<tb_recording> listar_recording_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            // QTD_MSG counts this student's origin-2 messages on the recording that meet
            // mensagem.PENDENTE, and ordering by ID_SEQ lists the recordings in the order they
            // were released.
            var linhas = Banco.consultar<tb_recording>(
                "SELECT r.ID_MEMO_RECORDING, r.DS_TITULO, r.ID_NIVEL, ra.ID_SITUACAO, (SELECT COUNT(*) FROM tb_memo_messenger m WHERE m.ID_ALUNO = ra.ID_ALUNO AND m.TP_ORIGEM = 2 " +
                "AND m.ID_ORIGEM = ra.ID_MEMO_RECORDING AND " + mensagem.PENDENTE + ") AS QTD_MSG FROM tb_recording_aluno ra " +
                "JOIN tb_recording r ON r.ID_MEMO_RECORDING = ra.ID_MEMO_RECORDING WHERE ra.ID_ALUNO = @ID_ALUNO AND ra.ID_TURMA = @ID_TURMA " +
                "AND r.DS_TITULO LIKE CONCAT('%', @filtro, '%') ORDER BY ra.ID_SEQ", new { ID_ALUNO, ID_TURMA, filtro = filtro ?? "" });
            return new WISELista<tb_recording>(linhas, null);
        }

        public void enviar_mensagem(tb_recording_mensagem mensagem)
        {
            // The parameter's name hides the mensagem class, so the static gravar has to be
            // reached as remoting.mensagem; it gets the same trailing flags (1, 1) that
            // texto_aluno passes for messages sent at once.
            remoting.mensagem.gravar(2, mensagem.ID_MEMO_RECORDING, mensagem.ID_ALUNO, mensagem.CODIGO_TURMA, mensagem.ID_PROFESSOR, 1, 1, mensagem.DS_MSG, mensagem.DS_ANEXO);
        }
    }
}
