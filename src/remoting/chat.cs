using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class chat : ServicoBase
    {
        public chat(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// Os canais do professor (domínio 3), com a última mensagem de cada um, seguidos das suas turmas e dos alunos delas
        /// que ainda não têm canal (CHANNEL_NAME vazio: abrir cria o canal).
        /// </summary>
        public List<chatChannelViewList> listar_professor_chatChannel(long ID_PROFESSOR, long ID_DOMINIO)
        {
            if (ID_DOMINIO != 3)
                return new List<chatChannelViewList>();
            return Banco.consultar<chatChannelViewList>(
                "SELECT * FROM (SELECT c.ID_CHANNEL AS ID, c.CHANNEL_NOME AS CHANNEL_NAME, COALESCE(t.DESCRICAO, a.DS_NOME) AS DISPLAY_NAME, " +
                "COALESCE(c.ID_TURMA, c.ID_ALUNO) AS ID_RECEPTOR, c.IS_GROUP, c.LAST_MESSAGE, c.DH_LAST_MESSAGE AS DH " +
                "FROM tb_chat_channel c LEFT JOIN tb_turma t ON c.IS_GROUP = 1 AND t.CODIGO = c.ID_TURMA " +
                "LEFT JOIN tb_aluno a ON c.IS_GROUP = 0 AND a.ID_ALUNO = c.ID_ALUNO WHERE c.ID_PROFESSOR = @ID_PROFESSOR " +
                "UNION ALL SELECT 0, NULL, t.DESCRICAO, t.CODIGO, 1, NULL, NULL FROM tb_turma t WHERE t.ID_PROFESSOR = @ID_PROFESSOR AND t.STATUS = 'N' " +
                "AND NOT EXISTS (SELECT 1 FROM tb_chat_channel c WHERE c.ID_PROFESSOR = @ID_PROFESSOR AND c.IS_GROUP = 1 AND c.ID_TURMA = t.CODIGO) " +
                "UNION ALL SELECT 0, NULL, a.DS_NOME, a.ID_ALUNO, 0, NULL, NULL FROM vw_aluno a WHERE a.ID_PROFESSOR = @ID_PROFESSOR " +
                "AND NOT EXISTS (SELECT 1 FROM tb_chat_channel c WHERE c.ID_PROFESSOR = @ID_PROFESSOR AND c.IS_GROUP = 0 AND c.ID_ALUNO = a.ID_ALUNO) " +
                ") x ORDER BY CHANNEL_NAME IS NULL, DH DESC, IS_GROUP DESC, DISPLAY_NAME", new { ID_PROFESSOR });
        }

        /// <summary>O canal do professor com o aluno ou com a turma (criado se ainda não existe); devolve o seu nome.</summary>
        public string criar_chat_channel(criarChatChannel channel)
        {
            string CHANNEL_NOME = (channel.IS_GROUP ? "turma" + channel.ID_TURMA : "aluno" + channel.ID_ALUNO) + "_professor" + channel.ID_PROFESSOR;
            Banco.executar("INSERT IGNORE INTO tb_chat_channel (CHANNEL_NOME, ID_PROFESSOR, IS_GROUP, ID_ALUNO, ID_TURMA) " +
                "VALUES (@CHANNEL_NOME, @ID_PROFESSOR, @IS_GROUP, NULLIF(@ID_ALUNO, 0), NULLIF(@ID_TURMA, 0))",
                new { CHANNEL_NOME, channel.ID_PROFESSOR, channel.IS_GROUP, channel.ID_ALUNO, channel.ID_TURMA });
            return CHANNEL_NOME;
        }

        /// <summary>Guarda a mensagem como a última do canal.</summary>
        public void atualizar_last_message(atualizarLastMsg mensagem)
        {
            Banco.executar("UPDATE tb_chat_channel SET LAST_MESSAGE = @MESSAGE, DH_LAST_MESSAGE = NOW() WHERE CHANNEL_NOME = @CHANNEL_NOME",
                new { mensagem.MESSAGE, mensagem.CHANNEL_NOME });
        }
    }
}
