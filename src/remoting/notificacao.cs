/*
 * Manages notifications: it saves tb_notificacao, schedules one send row per student in
 * tb_notificacao_envio, pushes due sends to each of the student's devices, and records reads.
 * enviar and enviar_porturma turn comma lists into target sets through ids, then insert or
 * reschedule sends. enviar_nadata takes unsent, due rows, claims each by setting FL_ENVIADO, and
 * posts one JSON body per distinct device token. The student feed shows only sends whose time has
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using fentera.entity;
using Newtonsoft.Json;

namespace fentera.remoting
{
    public class notificacao : ServicoBase
    {
        public notificacao(tb_seg_sessao sessao) : base(sessao) { }

        const string SELECT = "SELECT n.*, DATE_FORMAT(n.DH_ALT, '%d/%m/%Y %H:%i') AS DH_ALT_TEXT FROM tb_notificacao n";

        public tb_notificacao listar(long ID_NOTIFICACAO)
        {
            return Banco.consultar<tb_notificacao>(SELECT + " WHERE n.ID_NOTIFICACAO = @ID_NOTIFICACAO", new { ID_NOTIFICACAO }).FirstOrDefault();
        }

        public WISELista<tb_notificacao> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notificacao notificacao)
        {
            notificacao = notificacao ?? new tb_notificacao();
            var where = new List<string> { "1 = 1" };
            // The id filter applies to any non-null value, 0 included.
            if (notificacao.ID_NOTIFICACAO != null) where.Add("n.ID_NOTIFICACAO = @ID_NOTIFICACAO");
            // A null or 0 situation means any situation.
            if ((notificacao.ID_SITUACAO ?? 0) != 0) where.Add("n.ID_SITUACAO = @ID_SITUACAO");
            // One search text is matched against both the Portuguese and the English titles.
            if (!string.IsNullOrWhiteSpace(notificacao.DS_TITULO_PT)) where.Add("(n.DS_TITULO_PT LIKE CONCAT('%', @DS_TITULO_PT, '%') OR n.DS_TITULO_EN LIKE CONCAT('%', @DS_TITULO_PT, '%'))");
            var ordens = new List<SelectValue> { new SelectValue { value = "n.ID_NOTIFICACAO DESC", text = "Mais recentes" }, new SelectValue { value = "n.DS_TITULO_PT", text = "Título" } };
            var linhas = Banco.consultar<tb_notificacao>(SELECT + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens),
                new { notificacao.ID_NOTIFICACAO, notificacao.ID_SITUACAO, notificacao.DS_TITULO_PT });
            return new WISELista<tb_notificacao>(linhas, paginacao, ordens);
        }

        /// <summary>As notificações do aluno cuja hora de envio chegou, alteradas, enviadas ou lidas desde DH_REF.</summary>
        public List<tb_notificacao> listar(long ID_ALUNO, DateTime DH_REF)
        {
            // FL_LIDO is returned as 'S' or 'N', and DH_ALT_TEXT carries the send time. A row
            // comes back when its send time, the notification's last change or the read time is
            // after DH_REF. COALESCE stops GREATEST from turning NULL when the send has not been
            // read.
            return Banco.consultar<tb_notificacao>(
                "SELECT n.ID_NOTIFICACAO, n.DS_TITULO_PT, n.DS_TITULO_EN, n.DS_TEXTO_PT, n.DS_TEXTO_EN, n.CD_NIVEL, n.ID_SITUACAO, " +
                "IF(e.FL_LIDO = 1, 'S', 'N') AS FL_LIDO, DATE_FORMAT(e.DH_ENVIO, '%d/%m/%Y %H:%i') AS DH_ALT_TEXT " +
                "FROM tb_notificacao_envio e JOIN tb_notificacao n ON n.ID_NOTIFICACAO = e.ID_NOTIFICACAO " +
                "WHERE e.ID_ALUNO = @ID_ALUNO AND e.DH_ENVIO <= NOW() AND GREATEST(e.DH_ENVIO, n.DH_ALT, COALESCE(e.DH_LIDO, e.DH_ENVIO)) > @DH_REF " +
                "ORDER BY e.DH_ENVIO", new { ID_ALUNO, DH_REF });
        }

        public long salvar(tb_notificacao notificacao)
        {
            // In an insert, a null ID_SITUACAO is stored as 1.
            if (notificacao.ID_NOTIFICACAO == null)
                return Banco.inserir("INSERT INTO tb_notificacao (DS_TITULO_PT, DS_TITULO_EN, DS_TEXTO_PT, DS_TEXTO_EN, CD_NIVEL, ID_SITUACAO) " +
                    "VALUES (@DS_TITULO_PT, @DS_TITULO_EN, @DS_TEXTO_PT, @DS_TEXTO_EN, @CD_NIVEL, COALESCE(@ID_SITUACAO, 1))", notificacao);
            // CD_NIVEL is overwritten even with null; a null ID_SITUACAO keeps the stored value.
            Banco.executar("UPDATE tb_notificacao SET DS_TITULO_PT = @DS_TITULO_PT, DS_TITULO_EN = @DS_TITULO_EN, DS_TEXTO_PT = @DS_TEXTO_PT, " +
                "DS_TEXTO_EN = @DS_TEXTO_EN, CD_NIVEL = @CD_NIVEL, ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO) WHERE ID_NOTIFICACAO = @ID_NOTIFICACAO", notificacao);
            return notificacao.ID_NOTIFICACAO.Value;
        }

        public WISESelect selectlistSituacao()
        {
            return lista("SITUACAO");
        }

        /// <summary>
        /// Ends with the alias a and a space so callers can append a JOIN or WHERE. Targets come
        /// from vw_aluno.
        /// </summary>
        const string AGENDAR = "INSERT INTO tb_notificacao_envio (ID_NOTIFICACAO, ID_ALUNO, DH_ENVIO) SELECT @ID_NOTIFICACAO, a.ID_ALUNO, @DH_ENVIO FROM vw_aluno a ";
        /// <summary>
        /// Rescheduling an existing send moves its time and marks it unsent again, so enviar_nadata
        /// pushes it anew; FL_LIDO and DH_LIDO stay as they were.
        /// </summary>
        const string REAGENDAR = " ON DUPLICATE KEY UPDATE DH_ENVIO = VALUES(DH_ENVIO), FL_ENVIADO = 0, DH_ENVIADO = NULL";

        /// <summary>Agenda a notificação para os alunos de IDS_ALUNO (ids separados por vírgula) em DH_ENVIO.</summary>
        public void enviar(long ID_NOTIFICACAO, string IDS_ALUNO, DateTime DH_ENVIO)
        {
            // Only numeric items are kept: "12, 7,x,N3" becomes "12,7". An empty result matches no
            // student.
            Banco.executar(AGENDAR + "WHERE FIND_IN_SET(a.ID_ALUNO, @IDS)" + REAGENDAR, new { ID_NOTIFICACAO, DH_ENVIO, IDS = ids(IDS_ALUNO, "") });
        }

        /// <summary>
        /// Agenda a notificação para os alunos ativos das turmas de IDS_TURMA (separadas por vírgula): o código
        /// de uma turma, "N" e o código de um nível (todas as turmas do nível) ou "I" e um idioma (todas as do idioma).
        /// </summary>
        public void enviar_porturma(long ID_NOTIFICACAO, string IDS_TURMA, DateTime DH_ENVIO)
        {
            // Only students with ID_SITUACAO 1 are targeted. The LEFT JOIN keeps students without
            // a level, so they can still match by class. For "15,N2,IEN", turmas is "15", niveis
            // is "2" and idiomas is "EN".
            Banco.executar(AGENDAR + "LEFT JOIN tb_access_niveis n ON n.CODIGO = a.NIVEL WHERE a.ID_SITUACAO = 1 AND " +
                "(FIND_IN_SET(a.ACCESS_TURMA, @turmas) OR FIND_IN_SET(a.NIVEL, @niveis) OR FIND_IN_SET(n.DS_IDIOMA, @idiomas))" + REAGENDAR,
                new { ID_NOTIFICACAO, DH_ENVIO, turmas = ids(IDS_TURMA, ""), niveis = ids(IDS_TURMA, "N"), idiomas = ids(IDS_TURMA, "I") });
        }

        /// <summary>Os itens da lista separada por vírgulas que começam pelo prefixo, sem ele; sem prefixo, os números.</summary>
        static string ids(string lista, string prefixo)
        {
            // With prefix "N", "N2" gives "2" and a bare "N" is dropped by the length test. With
            // an empty prefix, "N2" is dropped because it is not all digits.
            return string.Join(",", (lista ?? "").Split(',').Select(s => s.Trim())
                .Where(s => prefixo == "" ? s.Length > 0 && s.All(char.IsDigit) : s.StartsWith(prefixo) && s.Length > prefixo.Length)
                .Select(s => s.Substring(prefixo.Length)));
        }

        /// <summary>
        /// Envia uma vez, a cada celular do aluno, as notificações agendadas cuja hora chegou (pelo serviço de push
        /// de PUSH_URL) e as marca enviadas; devolve quantas mensagens foram enviadas.
        /// </summary>
        public long enviar_nadata()
        {
            long enviadas = 0;
            // Due, unsent rows are fetched once, oldest due time first.
            var pendentes = Banco.consultar<envio>("SELECT e.ID_ENVIO, e.ID_ALUNO, n.DS_TITULO_PT, n.DS_TEXTO_PT FROM tb_notificacao_envio e " +
                "JOIN tb_notificacao n ON n.ID_NOTIFICACAO = e.ID_NOTIFICACAO WHERE e.FL_ENVIADO = 0 AND e.DH_ENVIO <= NOW() ORDER BY e.DH_ENVIO, e.ID_ENVIO");
            foreach (envio e in pendentes)
            {
                // The conditional UPDATE claims the row. If another run already set FL_ENVIADO, 0
                // rows change and the send is skipped, so each send is claimed once. Because
                // marking comes before pushing, an exception from a post leaves the row marked
                // sent and ends the method.
                if (Banco.executar("UPDATE tb_notificacao_envio SET FL_ENVIADO = 1, DH_ENVIADO = NOW() WHERE ID_ENVIO = @ID_ENVIO AND FL_ENVIADO = 0", new { e.ID_ENVIO }) == 0)
                    continue;
                // DISTINCT gives one push per token even when several device rows share it, and
                // empty tokens are skipped.
                foreach (tb_dispositivo d in Banco.consultar<tb_dispositivo>(
                    "SELECT DISTINCT DS_FCM_TOKEN FROM tb_dispositivo WHERE ID_ALUNO = @ID_ALUNO AND DS_FCM_TOKEN <> ''", new { e.ID_ALUNO }))
                {
                    using (var wc = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                        // PUSH_URL is read from app settings on each post, and the body is JSON
                        // with token, title and body.
                        wc.UploadString(ConfigurationManager.AppSettings["PUSH_URL"], JsonConvert.SerializeObject(new { token = d.DS_FCM_TOKEN, title = e.DS_TITULO_PT, body = e.DS_TEXTO_PT }));
                    }
                    // Counts pushes, not sends: 2 due sends for a student with 3 tokens add 6.
                    enviadas++;
                }
            }
            return enviadas;
        }

        public void lida(long ID_ALUNO, long ID_NOTIFICACAO)
        {
            // COALESCE keeps the first read time when a send is marked read again. If no send
            // matches, nothing changes.
            Banco.executar("UPDATE tb_notificacao_envio SET FL_LIDO = 1, DH_LIDO = COALESCE(DH_LIDO, NOW()) WHERE ID_ALUNO = @ID_ALUNO AND ID_NOTIFICACAO = @ID_NOTIFICACAO",
                new { ID_ALUNO, ID_NOTIFICACAO });
        }

        /// <summary>
        /// Row shape for the pending-send query in enviar_nadata.
        /// </summary>
        class envio
        {
            public long ID_ENVIO { get; set; }
            public long ID_ALUNO { get; set; }
            public string DS_TITULO_PT { get; set; }
            public string DS_TEXTO_PT { get; set; }
        }
    }
}
