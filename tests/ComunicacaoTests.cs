/*
 * Drives the communication screens over HTTP as admin, and plays the phone side through the remote
 * API. Each test instance gets its own admin session and an eight-character marker g, put into
 * every title it saves, so shared lists can be narrowed to its own rows. Phones report through
 * Fone records. sendpush_nadata sends due notifications to a push receiver, whose received list
 * the push test reads. Notificacao, Enviar and Relatorio give the save, schedule and report steps
 * that most tests chain.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace fentera.tests
{
    /// <summary>Notifications, their sending and push, messages, calendar, blog and events (seed: students 1 Ana and
    /// 2 Bruno in class 101, 3 Carla in class 102; only Ana has a phone, device 1).</summary>
    public class ComunicacaoTests
    {
        /// <summary>
        /// Base address of the push receiver, taken from PUSH_URL when it is set. Its received path
        /// answers the pushes it got as a JSON array.
        /// </summary>
        static readonly string PushUrl = Environment.GetEnvironmentVariable("PUSH_URL") ?? "http://127.0.0.1:19180/";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own admin session and
        /// marker.
        /// </summary>
        readonly Portal p = Portal.Admin();
        /// <summary>
        /// The first eight hex digits of a new Guid, used to pick this test's rows out of shared
        /// lists.
        /// </summary>
        readonly string g = Guid.NewGuid().ToString("N").Substring(0, 8);

        static string Id(string html, string campo)
        {
            // Like a field read, but it takes only digits, so an empty or non-numeric value
            // answers an empty string.
            return Regex.Match(html, "name=\"" + Regex.Escape(campo) + "\" value=\"(\\d+)\"").Groups[1].Value;
        }

        static string Junto(string html)
        {
            // Drops whitespace between tags, so a table row can be matched as one string of
            // adjacent cells.
            return Regex.Replace(html, @">\s+<", "><");
        }

        static string Quando(int minutos)
        {
            // Local time shifted by the given minutes, in the datetime-local format. A negative
            // value makes a send already due, and 60 * 24 puts it a day ahead.
            return DateTime.Now.AddMinutes(minutos).ToString("yyyy-MM-ddTHH:mm");
        }

        /// <summary>A logmessage request of a phone with one record (|time|type|len|value... five values).</summary>
        static void Fone(string device, string tipo, params string[] v)
        {
            // Each value is written as its length followed by itself, padded with empty values up
            // to five. For example, Fone("1", "FCM", "1", "tok") sends |1|FCM|1|1|3|tok|0||0||0|.
            // More than five values make the repeat count negative and throw.
            string msg = "|1|" + tipo + string.Concat(v.Concat(Enumerable.Repeat("", 5 - v.Length)).Select(x => "|" + x.Length + "|" + x));
            // A new, unsigned session posts the record, and ID_ERROR 0 means it was taken.
            Assert.Equal(0, (int)new Portal().Json("apiremoto/logmessage", "iddevice", device, "msg", msg)["ID_ERROR"]);
        }

        string Notificacao(string titulo)
        {
            // The body text is the title prefixed with Texto, which the push test checks as the
            // body received.
            return Id(p.Post("acesso/notificacao_salvar", "notificacao.DS_TITULO_PT", titulo, "notificacao.DS_TEXTO_PT", "Texto " + titulo), "notificacao.ID_NOTIFICACAO");
        }

        string Enviar(string id, string alunos, int minutos)
        {
            // IDS_ALUNO is a comma-separated list of student ids.
            return p.Post("acesso/notificacao_enviar_salvar", "ID_NOTIFICACAO", id, "IDS_ALUNO", alunos, "DH_ENVIO", Quando(minutos));
        }

        string Relatorio(string id)
        {
            return Junto(p.Post("acesso/notificacao_relatorio_detalhe", "id", id));
        }

        [Fact]
        public void NotificationsAreSavedListedAndFilteredBySituation()
        {
            string id = Notificacao("Aviso " + g);
            Assert.Contains("Aviso " + g, p.Post("acesso/notificacao_detalhe", "ID_NOTIFICACAO", id));
            Assert.Contains("Aviso " + g, p.Post("acesso/notificacao_listar"));
            // Saving with the id updates the title and the situation, and the form comes back with
            // the new title.
            string alterada = p.Post("acesso/notificacao_salvar", "notificacao.ID_NOTIFICACAO", id, "notificacao.DS_TITULO_PT", "Inativa " + g, "notificacao.ID_SITUACAO", "2");
            Assert.Contains("value=\"Inativa " + g + "\"", alterada);
            // The title filter matches part of a title, so g finds the renamed row; the situation
            // filter then keeps or drops it.
            Assert.Contains("ID_NOTIFICACAO=" + id + "\"", p.Post("acesso/notificacao_listarpartial", "notificacao.DS_TITULO_PT", g, "notificacao.ID_SITUACAO", "2"));
            Assert.DoesNotContain(g, p.Post("acesso/notificacao_listarpartial", "notificacao.DS_TITULO_PT", g, "notificacao.ID_SITUACAO", "1"));
        }

        [Fact]
        public void ReplyButtonsWithTypeAndIconShowOnTheNotification()
        {
            string id = Notificacao("Botoes " + g);
            string novo = p.Post("acesso/notificacao_acao_detalhe", "ID_NOTIFICACAO", id);
            // A new action form offers the reply types and the icons.
            Assert.Contains("<option value=\"2\">Pr&#243;ximo n&#237;vel</option>", novo);
            Assert.Contains("<option value=\"check\">Confirmar</option>", novo);
            string detalhe = p.Post("acesso/notificacao_acao_salvar", "notificacao_acao.ID_NOTIFICACAO", id, "notificacao_acao.DS_TEXTO_PT", "Sim " + g,
                "notificacao_acao.ID_TIPO", "2", "notificacao_acao.DS_ICON", "check", "notificacao_acao.CD_PRX_NIVEL", "2");
            // The new action's id is read from its link, found by the action's text.
            string acao = Regex.Match(detalhe, "ID_ACAO=(\\d+)\">Sim " + g).Groups[1].Value;
            Assert.Contains("<option value=\"check\" selected=\"selected\">", p.Post("acesso/notificacao_acao_detalhe", "ID_NOTIFICACAO", id, "ID_ACAO", acao));
            // Saving with ID_ACAO changes the same action, now type 1 with another icon.
            Assert.Contains("Talvez " + g, p.Post("acesso/notificacao_acao_salvar", "notificacao_acao.ID_ACAO", acao, "notificacao_acao.ID_NOTIFICACAO", id,
                "notificacao_acao.DS_TEXTO_PT", "Talvez " + g, "notificacao_acao.ID_TIPO", "1", "notificacao_acao.DS_ICON", "help"));
        }

        [Fact]
        public void StudentsArePickedByClassEnrolmentAndBirthdayAndScheduled()
        {
            string id = Notificacao("Alunos " + g);
            string tela = p.Post("acesso/notificacao_enviar", "ID_NOTIFICACAO", id, "TIPO", "1");
            Assert.Contains("name=\"aluno.ACCESS_TURMA\"", tela);
            Assert.Contains("Bolsista", tela);
            // Each filter request carries the notification id first, then the filter pairs.
            Func<string[], string> filtrar = c => p.Post("acesso/notificacao_enviar_listarpartial", new[] { "notificacao.ID_NOTIFICACAO", id }.Concat(c).ToArray());
            // Class 101 with birthdays in July: Bruno is in, Ana is not.
            string julho = filtrar(new[] { "aluno.ACCESS_TURMA", "101", "aluno.FL_TIPOMATRICULA", "99", "dia1", "1", "mes1", "7", "dia2", "31", "mes2", "7" });
            Assert.Contains("Bruno Aluno", julho);
            Assert.DoesNotContain("Ana Aluna", julho);
            // Class 0 with a range from 1 December to 31 March, which wraps the year: Ana and
            // Carla are in, Bruno is not.
            string virada = filtrar(new[] { "aluno.ACCESS_TURMA", "0", "aluno.FL_TIPOMATRICULA", "1", "dia1", "1", "mes1", "12", "dia2", "31", "mes2", "3" });
            Assert.Contains("Ana Aluna", virada);
            Assert.Contains("Carla Aluna", virada);
            Assert.DoesNotContain("Bruno Aluno", virada);
            // Scheduling for student 2 a day ahead answers a page naming the notification, and the
            // report then lists only him.
            Assert.Contains("Notificação " + id, Enviar(id, "2", 60 * 24));
            string relatorio = Relatorio(id);
            Assert.Contains("Bruno Aluno", relatorio);
            Assert.DoesNotContain("Ana Aluna", relatorio);
        }

        [Fact]
        public void TheStudentFilterAnswersItsDayAndMonthChecks()
        {
            // The filter checks day and month, and its error echoes the bad value.
            Assert.Contains("Dia inicial [32] inv", p.Post("acesso/notificacao_enviar_listarpartial", "aluno.ACCESS_TURMA", "0", "dia1", "32", "mes1", "1"));
            Assert.Contains("Mes final [13] inv", p.Post("acesso/notificacao_enviar_listarpartial", "aluno.ACCESS_TURMA", "0",
                "dia1", "1", "mes1", "1", "dia2", "1", "mes2", "13"));
        }

        [Fact]
        public void ClassesArePickedByClassLevelOrLanguage()
        {
            string porTurma = Notificacao("Turma " + g), porIdioma = Notificacao("Idioma " + g);
            string tela = p.Post("acesso/notificacao_enviar", "ID_NOTIFICACAO", porTurma, "TIPO", "2");
            Assert.Contains("value=\"102\"", tela);
            Assert.Contains("value=\"N1\">Basic 1", tela);
            Assert.Contains("value=\"IEspanhol\"", tela);
            p.Post("acesso/notificacao_enviarporturma_salvar", "ID_NOTIFICACAO", porTurma, "IDS_TURMA", "102", "DH_ENVIO", Quando(60 * 24));
            // The language pick is a comma-wrapped list of prefixed values, and it reaches every
            // student of the seed.
            p.Post("acesso/notificacao_enviarporturma_salvar", "ID_NOTIFICACAO", porIdioma, "IDS_TURMA", ",IInglês,", "DH_ENVIO", Quando(60 * 24));
            string turma = Relatorio(porTurma);
            Assert.Contains("Carla Aluna", turma);
            Assert.DoesNotContain("Ana Aluna", turma);
            // (?s) lets the dots cross lines, so this checks that the three names appear in this
            // order.
            Assert.Matches("(?s)Ana Aluna.*Bruno Aluno.*Carla Aluna", Relatorio(porIdioma));
        }

        [Fact]
        public void ADueNotificationIsPushedOnceToTheStudentsPhoneAndALaterOneIsNot()
        {
            string token = "tok-" + g, depois = Notificacao("Depois " + g), agora = Notificacao("Agora " + g);
            // Registers the token for device 1, Ana's phone, so that only her pushes arrive under
            // it.
            Fone("1", "FCM", "1", token);
            Enviar(depois, "1", 60 * 24);
            Enviar(agora, "1", -1);
            // The first run pushes only the due notification. The second finds nothing left, so
            // each push is sent once.
            Assert.Equal(1, (int)JObject.Parse(p.Get("apiremoto/sendpush_nadata"))["qte"]);
            Assert.Equal(0, (int)JObject.Parse(p.Get("apiremoto/sendpush_nadata"))["qte"]);
            // The receiver may hold pushes from other tests, so only those with this token are
            // kept.
            var recebidas = JArray.Parse(new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadString(PushUrl + "received"))
                .Where(m => (string)m["token"] == token).ToList();
            Assert.Single(recebidas);
            Assert.Equal("Agora " + g, (string)recebidas[0]["title"]);
            Assert.Equal("Texto Agora " + g, (string)recebidas[0]["body"]);
            // The later notification is still pending: Ana's row shows tomorrow's date and the
            // encoded Não.
            Assert.Contains("Ana Aluna</td><td>" + DateTime.Now.AddDays(1).ToString("dd/MM/yyyy"), Relatorio(depois));
            Assert.Contains("<td>N&#227;o</td>", Relatorio(depois));
        }

        [Fact]
        public void TheReportCountsSentReadAndAnsweredPerNotificationAndPerStudent()
        {
            string id = Notificacao("Relatorio " + g);
            // Sent to students 2 and 3, due at once, then pushed.
            Enviar(id, "2,3", -1);
            p.Get("apiremoto/sendpush_nadata");
            // Device 2 logs an NFY record and then a MSG reply, both for student 2 on this
            // notification.
            Fone("2", "NFY", "2", id);
            Fone("2", "MSG", "2", id, "Ciente", "0");
            // The summary row for this notification shows the counts 2, 2, 1 and 1. Both students
            // count in the first two, and only student 2 counts in the last two.
            Assert.Contains("id=" + id + "\" data-target=\"conteudo\">" + id + " - Relatorio " + g + "</a></td><td>2</td><td>2</td><td>1</td><td>1</td>",
                Junto(p.Post("acesso/notificacao_relatorio")));
            Assert.Contains("data-params=\"id=" + id + "\"", p.Post("acesso/notificacao_relatoriopartial", "notificacao.DS_TITULO_PT", "Relatorio " + g));
            string detalhe = Relatorio(id);
            // Per student, Bruno has all three flags set and Carla only the first.
            Assert.Matches("Bruno Aluno</td><td>[^<]+</td><td>Sim</td><td>Sim</td><td>Sim</td>", detalhe);
            Assert.Matches("Carla Aluna</td><td>[^<]+</td><td>Sim</td><td>N&#227;o</td><td>N&#227;o</td>", detalhe);
        }

        [Fact]
        public void StudentsMessagesAreListedFilteredAndAnswered()
        {
            string id = Notificacao("Conversa " + g);
            // Device 3 sends a question from student 3, tied to the notification.
            Fone("3", "MSG", "3", id, "Pergunta " + g, "0");
            Assert.Contains("Pergunta " + g, p.Post("acesso/notifica_msg_listar"));
            Assert.Contains("Pergunta " + g, p.Post("acesso/notifica_msg_listarpartial", "notifica_msg.DS_NOME", "Carla"));
            Assert.DoesNotContain("Pergunta " + g, p.Post("acesso/notifica_msg_listarpartial", "notifica_msg.DS_NOME", "Bruno"));
            Assert.Equal("3", Id(p.Post("acesso/notifica_msg_detalhe", "ID_ALUNO", "3", "ID_NOTIFICACAO", id), "notifica_msg.ID_ALUNO"));
            // Saving a school reply answers a form with a new message id, and the list then shows
            // a row from Escola linking back to the conversation.
            string salva = p.Post("acesso/notifica_msg_salvar", "notifica_msg.ID_ALUNO", "3", "notifica_msg.ID_NOTIFICACAO", id, "notifica_msg.DS_MENSAGEM", "Resposta " + g);
            Assert.NotEqual("", Id(salva, "notifica_msg.ID_MENSAGEM"));
            Assert.Contains("<td>Escola</td><td><a href=\"#\" data-post=\"/acesso/notifica_msg_detalhe\" data-params=\"ID_ALUNO=3&amp;ID_NOTIFICACAO=" + id,
                Junto(p.Post("acesso/notifica_msg_listarpartial", "notifica_msg.DS_NOME", "Carla")));
        }

        [Fact]
        public void CalendarDaysAreFilteredByDateAndTypeWithCookiesAndGoToThePhone()
        {
            Assert.Contains("<option value=\"2\">Feriado</option>", p.Post("acesso/calendario_detalhe"));
            // Saves one day of 2031, with type 3 for Prova and 2 otherwise, and answers its id.
            Func<string, string, string, string> dia = (d, m, t) => Id(p.Post("acesso/calendario_salvar", "calendario.NR_DIA", d, "calendario.NR_MES", m,
                "calendario.NR_ANO", "2031", "calendario.DS_EVENTO", t + " " + g, "calendario.CD_TIPO", t == "Prova" ? "3" : "2", "calendario.ID_SITUACAO", "1"), "calendario.ID_CALENDARIO");
            string prova = dia("10", "5", "Prova");
            dia("11", "5", "Feriado");
            dia("10", "6", "Prova");
            Assert.Contains("Prova " + g, p.Post("acesso/calendario_detalhe", "ID_CALENDARIO", prova));
            // Filtered to May, type 3 and situation 0, only the first Prova of the three days is
            // left.
            string filtrada = p.Post("acesso/calendario_listarpartial", "filtro.dt_ini", "2031-05-01", "filtro.dt_fim", "2031-05-31",
                "calendario.CD_TIPO", "3", "calendario.ID_SITUACAO", "0");
            // Sent with no parameters, the list takes its filters back from cookies.
            string lembrada = p.Post("acesso/calendario_listar");
            foreach (string lista in new[] { filtrada, lembrada })
            {
                // The page holds exactly one occurrence of g, so neither of the other two days
                // shows.
                Assert.Single(Regex.Matches(lista, g).Cast<Match>());
                Assert.Contains("ID_CALENDARIO=" + prova + "\"", lista);
            }
            // The phone calendar for May 2031 shows both days of that month, whatever their type.
            var dias = p.Json("apiremoto/calendar_mysql", "iddevice", "1", "aluno_id", "1", "mes", "5", "ano", "2031")["CALENDAR"].Select(d => (string)d["descr"]).ToList();
            Assert.Contains("Prova " + g, dias);
            Assert.Contains("Feriado " + g, dias);
        }

        [Fact]
        public void BlogPostsAreSavedListedAndFiltered()
        {
            string id = Id(p.Post("acesso/blog_salvar", "blog.DS_TITULO", "Post " + g, "blog.DS_DESCR", "Resumo", "blog.DS_CONTENT", "<p>Corpo " + g + "</p>", "blog.FL_ATIVO", "1"), "blog.ID_BLOG");
            // The HTML content is shown escaped in the detail.
            Assert.Contains("&lt;p&gt;Corpo " + g, p.Post("acesso/blog_detalhe", "ID_BLOG", id));
            Assert.Contains("Post " + g, p.Post("acesso/blog_listar"));
            // Saving with only the title and FL_ATIVO 0 makes the post inactive, and its list row
            // then shows an empty cell and Não.
            p.Post("acesso/blog_salvar", "blog.ID_BLOG", id, "blog.DS_TITULO", "Post " + g, "blog.FL_ATIVO", "0");
            Assert.Contains("Post " + g + "</a></td><td></td><td>N&#227;o</td>", Junto(p.Post("acesso/blog_listarpartial", "blog.DS_TITULO", g)));
            // A filter text found in no title answers no row containing g.
            Assert.DoesNotContain(g, p.Post("acesso/blog_listarpartial", "blog.DS_TITULO", "nada" + g.Substring(1)));
        }

        [Fact]
        public void EventsAreFilteredWithCookiesAndShowTheSubscribedStudentsAndOneWithoutADateIsRefused()
        {
            // An event without a date fails the save with a server error.
            Assert.Equal(HttpStatusCode.InternalServerError, p.Send(HttpMethod.Post, "acesso/evento_salvar", "evento.DS_TITULO", "Sem data " + g, "evento.DT_EVENTO", "").StatusCode);
            string id = Id(p.Post("acesso/evento_salvar", "evento.DS_TITULO", "Festa " + g, "evento.DT_EVENTO", "2032-04-10", "evento.HR_EVENTO", "19:30",
                "evento.ID_NIVEL", "0", "evento.FL_SITUACAO", "1"), "evento.ID_EVENTO");
            // Each EVT record gives the event, the student and a status. Carla sends 100 and then
            // 0, and she shows as cancelled, so her later record wins.
            Fone("2", "EVT", id, "2", "100");
            Fone("3", "EVT", id, "3", "100");
            Fone("3", "EVT", id, "3", "0");
            string detalhe = Junto(p.Post("acesso/evento_detalhe", "ID_EVENTO", id));
            Assert.Contains("Bruno Aluno</td><td>Inscrito", detalhe);
            Assert.Contains("Carla Aluna</td><td>Cancelado", detalhe);
            // A start date after the event day leaves the event out, while a range around it keeps
            // it.
            Assert.DoesNotContain(g, p.Post("acesso/evento_listarpartial", "filtro.dt_ini", "2032-04-11", "evento.DS_TITULO", g, "evento.FL_SITUACAO", "0"));
            Assert.Contains("Festa " + g, p.Post("acesso/evento_listarpartial", "filtro.dt_ini", "2032-04-01", "filtro.dt_fim", "2032-04-30", "evento.DS_TITULO", g, "evento.FL_SITUACAO", "0"));
            // The full list keeps the last filters through cookies.
            Assert.Contains("Festa " + g, p.Post("acesso/evento_listar"));
            // Device and student ids are the same number here.
            Func<string, string> agenda = aluno => p.Post("apiremoto/calendar_mysql", "iddevice", aluno, "aluno_id", aluno, "mes", "4", "ano", "2032");
            // Student 2 sees the event with its time, while student 3, who cancelled, does not.
            Assert.Contains("19:30 Festa " + g, agenda("2"));
            Assert.DoesNotContain(g, agenda("3"));
        }
    }
}
