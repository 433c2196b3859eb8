using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    /// <summary>
    /// As conversas entre professor e aluno (tb_memo_messenger), uma por aluno e texto (TP_ORIGEM 1),
    /// recording (2) ou homework (3). FL_DIR 1 é do professor; FL_ENVIADO 1 chega ao celular do aluno.
    /// </summary>
    public class mensagem : ServicoBase
    {
        public mensagem(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>A mensagem m do aluno ainda sem resposta enviada pelo professor depois dela.</summary>
        internal const string PENDENTE = "m.FL_DIR <> 1 AND m.FL_ENVIADO = 1 AND NOT EXISTS (SELECT 1 FROM tb_memo_messenger r " +
            "WHERE r.ID_ALUNO = m.ID_ALUNO AND r.TP_ORIGEM = m.TP_ORIGEM AND r.ID_ORIGEM = m.ID_ORIGEM AND r.FL_DIR = 1 AND r.FL_ENVIADO = 1 AND r.ID_MSG > m.ID_MSG)";

        /// <summary>As mensagens dos alunos das turmas do professor ainda sem resposta, das mais antigas às mais novas.</summary>
        public List<tb_mensagens_professor> obtem_lista_mensagens_pendentes(long ID_PROFESSOR)
        {
            return Banco.consultar<tb_mensagens_professor>(
                "SELECT m.ID_MSG, m.TP_ORIGEM, m.ID_ORIGEM, m.ID_ALUNO, a.DS_NOME AS NM_ALUNO, t.CODIGO AS CODIGO_TURMA, t.DESCRICAO AS DS_TURMA, " +
                "m.DS_MSG, m.DH_MSG, CASE m.TP_ORIGEM WHEN 1 THEN (SELECT DS_TITULO FROM tb_mytext WHERE ID_MEMO_TEXTO = m.ID_ORIGEM) " +
                "WHEN 2 THEN (SELECT DS_TITULO FROM tb_recording WHERE ID_MEMO_RECORDING = m.ID_ORIGEM) " +
                "ELSE (SELECT DS_PACOTE FROM tb_pacote_exercicio WHERE ID_PACOTE = m.ID_ORIGEM) END AS DS_TITULO " +
                "FROM tb_memo_messenger m JOIN tb_aluno a ON a.ID_ALUNO = m.ID_ALUNO JOIN tb_turma t ON t.CODIGO = COALESCE(m.ID_TURMA, a.ACCESS_TURMA) " +
                "WHERE t.ID_PROFESSOR = @ID_PROFESSOR AND " + PENDENTE + " ORDER BY m.DH_MSG, m.ID_MSG", new { ID_PROFESSOR });
        }

        /// <summary>
        /// As mensagens das conversas do tipo TP_ORIGEM que a condição escolhe, das mais novas às mais antigas, com os
        /// nomes do aluno e do professor, e o título e a situação da cópia do aluno (ID_ORIGEM com o nome da sua chave).
        /// </summary>
        internal static List<T> conversa<T>(int TP_ORIGEM, string condicao, object parametros) where T : new()
        {
            string copia = TP_ORIGEM == 1 ? "tb_memo_textos_aluno" : TP_ORIGEM == 2 ? "tb_recording_aluno" : "tb_homework_aluno";
            string chave = TP_ORIGEM == 1 ? "ID_MEMO_TEXTO" : TP_ORIGEM == 2 ? "ID_MEMO_RECORDING" : "ID_MEMO_HOMEWORK";
            string titulo = TP_ORIGEM == 1 ? "(SELECT DS_TITULO FROM tb_mytext WHERE ID_MEMO_TEXTO = m.ID_ORIGEM)"
                : TP_ORIGEM == 2 ? "(SELECT DS_TITULO FROM tb_recording WHERE ID_MEMO_RECORDING = m.ID_ORIGEM)"
                : "(SELECT DS_PACOTE FROM tb_pacote_exercicio WHERE ID_PACOTE = m.ID_ORIGEM)";
            return Banco.consultar<T>(
                "SELECT m.ID_MSG, m.ID_ALUNO, m.ID_ORIGEM AS " + chave + ", COALESCE(m.ID_TURMA, c.ID_TURMA) AS CODIGO_TURMA, " +
                "COALESCE(m.ID_PROFESSOR, t.ID_PROFESSOR) AS ID_PROFESSOR, m.FL_DIR, m.DS_MSG, m.DS_ANEXO, m.DH_MSG, " +
                "a.DS_NOME AS NM_ALUNO, p.DS_NOME AS NM_PROFESSOR, c.ID_SITUACAO, " + titulo + " AS DS_TITULO " +
                "FROM tb_memo_messenger m JOIN tb_aluno a ON a.ID_ALUNO = m.ID_ALUNO " +
                "LEFT JOIN " + copia + " c ON c.ID_ALUNO = m.ID_ALUNO AND c." + chave + " = m.ID_ORIGEM " +
                "LEFT JOIN tb_turma t ON t.CODIGO = COALESCE(m.ID_TURMA, c.ID_TURMA) " +
                "LEFT JOIN tb_professor p ON p.ID_PROFESSOR = COALESCE(m.ID_PROFESSOR, t.ID_PROFESSOR) " +
                "WHERE m.TP_ORIGEM = @TP_ORIGEM AND " + condicao + " ORDER BY m.ID_MSG DESC", parametros);
        }

        /// <summary>Grava uma mensagem numa conversa (DS_ANEXO, se houver, é um texto anexo); devolve o ID_MSG.</summary>
        internal static long gravar(int TP_ORIGEM, long? ID_ORIGEM, long? ID_ALUNO, long? ID_TURMA, long? ID_PROFESSOR,
            int FL_DIR, int FL_ENVIADO, string DS_MSG, string DS_ANEXO)
        {
            return Banco.inserir("INSERT INTO tb_memo_messenger (TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, ID_PROFESSOR, FL_DIR, FL_ENVIADO, " +
                "DS_MSG, TP_ANEXO, DS_ANEXO, DH_MSG) VALUES (@TP_ORIGEM, @ID_ORIGEM, @ID_ALUNO, @ID_TURMA, @ID_PROFESSOR, @FL_DIR, @FL_ENVIADO, " +
                "@DS_MSG, IF(COALESCE(@DS_ANEXO, '') = '', NULL, 1), NULLIF(@DS_ANEXO, ''), NOW())",
                new { TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, ID_PROFESSOR, FL_DIR, FL_ENVIADO, DS_MSG, DS_ANEXO });
        }
    }
}
