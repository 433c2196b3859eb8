using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

namespace fentera.tests
{
    /// <summary>
    /// The phone's requests to apiremoto (form fields, JSON answers). Seed: Elisa (student 10, '2.1010', SENHA10) in class
    /// 103 with text 1, recording 1 and exercises 1 and 2 of package 1; text 2 and the checkpoint package 10 released to
    /// her class only; Ana's grade report; Carla (3) not registered yet.
    /// </summary>
    public class ApiremotoTests
    {
        /// <summary>
        /// Eight hex characters unique to this test instance, put into the rows it writes so they
        /// can be told apart from rows that other tests leave in the shared database.
        /// </summary>
        readonly string g = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A setting of the Web.config that the portal serves (WEBROOT, given by the test command).</summary>
        static string Valor(string padrao)
        {
            // Answers the first capture group, or an empty string when the pattern does not match;
            // with WEBROOT unset the file is looked up relative to the working directory.
            return Regex.Match(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("WEBROOT") ?? "", "Web.config")), padrao).Groups[1].Value;
        }

        static JObject Fone(string acao, params string[] campos)
        {
            return new Portal().Json("apiremoto/" + acao, campos);
        }

        /// <summary>A request of Elisa's phone; dtref 0 unless given.</summary>
        static JObject Elisa(string acao, params string[] campos)
        {
            // The device and student come first; the caller's pairs follow.
            var todos = new[] { "iddevice", "5", "aluno_id", "10" }.Concat(campos).ToList();
            // Contains looks at values as well as names, so a value equal to "dtref" would also
            // stop the default.
            if (!campos.Contains("dtref")) todos.AddRange(new[] { "dtref", "0" });
            return Fone(acao, todos.ToArray());
        }

        /// <summary>logmessage records: |time|type then five values, each |length|value.</summary>
        static string Registro(string tipo, params string[] v)
        {
            // Pads to exactly five values, e.g. Registro("LOG", "atualizar") gives
            // "|1|LOG|9|atualizar|0||0||0||0|"; more than five values makes Repeat throw.
            return "|1|" + tipo + string.Concat(v.Concat(Enumerable.Repeat("", 5 - v.Length)).Select(x => "|" + x.Length + "|" + x));
        }

        /// <summary>Elisa's updates, as logmessage answers them with a LOG record.</summary>
        static JObject Atualizacoes()
        {
            return Elisa("logmessage", "msg", Registro("LOG", "atualizar"));
        }

        static string Id(string html, string campo)
        {
            // Reads the hidden numeric value of a form field; empty when the field is absent.
            return Regex.Match(html, "name=\"" + Regex.Escape(campo) + "\" value=\"(\\d+)\"").Groups[1].Value;
        }

        static JToken Item(JObject j, string lista, string campo, object valor)
        {
            // Compares as strings so an int or a string value both match; null when the list has
            // no such item.
            return j[lista].FirstOrDefault(x => x[campo].ToString() == valor.ToString());
        }

        static long Dispositivo()
        {
            // A fresh uuid on every call, so each call registers a new device.
            return (long)JObject.Parse(new Portal().Get("apiremoto/setNewDevice?uuid=u" + Guid.NewGuid().ToString("N") + "&platform=Android"))["DEVICE_ID"];
        }

        [Fact]
        public void ANewDeviceGetsItsOwnIdAndTheRequestIsLoggedWhereLogErrorPoints()
        {
            string uuid = "uuid-" + Guid.NewGuid().ToString("N");
            long id = (long)Fone("setNewDevice", "uuid", uuid, "manufacturer", "Acme")["DEVICE_ID"];
            Assert.True(id > 0);
            Assert.NotEqual(id, Dispositivo());
            // Every loginfo file in the LOG_ERROR folder is read, since the request may land in
            // any of them.
            string log = string.Concat(Directory.GetFiles(Valor("key=\"LOG_ERROR\" value=\"([^\"]*)\""), "loginfo_*.txt").Select(File.ReadAllText));
            Assert.Contains("[in:setNewDevice]", log);
            Assert.Contains(uuid, log);
        }

        [Fact]
        public void AStudentSignsInWithProfileCountsAndListsAndAWrongPasswordIsRefused()
        {
            string device = Dispositivo().ToString();
            // This sign-in uses the password in lower case; the loginV2 sign-ins below use it in
            // upper case, and both are accepted.
            JObject j = Fone("login", "iddevice", device, "user", "2.1010", "passwd", "senha10", "dtref", "0");
            Assert.Equal(10, (int)j["ALUNO_ID"]);
            Assert.Equal("Elisa Aluna", (string)j["DS_NOME"]);
            Assert.Equal("Turma C", (string)j["DS_TURMA"]);
            Assert.Equal("Basic 1", (string)j["DS_LEVEL"]);
            Assert.True((int)j["QTD_MEMO_EX"] >= 2);
            Assert.NotNull(Item(j, "MC_TEXTO", "ID_TEXTO", 1));
            Assert.NotNull(Item(j, "MC_REC", "ID_REC", 1));
            // This student has no grade report, so SCORE is an empty list.
            Assert.Empty(j["SCORE"]);

            var r = new Portal().Send(HttpMethod.Post, "apiremoto/login", "iddevice", device, "user", "2.1010", "passwd", "errada", "dtref", "0");
            // A refused sign-in still answers JSON, but with status 206.
            Assert.Equal(206, (int)r.StatusCode);
            JObject erro = JObject.Parse(r.Content.ReadAsStringAsync().Result);
            Assert.Equal(1, (int)erro["ID_ERROR"]);
            Assert.Equal("Senha inválida", (string)erro["DS_ERROR"]);
        }

        [Fact]
        public void DtrefLimitsTheListsToWhatChangedSince()
        {
            // Waits over a second so that rows written just before fall in an earlier second than
            // the DT_REF returned next; the lists below must then be empty.
            Thread.Sleep(1100);
            string dtref = (string)Fone("loginV2", "iddevice", "5", "version", "2", "user", "2.1010", "passwd", "SENHA10", "dtref", "0")["DT_REF"];
            JObject j = Fone("loginV2", "iddevice", "5", "version", "2", "user", "2.1010", "passwd", "SENHA10", "dtref", dtref);
            Assert.Equal(10, (int)j["ALUNO_ID"]);
            foreach (string lista in new[] { "MC_TEXTO", "MC_TEXTO_MSG", "MC_REC", "MC_REC_MSG", "NOTIFY", "EVENT_INSCR" })
                Assert.Empty(j[lista]);
            // Only a message written after dtref comes back in the thread list.
            j = Elisa("memo_class_text_send_message", "texto_id", "1", "anexo_tp", "0", "message", "Depois " + g, "dtref", dtref);
            Assert.Equal(new[] { "Depois " + g }, j["MC_TEXTO_MSG"].Select(m => (string)m["DS_TEXTO_PT"]));
        }

        [Fact]
        public void TheGradeReportIsComputedFromTheMarks()
        {
            JObject j = Fone("login", "iddevice", "1", "user", "2.1001", "passwd", "senha1", "dtref", "0");
            JToken s = j["SCORE"].Single();
            Assert.Equal(1001, (int)s["CGM"]);
            // Marks come back as text with a comma decimal and one place.
            Assert.Equal("3,5", (string)s["NOTASPEAK"]);
            Assert.Equal("4,0", (string)s["NOTATOTALSPEAK"]);
            Assert.Equal("7,5", (string)s["NOTAFINALGRADE_SPEAK"]);
            Assert.Equal("7,5", (string)s["NOTAFINALGRADE"]);
            Assert.Equal("6,0", (string)s["NOTATOTALSPEECH"]);
            Assert.Equal("8,5", (string)s["NOTAFINALGRADE_SPEECH"]);
            Assert.Equal("7,8", (string)s["mediafinal1"]);
            Assert.Equal("2", (string)s["faltas1"]);
            Assert.Equal("15/06/2026", (string)s["Data"]);
            // Asked again with the report's own DT_REF, SCORE is empty because nothing changed
            // since.
            Assert.Empty(Fone("login", "iddevice", "1", "user", "2.1001", "passwd", "senha1", "dtref", (string)j["DT_REF"])["SCORE"]);
        }

        [Fact]
        public void ARegistrationNumberIsBoundToAnEmailAndPasswordAndSignsIn()
        {
            string device = Dispositivo().ToString();
            // A wrong registration password answers the same message as an unknown student.
            JObject erro = Fone("setRegisterAluno", "iddevice", device, "gcm", "1003", "gcm_senha", "errada", "email", "c@x", "passwd", "x");
            Assert.Equal("Aluno não encontrado", (string)erro["DS_ERROR"]);
            JObject j = Fone("setRegisterAluno", "iddevice", device, "gcm", "1003", "gcm_senha", "m1003", "email", "carla@escola", "passwd", "nova3");
            Assert.Equal(0, (int)j["ID_ERROR"]);
            Assert.Equal(3, (int)j["ALUNO_ID"]);
            // The email is answered upper-cased and URL-encoded: "carla@escola" comes back as
            // "CARLA%40ESCOLA".
            Assert.Equal("CARLA%40ESCOLA", (string)j["EMAIL"]);
            // The password registered as "nova3" signs in typed in upper case.
            Assert.Equal("Carla Aluna", (string)Fone("login", "iddevice", device, "user", "2.1003", "passwd", "NOVA3", "dtref", "0")["DS_NOME"]);
        }

        [Fact]
        public void LogmessageRecordsReachTheirServicesAndTheUpdatesFollow()
        {
            var admin = Portal.Admin();
            string id = Id(admin.Post("acesso/notificacao_salvar", "notificacao.DS_TITULO_PT", "Aviso " + g, "notificacao.DS_TEXTO_PT", "Texto"), "notificacao.ID_NOTIFICACAO");
            // Sent with a time one minute past, so the notification is already due.
            admin.Post("acesso/notificacao_enviar_salvar", "ID_NOTIFICACAO", id, "IDS_ALUNO", "10", "DH_ENVIO", DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm"));
            Assert.Equal("N", (string)Item(Atualizacoes(), "NOTIFY", "id", id)["lido"]);
            // One msg carries five records in a row: a log line, a device token, a read mark, a
            // chat message tied to the notification, and an exit.
            string msg = Registro("LOG", "log " + g) + Registro("FCM", Dispositivo().ToString(), "tok-" + g) + Registro("NFY", "10", id)
                + Registro("MSG", "10", id, "Oi " + g, "0") + Registro("OUT", "saiu");
            JObject j = Elisa("logmessage", "msg", msg);
            Assert.Equal(0, (int)j["ID_ERROR"]);
            Assert.Equal("S", (string)Item(j, "NOTIFY", "id", id)["lido"]);
            JToken chat = Item(j, "NOTIFY_CHAT", "text_pt", "Oi " + g);
            Assert.Equal("S", (string)chat["dir"]);
            Assert.Equal(id, (string)chat["notify_id"]);
            // Without aluno_id the answer still succeeds, but MC_TEXTO is null instead of a list.
            Assert.Equal(JTokenType.Null, Fone("logmessage", "iddevice", "5", "msg", Registro("LOG", g))["MC_TEXTO"].Type);
        }

        [Fact]
        public void EventsAreSubscribedAndCancelledAndTheCalendarShowsThemWithTheStudentsDays()
        {
            var admin = Portal.Admin();
            string id = Id(admin.Post("acesso/evento_salvar", "evento.DS_TITULO", "Feira " + g, "evento.DT_EVENTO", "2033-03-10", "evento.HR_EVENTO", "18:00",
                "evento.ID_NIVEL", "0", "evento.FL_SITUACAO", "1"), "evento.ID_EVENTO");
            admin.Post("acesso/calendario_salvar", "calendario.NR_DIA", "20", "calendario.NR_MES", "3", "calendario.NR_ANO", "2033",
                "calendario.DS_EVENTO", "Prova " + g, "calendario.CD_TIPO", "3", "calendario.ID_ALUNO", "10", "calendario.ID_SITUACAO", "1");
            // Device 1 with student 10 is not found, so the student is looked up together with the
            // device.
            Assert.Equal("Aluno não encontrado", (string)Fone("inscr_cancela_event", "iddevice", "1", "aluno_id", "10", "tipo", "I", "evento_id", id, "dtref", "0")["DS_ERROR"]);
            Assert.Null(Item(Atualizacoes(), "EVENT_INSCR", "id", id));
            // An EVT record sets the subscription's situacao to the value it carries.
            Func<string, int> evt = v => (int)Item(Elisa("logmessage", "msg", Registro("EVT", id, "10", v)), "EVENT_INSCR", "id", id)["situacao"];
            Assert.Equal(100, evt("100"));
            Assert.Equal(0, evt("0"));
            Func<string, JObject> inscr = tipo => Elisa("inscr_cancela_event", "tipo", tipo, "evento_id", id);
            // Events appear in the calendar as "HH:mm title"; the student's own day appears by its
            // bare description.
            Func<string[]> agenda = () => Elisa("calendar_mysql", "mes", "3", "ano", "2033")["CALENDAR"].Select(d => (string)d["descr"]).ToArray();
            Assert.Equal(100, (int)Item(inscr("I"), "EVENT_INSCR", "id", id)["situacao"]);
            Assert.Contains("18:00 Feira " + g, agenda());
            Assert.Contains("Prova " + g, agenda());
            Assert.Equal(0, (int)Item(inscr("C"), "EVENT_INSCR", "id", id)["situacao"]);
            // After cancelling, the event drops out of the calendar while the student's own day
            // stays.
            Assert.DoesNotContain("18:00 Feira " + g, agenda());
        }

        [Fact]
        public void TheNextExerciseComesFromTheEarliestPackageWithItsOptionsAndItsAnswerCounts()
        {
            Func<JToken> turma = () => Elisa("listar_turmas")["TURMAS"].Single();
            JToken antes = turma();
            Assert.Equal(103, (int)antes["CODIGO"]);
            JObject j = Elisa("memo_exercicio_prox", "turma_id", "103");
            JToken ex = j["MC_EXERCISE"].Single();
            Assert.Equal("Cores e números", (string)ex["DS_PACOTE"]);
            int id = (int)ex["ID_EXERCICIO"];
            // Which of exercises 1 and 2 comes first depends on answers that other tests already
            // sent, so the options are checked for whichever one came.
            Assert.Equal(id == 1 ? new[] { "Blue", "Red", "Green" } : new[] { "three" }, j["MC_EXERCISE_OPCAO"].Select(o => (string)o["DS_TEXTO"]));
            Elisa("logmessage", "msg", Registro("MCE", "10", id.ToString(), "3", "4"));
            // Answering one of the two makes the other the next: 3 - id maps 1 to 2 and 2 to 1.
            Assert.Equal(3 - id, (int)Elisa("memo_exercicio_prox", "turma_id", "103")["MC_EXERCISE"].Single()["ID_EXERCICIO"]);
            JToken depois = turma();
            Assert.Equal((int)antes["EX_FEITO"] + 1, (int)depois["EX_FEITO"]);
            // An answer raises the done count by one and leaves the total unchanged.
            Assert.Equal((int)antes["EX_TOTAL"], (int)depois["EX_TOTAL"]);
        }

        [Fact]
        public void TheStudentsTextMessagesReachTheThreadEscapedAndABlankOneIsRefused()
        {
            // The phone sends the text URL-encoded.
            JObject j = Elisa("memo_class_text_send_message", "texto_id", "1", "anexo_tp", "0", "message", WebUtility.UrlEncode("Olá <b> & 100% " + g));
            // Markup characters come back escaped: < as &lsaquo;, > as &rsaquo;, & as &amp; and %
            // as &percnt;.
            Assert.Equal(0, (int)Item(j, "MC_TEXTO_MSG", "DS_TEXTO_PT", "Olá &lsaquo;b&rsaquo; &amp; 100&percnt; " + g)["FL_DIR"]);
            j = Elisa("memo_class_text_send_message", "texto_id", "1", "anexo_tp", "1", "message", "My family " + g);
            Assert.Equal(1, (int)Item(j, "MC_TEXTO_MSG", "DS_TEXTO_PT", "My family " + g)["TP_ANEXO"]);
            Assert.Equal(2, (int)Item(j, "MC_TEXTO", "ID_TEXTO", 1)["ID_SITUACAO"]);
            // A message of blanks only is refused.
            Assert.Equal("Texto em branco!", (string)Elisa("memo_class_text_send_message", "texto_id", "1", "anexo_tp", "0", "message", "  ")["DS_ERROR"]);
        }

        [Fact]
        public void TheSavedTextComesBackWithItsEscapesUndone()
        {
            string texto = "a < b & 50%\nfim " + g;
            Assert.Equal(0, (int)Elisa("memo_class_text_salvar", "texto_id", "1", "message", WebUtility.UrlEncode(texto))["ID_ERROR"]);
            // What recuperar answers is the saved text with its escapes undone, line break
            // included.
            Assert.Equal(texto, (string)Elisa("memo_class_text_recuperar", "texto_id", "1")["DS_TEXTO_LIVRE"]);
        }

        [Fact]
        public void ARecordingTakesTheStudentsMessageAndTheUploadedAnswer()
        {
            JObject j = Elisa("memo_class_record_send_message", "rec_id", "1", "anexo_tp", "0", "message", "Is it right? " + g);
            Assert.Equal(1, (int)Item(j, "MC_REC_MSG", "DS_TEXTO_PT", "Is it right? " + g)["ID_REC"]);
            j = Elisa("memo_class_record_send_message", "rec_id", "1", "anexo_tp", "1", "message", "anexo " + g);
            Assert.Equal(1, (int)Item(j, "MC_REC_MSG", "DS_TEXTO_PT", "anexo " + g)["TP_ANEXO"]);
            var audio = new byte[] { 73, 68, 51, 4, 0, 1, 2 };
            string ret = new Portal().PostArquivo("apiremoto/uploadfile", "resposta_" + g + ".mp3", audio, "iddevice", "5", "aluno_id", "10", "record_id", "1");
            Assert.Equal(1, (int)JObject.Parse(ret)["ret"]);
            var prof = new Portal();
            // Teachers sign in to domain 3 with their teacher id as login.
            prof.Entrar("3", "1", "prof");
            string tela = prof.Post("memoclass/recording_alterar_corrigir", "ID_ALUNO", "10", "ID_MEMO_RECORDING", "1", "ID_TURMA", "103");
            // The stored file is named "_", fourteen digits, "_" and the uploaded name, under
            // UPLOADFILE.
            string arquivo = Regex.Match(tela, "\\.\\./UPLOADFILE/(_\\d{14}_resposta_" + g + "\\.mp3)\"").Groups[1].Value;
            // The served file must be byte for byte what was uploaded.
            Assert.Equal(audio, new Portal().Send(HttpMethod.Get, "UPLOADFILE/" + arquivo).Content.ReadAsByteArrayAsync().Result);
        }

        [Fact]
        public void SyncBringsTheSiteDatabaseUpToDateAndReleasesTheDueHomework()
        {
            Func<JObject> checkpoint = () => Elisa("memo_exercicio_prox", "fl_checkpoint", "1");
            // Before the sync the checkpoint package is not yet released to the student.
            Assert.Empty(checkpoint()["MC_EXERCISE"]);
            string id = Id(Portal.Admin().Post("acesso/calendario_salvar", "calendario.NR_DIA", "5", "calendario.NR_MES", "9", "calendario.NR_ANO", "2034",
                "calendario.DS_EVENTO", "Site " + g, "calendario.CD_TIPO", "1", "calendario.ID_SITUACAO", "1"), "calendario.ID_CALENDARIO");
            JObject sync = JObject.Parse(new Portal().Get("apiremoto/sync_dbsite"));
            Assert.Equal("ok", (string)sync["ret"]);
            Assert.True((int)sync["qte"] >= 1);
            using (var cn = new MySqlConnection(Valor("name=\"dbsite\" connectionString=\"([^\"]*)\"")))
            {
                cn.Open();
                // The id comes from Id, which matches digits only, so only a number goes into the
                // query.
                Assert.Equal("Site " + g, new MySqlCommand("SELECT DS_EVENTO FROM tb_calendario WHERE ID_CALENDARIO = " + id, cn).ExecuteScalar());
            }
            JObject j = checkpoint();
            // After the sync the checkpoint exercise is released, with its options in this order.
            Assert.Equal(10, (int)j["MC_EXERCISE"].Single()["ID_EXERCICIO"]);
            Assert.Equal(new[] { "Fine, thanks.", "Ten o'clock." }, j["MC_EXERCISE_OPCAO"].Select(o => (string)o["DS_TEXTO"]));
        }

        [Fact]
        public void TheAdjustmentGivesAStudentWhatItsClassWasReleased()
        {
            // Text 2 was released to the class only, so the student does not have it before the
            // adjustment.
            Assert.Null(Item(Atualizacoes(), "MC_TEXTO", "ID_TEXTO", 2));
            JObject ajuste = JObject.Parse(new Portal().Get("apiremoto/ajuste_dbsite"));
            Assert.Equal("ok", (string)ajuste["ret"]);
            Assert.True((int)ajuste["qte"] >= 1);
            JObject j = Atualizacoes();
            Assert.Equal("My school", (string)Item(j, "MC_TEXTO", "ID_TEXTO", 2)["DS_TITULO_PT"]);
            // Texts 1, 2 and 3 carry ID_SEQ 1, 2 and 3 in the student's list.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2, 3 }.Select(t => (int)Item(j, "MC_TEXTO", "ID_TEXTO", t)["ID_SEQ"]));
        }
    }
}
