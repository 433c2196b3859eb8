/*
 * Tests the meeting screens end to end. They post the meeting form to the portal and check the
 * HTML it returns, and they read the external meeting service's own meeting list to see what
 * reached it. Form builds the posted fields from one default meeting. Campo and Ocorrencias pull
 * the saved id, the service id and the occurrence times back out of the returned detail page, and
 * later posts reuse those values to edit or delete the same meeting. Each test opens its own
 * portal session.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace fentera.tests
{
    /// <summary>Meetings: listed, detailed with the invited students' answers, saved and deleted through the meeting service's stand-in.</summary>
    public class EncontroTests
    {
        /// <summary>
        /// Base address of the meeting service, from ZOOM_URL or a local default. It must end with
        /// a slash, because "meetings" and "j/" are appended to it directly.
        /// </summary>
        static readonly string Servico = Environment.GetEnvironmentVariable("ZOOM_URL") ?? "http://127.0.0.1:19170/";

        /// <summary>The fields of the meeting form, Paula's meeting for Turma A starting 06/05/2024 10:00 AM, with the changes given.</summary>
        static string[] Form(params string[] mudancas)
        {
            // Alternating name/value pairs: each even index is a field name and the next index
            // holds its value. The start time uses day/month order with a 12-hour clock, the
            // form's own format.
            var campos = new[] { "id_encontro", "", "id_zoom", "", "ds_titulo", "Encontro", "ds_descr", "d", "dt_iniciar", "06/05/2024 10:00 AM",
                "hours", "1", "minutes", "30", "timezone", "UTC", "is_recurring", "false", "recurrence_tipo", "1", "weekly_day", "",
                "dt_termino", "", "id_nivel", "1", "id_turmas", "101", "id_usuario", "3" };
            // Changes come as name/value pairs. Each name is looked up among the pairs and the
            // value after it is overwritten, so Form("ds_titulo", "X") changes only the title. An
            // odd number of arguments throws when it reads past the end.
            for (int i = 0; i < mudancas.Length; i += 2)
                campos[Array.IndexOf(campos, mudancas[i]) + 1] = mudancas[i + 1];
            return campos;
        }

        /// <summary>
        /// Returns the value attribute of the input with this name, or an empty string when the
        /// page has no such input, because a failed match's group is empty.
        /// </summary>
        static string Campo(string html, string nome)
        {
            return Regex.Match(html, "name=\"" + nome + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// Occurrence rows are table rows whose second cell starts with a duration in minutes.
        /// Their first cells come back in page order as day/month/year with a 24-hour time.
        /// </summary>
        static string[] Ocorrencias(string detalhe)
        {
            return Regex.Matches(detalhe, "<tr><td>([0-9/: ]+)</td><td>\\d+ min").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// The service's meeting list is fetched as raw text. Callers search it for fragments such
        /// as "id":123, or "topic":"…".
        /// </summary>
        static string NoServico()
        {
            return new WebClient().DownloadString(Servico + "meetings");
        }

        [Fact]
        public void TheMenuOpensTheListWhichItsFilterNarrows()
        {
            // The menu item posts to the list action. The list links each meeting by its id and
            // writes the accented title as an HTML entity.
            var p = Portal.Admin();
            Assert.Contains("data-post=\"/Encontro/encontro_listar\"", p.Get("acesso/entrar"));
            Assert.Contains("data-params=\"id=1\" data-target=\"conteudo\">Reuni&#227;o de boas-vindas</a>", p.Post("Encontro/encontro_listar"));
            // The title filter matches a substring, so "boas" finds the welcome meeting and a word
            // absent from every title hides it.
            Assert.Contains("boas-vindas", p.Post("Encontro/encontro_listarpartial", "encontro.ds_titulo", "boas"));
            Assert.DoesNotContain("boas-vindas", p.Post("Encontro/encontro_listarpartial", "encontro.ds_titulo", "Nenhum"));
        }

        [Fact]
        public void ASavedMeetingsFormShowsItsChoicesAndTheInvitedStudentsAnswers()
        {
            var p = Portal.Admin();
            string detalhe = p.Post("Encontro/encontro_detalhe", "id", "1");
            // A saved meeting's start time comes back in the same 12-hour format the form posts,
            // and its time zone, class and teacher are preselected.
            Assert.Contains("name=\"dt_iniciar\" value=\"02/02/2026 07:00 PM\"", detalhe);
            Assert.Contains("<option value=\"America/Sao_Paulo\" selected>", detalhe);
            Assert.Contains("<option value=\"101\" selected>Turma A</option>", detalhe);
            Assert.Contains("<option value=\"3\" selected>Paula Professora</option>", detalhe);
            // A student who answered shows the answer followed by a date. A student who has not
            // answered shows "Sem resposta" with no date.
            Assert.Matches("<td>Ana Aluna</td><td>Turma A</td><td>Aceito</td><td>\\d\\d/", detalhe);
            Assert.Contains("<td>Bruno Aluno</td><td>Turma A</td><td>Sem resposta</td>", detalhe);
            // Posting with no id gives a blank form. No recurrence option is selected, the class
            // list is empty and there is no invited-students section.
            string novo = p.Post("Encontro/encontro_detalhe");
            Assert.Contains("<option value=\"2\" >Semanal</option>", novo);
            Assert.Matches("name=\"id_turmas\" multiple>\\s*</select>", novo);
            Assert.DoesNotContain("Alunos convidados", novo);
        }

        [Fact]
        public void AWeeklyMeetingSavesOneOccurrencePerWeekUpToItsEndDate()
        {
            var p = Portal.Admin();
            // Recurrence type 2 is weekly. Two class ids go in one comma-separated field, so
            // students of both classes are invited.
            string detalhe = p.Post("Encontro/encontro_salvar", Form("ds_titulo", "Conversa semanal", "is_recurring", "true",
                "recurrence_tipo", "2", "weekly_day", "2", "dt_termino", "2024-06-03", "id_turmas", "101,102"));
            // The end date falls exactly four weeks after the start, and it is included. That
            // gives five occurrences, each seven days apart at the same hour.
            Assert.Equal(new[] { "06/05/2024 10:00", "13/05/2024 10:00", "20/05/2024 10:00", "27/05/2024 10:00", "03/06/2024 10:00" }, Ocorrencias(detalhe));
            Assert.Contains("<td>Carla Aluna</td><td>Turma B</td>", detalhe);
            // The list row shows the first start, teacher, level, recurrence name and occurrence
            // count. The count of 5 matches the rows above.
            Assert.Matches("Conversa semanal</a></td>\\s*<td>06/05/2024 10:00</td>\\s*<td>Paula Professora</td>\\s*<td>Basic 1</td>\\s*<td>Semanal</td>\\s*<td>5</td>",
                p.Post("Encontro/encontro_listarpartial", "encontro.ds_titulo", "semanal"));
        }

        [Fact]
        public void AChangedMeetingTakesItsNewTimesFromTheMeetingService()
        {
            var p = Portal.Admin();
            string detalhe = p.Post("Encontro/encontro_salvar", Form("ds_titulo", "Reuniao unica"));
            string id = Campo(detalhe, "id_encontro"), zoom = Campo(detalhe, "id_zoom");
            Assert.Equal(new[] { "06/05/2024 10:00" }, Ocorrencias(detalhe));
            // The join link is the service base address, then "j/", then the service's meeting id.
            Assert.Contains("href=\"" + Servico + "j/" + zoom + "\"", detalhe);

            // Sending back the same id_encontro and id_zoom edits the existing meeting; the id
            // checked next stays the same. Daily recurrence (type 1) over three days gives three
            // rows, and the 02:00 PM start is shown as 14:00.
            detalhe = p.Post("Encontro/encontro_salvar", Form("id_encontro", id, "id_zoom", zoom, "ds_titulo", "Reuniao diaria",
                "dt_iniciar", "07/05/2024 02:00 PM", "is_recurring", "true", "recurrence_tipo", "1", "dt_termino", "2024-05-09"));
            Assert.Equal(id, Campo(detalhe, "id_encontro"));
            Assert.Equal(new[] { "07/05/2024 14:00", "08/05/2024 14:00", "09/05/2024 14:00" }, Ocorrencias(detalhe));

            // The start time falls back to Form's default. Monthly recurrence (type 3) repeats on
            // the same day each month, and the end date falls before a fourth month, so there are
            // three rows.
            detalhe = p.Post("Encontro/encontro_salvar", Form("id_encontro", id, "id_zoom", zoom, "ds_titulo", "Reuniao mensal",
                "is_recurring", "true", "recurrence_tipo", "3", "dt_termino", "2024-08-01"));
            Assert.Equal(new[] { "06/05/2024 10:00", "06/06/2024 10:00", "06/07/2024 10:00" }, Ocorrencias(detalhe));
            // The new title reaches the service's record as its topic, so an edit is sent to the
            // service and not only stored locally.
            Assert.Contains("\"topic\":\"Reuniao mensal\"", NoServico());
        }

        [Fact]
        public void AMeetingTheServiceRefusesGetsTheControllersError()
        {
            var p = Portal.Admin();
            // A new teacher is saved and then registered as a user. That user's id is read from
            // the ID_USUARIO= text in the response and used as the meeting's owner.
            string id = Campo(p.Post("acesso/professor_salvar", "professor.ID_PROFESSOR", "", "professor.DS_NOME", "Rui Sem Conta",
                "professor.DS_EMAIL", "rui@teste", "professor.ID_SITUACAO", "1"), "professor.ID_PROFESSOR");
            string usuario = Regex.Match(p.Post("acesso/professor_registrar", "ID_PROFESSOR", id), "ID_USUARIO=(\\d+)").Groups[1].Value;
            var r = p.Send(HttpMethod.Post, "Encontro/encontro_salvar", Form("ds_titulo", "Sem conta", "id_usuario", usuario));
            // The service rejects an owner whose e-mail it does not know. The portal answers 500
            // with the service's message, and the meeting is not listed afterwards.
            Assert.Equal(HttpStatusCode.InternalServerError, r.StatusCode);
            Assert.Contains("User in not exists with email : rui@teste", r.Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("Sem conta", p.Post("Encontro/encontro_listar"));
            // A recurring meeting with no end date is refused by the service with a field error.
            // Only the message is checked here, not the status.
            r = p.Send(HttpMethod.Post, "Encontro/encontro_salvar", Form("ds_titulo", "Sem fim", "is_recurring", "true"));
            Assert.Contains("Invalid field: recurrence.end_date_time", r.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ADeletedMeetingIsGoneFromTheListAndFromTheMeetingService()
        {
            var p = Portal.Admin();
            string detalhe = p.Post("Encontro/encontro_salvar", Form("ds_titulo", "Reuniao apagada"));
            string id = Campo(detalhe, "id_encontro"), zoom = Campo(detalhe, "id_zoom");
            // A newly saved meeting appears in the service's list under the id shown in the form.
            Assert.Contains("\"id\":" + zoom + ",", NoServico());
            string outra = Campo(p.Post("Encontro/encontro_salvar", Form("ds_titulo", "Reuniao mantida")), "id_zoom");
            // The posted id_zoom belongs to the other meeting on purpose. The checks below show
            // that the service meeting removed is the one stored for id_encontro, and the posted
            // id_zoom's meeting is kept.
            string lista = p.Post("Encontro/delete_encontro", "encontro.id_encontro", id, "encontro.id_zoom", outra);
            Assert.DoesNotContain("Reuniao apagada", lista);
            Assert.Contains("boas-vindas", lista);
            Assert.DoesNotContain("\"id\":" + zoom + ",", NoServico());
            Assert.Contains("\"id\":" + outra + ",", NoServico());
        }

        [Fact]
        public void ATeacherSavesMeetingsAsItself()
        {
            // A session that logs in through Entrar instead of Portal.Admin. An empty result from
            // Entrar is what this test expects before continuing.
            var p = new Portal();
            Assert.Equal("", p.Entrar("3", "1", "prof"));
            // The teacher's form has no owner field.
            Assert.DoesNotContain("name=\"id_usuario\"", p.Post("Encontro/encontro_detalhe"));
            // An owner id is posted anyway. The list then names the logged-in teacher as owner, so
            // the posted value is not used.
            string detalhe = p.Post("Encontro/encontro_salvar", Form("ds_titulo", "Aula da Paula", "id_usuario", "1"));
            Assert.NotEqual("", Campo(detalhe, "id_encontro"));
            Assert.Matches("Aula da Paula</a></td>\\s*<td>[^<]*</td>\\s*<td>Paula Professora</td>", p.Post("Encontro/encontro_listar"));
        }
    }
}
