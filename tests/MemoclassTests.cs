/*
 * Each xUnit test gets a new class instance, so field p signs a fresh Portal in as the teacher
 * before every test. Tela posts to memoclass actions through that Portal and HTML-decodes the
 * answer. Assertions check rendered HTML for links, data-params and status labels. Campo pulls an
 * id from a hidden input, so a save can be chained into a later edit, release or detail request.
 * Many tests write to the shared server data (new texts, recordings, releases, corrections,
 * processes). Several count checks therefore pin only some figures and accept any digits for the
 * rest.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace fentera.tests
{
    /// <summary>
    /// The teacher's memo class, signed in as the seeded teacher Paula (domain 3, ID_PROFESSOR 1): texts, recordings,
    /// classes, dashboards, releases, corrections with the message threads, and the processes.
    /// </summary>
    public class MemoclassTests
    {
        /// <summary>
        /// The field initializer runs once per test instance, so no sign-in state carries over
        /// between tests in this class.
        /// </summary>
        readonly Portal p = Professora();

        static Portal Professora()
        {
            var p = new Portal();
            // Entrar answers an empty message on success, so a failed sign-in stops the test here
            // instead of surfacing later as a missing page fragment.
            Assert.Equal("", p.Entrar("3", "1", "prof"));
            return p;
        }

        string Tela(string acao, params string[] campos)
        {
            return WebUtility.HtmlDecode(p.Post("memoclass/" + acao, campos));
        }

        static string Campo(string html, string nome)
        {
            // The pattern needs the name attribute just before value, and it answers "" when the
            // input is absent, so a missing id shows up as an empty string.
            return Regex.Match(html, "name=\"" + Regex.Escape(nome) + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>Saves a new text of level 1 and answers its id.</summary>
        string NovoTexto(string titulo)
        {
            // An empty ID_MEMO_TEXTO creates a new text. The re-rendered form carries the new id
            // in its hidden input, which Campo reads back.
            return Campo(Tela("mytext_salvar", "texto.ID_MEMO_TEXTO", "", "texto.DS_TITULO", titulo, "texto.ID_NIVEL", "1",
                "texto.DS_INTRO", "Intro", "texto.DS_TEXTO", "Texto"), "texto.ID_MEMO_TEXTO");
        }

        /// <summary>
        /// The default class is 101, and an empty FiltroMyText leaves the student's text list
        /// unfiltered.
        /// </summary>
        string Aluno(string id, string turma = "101")
        {
            return Tela("aluno_dashboard", "id_aluno", id, "id_turma", turma, "FiltroMyText", "");
        }

        [Fact]
        public void TheMainPageAndTheIndexPostTheTeachersIdAlsoForTheAdministratorAsTheTeacher()
        {
            // The signed-in start page loads its panels lazily through data-post and data-params,
            // and the class panel posts the teacher's id.
            Assert.Contains("data-post=\"/memoclass/turmas_listar\" data-params=\"ProfessorId=1\"", p.Get("acesso/entrar"));
            string index = Tela("Index");
            Assert.Contains("data-post=\"/memoclass/mensagens_professor\" data-params=\"ProfessorId=1\"", index);
            Assert.Contains("data-post=\"/memoclass/mytext_listar\"", index);
            // An administrator's own pages have no teacher panels. After impersonating user 3, the
            // same pages post ProfessorId 1, and the class list answers for that teacher.
            var admin = Portal.Admin();
            Assert.DoesNotContain("memoclass/turmas_listar", admin.Get("acesso/entrar"));
            Assert.DoesNotContain("memoclass/mensagens_professor", admin.Post("memoclass/Index"));
            admin.Post("acesso/usuario_impersonate_ir", "ID_USUARIO", "3");
            Assert.Contains("data-post=\"/memoclass/turmas_listar\" data-params=\"ProfessorId=1\"", admin.Get("acesso/entrar"));
            Assert.Contains(">Turma A</a>", admin.Post("memoclass/turmas_listar", "ProfessorId", "1"));
        }

        [Fact]
        public void TextsAreListedAndFilteredByTitle()
        {
            string lista = WebUtility.HtmlDecode(Portal.Admin().Post("memoclass/mytext_listar"));
            Assert.Contains(">My family</a>", lista);
            // The title filter matches a substring, so "school" keeps "My school", whose link
            // carries id 2, and drops "My family".
            string filtrada = Tela("mytext_listarpartial", "texto.DS_TITULO", "school", "filtro.ordenacao", "ID_MEMO_TEXTO");
            Assert.Contains("data-params=\"ID_MEMO_TEXTO=2\">My school</a>", filtrada);
            Assert.DoesNotContain("My family", filtrada);
        }

        [Fact]
        public void ATextIsCreatedAndSaved()
        {
            Assert.Contains("<option value=\"2\">Basic 2</option>", Tela("mytext_detalhe"));
            string id = NovoTexto("Weekend");
            // Posting the id returned by the first save updates that text, changing its title,
            // level and body, instead of creating another.
            Tela("mytext_salvar", "texto.ID_MEMO_TEXTO", id, "texto.DS_TITULO", "My weekend", "texto.ID_NIVEL", "2", "texto.DS_INTRO", "Tell us",
                "texto.DS_TEXTO", "What did you do?");
            string detalhe = Tela("mytext_detalhe", "ID_MEMO_TEXTO", id);
            Assert.Contains("value=\"My weekend\"", detalhe);
            Assert.Contains("<option selected=\"selected\" value=\"2\">Basic 2</option>", detalhe);
            Assert.Contains(">What did you do?</textarea>", detalhe);
        }

        [Fact]
        public void RecordingsAreListedAndFilteredByTitle()
        {
            Assert.Contains(">At the market</a>", Tela("recording_listar"));
            string filtrada = Tela("recording_listarpartial", "recording.DS_TITULO", "routine");
            Assert.Contains(">Daily routine</a>", filtrada);
            Assert.DoesNotContain("At the market", filtrada);
        }

        [Fact]
        public void ARecordingIsCreatedAndSaved()
        {
            // An empty recording id creates the record, and the second save with the returned id
            // adds the video and replaces the audio.
            string html = Tela("recording_salvar", "recording.ID_MEMO_RECORDING", "", "recording.DS_TITULO", "Weather", "recording.ID_NIVEL", "1",
                "recording.DS_AUDIO", "weather.mp3");
            string id = Campo(html, "recording.ID_MEMO_RECORDING");
            Tela("recording_salvar", "recording.ID_MEMO_RECORDING", id, "recording.DS_TITULO", "Weather", "recording.ID_NIVEL", "1",
                "recording.DS_AUDIO", "weather2.mp3", "recording.DS_VIDEO", "weather.mp4");
            string detalhe = Tela("recording_detalhe", "ID_MEMO_RECORDING", id);
            Assert.Contains("value=\"weather2.mp3\"", detalhe);
            Assert.Contains("value=\"weather.mp4\"", detalhe);
        }

        [Fact]
        public void TheTeachersClassesAreListedWithTheirStudentsAndTheReport()
        {
            string turmas = Tela("turmas_listar", "ProfessorId", "1");
            Assert.Contains("href=\"/memoclass/imprimir_turmas?ID_PROFESSOR=1\"", turmas);
            // Each class link carries its code and empty filters, so the dashboard opens
            // unfiltered.
            Assert.Contains("data-params=\"CodigoTurma=101&FiltroMyText=&FiltroRecording=\">Turma A</a>", turmas);
            Assert.Contains(">Turma B</a>", turmas);
            Assert.Contains("<img src=\"../Content/Images/user.png\"", turmas);
        }

        [Fact]
        public void TheTeachersPendingMessagesLeadToTheirThreads()
        {
            string msgs = Tela("mensagens_professor", "ProfessorId", "1");
            // Each pending message links to its thread with the student, recording and class ids.
            Assert.Contains("data-params=\"ID_ALUNO=1&ID_MEMO_RECORDING=1&ID_TURMA=101\">Recording: At the market</a>", msgs);
            Assert.Contains("Is my pronunciation right?", msgs);
        }

        [Fact]
        public void TheClassDashboardShowsTotalsAndFiltersTheActivities()
        {
            string painel = Tela("turmas_dashboard", "CodigoTurma", "101");
            Assert.Contains("data-params=\"id_aluno=1&id_turma=101&FiltroMyText=\">Ana Aluna</a>", painel);
            // Only the first figure of each count column is pinned for the seeded student, and the
            // other figures accept any digits.
            Assert.Matches("Ana Aluna</a></td>\\s*<td>1 / \\d+ / \\d+</td>\\s*<td>1 / \\d+</td>\\s*<td>2 / \\d+</td>", painel);
            // Carriage returns are stripped so that the multi-line fragment matches whatever line
            // endings the server renders.
            Assert.Contains("<td>liberado</td>\n                    <td>Cores e números</td>", painel.Replace("\r", ""));
            // The two title filters apply to texts and recordings. Activities that match neither,
            // such as the released item in Portuguese, also drop out.
            string filtrado = Tela("turmas_dashboard", "CodigoTurma", "101", "FiltroMyText", "family", "FiltroRecording", "routine");
            Assert.Contains("My family", filtrado);
            Assert.DoesNotContain("My school", filtrado);
            Assert.DoesNotContain("At the market", filtrado);
            Assert.DoesNotContain("Cores e números", filtrado);
        }

        [Fact]
        public void TheStudentDashboardShowsItsActivitiesAndOpenMessages()
        {
            string ana = Aluno("1");
            Assert.Contains("Ana Aluna (1001)", ana);
            Assert.Contains(">My school</a>", ana);
            Assert.Contains("data-params=\"ID_ALUNO=1&ID_TURMA=101&ID_MEMO_RECORDING=1\">At the market</a></td>\n            <td>1</td>", ana.Replace("\r", ""));
            Assert.Contains(">Cores e números</a>", ana);
            Assert.DoesNotContain("My school", Tela("aluno_dashboard", "id_aluno", "1", "id_turma", "101", "FiltroMyText", "family"));
        }

        [Fact]
        public void ATextReleasedToAClassReachesEachOfItsStudents()
        {
            string id = NovoTexto("Seasons");
            // A new text appears as a selectable checkbox on the class dashboard before release,
            // and it is gone from the dashboard returned after release.
            Assert.Contains("name=\"selectedList\" value=\"" + id + "\"", Tela("turmas_dashboard", "CodigoTurma", "101"));
            string painel = Tela("liberar_mytext", "CodigoTurma", "101", "selectedList", id);
            Assert.DoesNotContain("name=\"selectedList\" value=\"" + id + "\"", painel);
            // Student ids are collected from the links in the dashboard that the release returns,
            // so every listed student of class 101 is checked.
            var alunos = Regex.Matches(painel, "id_aluno=(\\d+)&").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Contains("2", alunos);
            foreach (string aluno in alunos)
                Assert.Contains(">Seasons</a>", Aluno(aluno));
            // A student of class 102 does not receive what was released to class 101.
            Assert.DoesNotContain("Seasons", Aluno("3", "102"));
        }

        [Fact]
        public void ARecordingAndAHomeworkReleasedToAClassReachItsStudentsWithTheExercises()
        {
            // The recording is created with only title and level, and its id is taken from the
            // returned form.
            string id = Campo(Tela("recording_salvar", "recording.ID_MEMO_RECORDING", "", "recording.DS_TITULO", "Colors song", "recording.ID_NIVEL", "1"),
                "recording.ID_MEMO_RECORDING");
            Tela("liberar_recording", "CodigoTurma", "101", "selectedList", id);
            Assert.Contains(">Colors song</a>", Aluno("2"));
            // Homework 2 is offered for release on the dashboard and no longer offered once
            // liberar_homework has run.
            Assert.Contains("name=\"selectedList\" value=\"2\"", Tela("turmas_dashboard", "CodigoTurma", "101"));
            Assert.DoesNotContain("name=\"selectedList\" value=\"2\"", Tela("liberar_homework", "CodigoTurma", "101", "selectedList", "2"));
            string homework = Tela("homework_alterar_corrigir", "ID_ALUNO", "2", "ID_MEMO_HOMEWORK", "2", "ID_TURMA", "101");
            Assert.Contains("Homework Revisão do Basic 1: Bruno Aluno", homework);
            Assert.Matches("Exercícios respondidos: 0 de [1-9]", homework);
        }

        [Fact]
        public void ACorrectionIsSavedSentAnsweredAndFinalised()
        {
            // These fields identify the thread of the seeded student's text 2 in class 101, and
            // they are reused by every call in the sequence below.
            string[] aluno = { "texto.ID_ALUNO", "1", "texto.ID_MEMO_TEXTO", "2", "texto.CODIGO_TURMA", "101", "texto.ID_PROFESSOR", "1" };
            Assert.Contains("Professora, terminei o texto.", Tela("mensagens_professor", "ProfessorId", "1"));
            string conversa = Tela("mytext_alterar_corrigir", "ID_ALUNO", "1", "ID_MEMO_TEXTO", "2", "ID_TURMA", "101");
            Assert.Contains("Situação: Enviado pelo aluno", conversa);
            Assert.Contains("data-params=\"ID_MSG=1&ID_TURMA=101\">Corrigir o texto</a>", conversa);
            Assert.Contains(">My school is big. I likes my teacher.</textarea>", Tela("mytext_alterar_corrigir_mensagem", "ID_MSG", "1", "ID_TURMA", "101"));

            // Saving a correction against the student's message 1 creates a new draft message,
            // whose id differs from 1. The thread then shows "Em correção".
            string salvo = Tela("mytext_corrigir_salvar", new[] { "texto.ID_MSG", "1", "texto.DS_ANEXO", "My school is big. I like my teacher." }.Concat(aluno).ToArray());
            string rascunho = Campo(salvo, "texto.ID_MSG");
            Assert.NotEqual("1", rascunho);
            Assert.Contains("Situação: Em correção", salvo);
            // Saving again with the draft's id reuses that draft instead of adding another
            // message.
            Assert.Equal(rascunho, Campo(Tela("mytext_corrigir_salvar", new[] { "texto.ID_MSG", rascunho, "texto.DS_ANEXO", "My school is big. I like my teachers." }
                .Concat(aluno).ToArray()), "texto.ID_MSG"));

            // Sending the draft marks the thread as corrected and logs a sent entry by the
            // teacher, and the draft message then holds the last saved text.
            conversa = Tela("mytext_corrigir_enviar", new[] { "texto.ID_MSG", rascunho }.Concat(aluno).ToArray());
            Assert.Contains("Situação: Corrigido", conversa);
            Assert.Contains("[Paula Professora]</td>\n            <td>[Enviado] - Texto enviado para o aluno [texto anexo]", conversa.Replace("\r", ""));
            Assert.Contains(">My school is big. I like my teachers.</textarea>", Tela("mytext_alterar_corrigir_mensagem", "ID_MSG", rascunho, "ID_TURMA", "101"));

            // Once sent, the student's pending message leaves the teacher's message list.
            Assert.DoesNotContain("Professora, terminei o texto.", Tela("mensagens_professor", "ProfessorId", "1"));
            Assert.Contains("Muito bem!", Tela("mytext_mensagem", new[] { "texto.DS_MSG", "Muito bem!" }.Concat(aluno).ToArray()));

            // Finalising closes the thread, and the student's dashboard then lists the text as
            // finalised.
            Assert.Contains("Situação: Finalizado", Tela("mytext_mensagem_finalizar", aluno));
            Assert.Contains(">My school</a></td>\n            <td>Finalizado</td>", Aluno("1").Replace("\r", ""));
        }

        [Fact]
        public void TheTeacherCapturesAStudentsTextIntoTheThread()
        {
            string id = NovoTexto("My pet");
            Tela("liberar_mytext", "CodigoTurma", "101", "selectedList", id);
            // Capturing a released text puts it into correction for that student and adds a
            // captured entry to its thread.
            string painel = Tela("mytext_capturar", "ID_ALUNO", "2", "ID_MEMO_TEXTO", id, "ID_TURMA", "101", "FiltroMyText", "");
            Assert.Contains(">My pet</a></td>\n            <td>Em correção</td>", painel.Replace("\r", ""));
            Assert.Contains("[Capturado] - Texto do aluno", Tela("mytext_alterar_corrigir", "ID_ALUNO", "2", "ID_MEMO_TEXTO", id, "ID_TURMA", "101"));
        }

        [Fact]
        public void RecordingThreadsShowTheAnswerAndTakeTheTeachersMessage()
        {
            string ana = Tela("recording_alterar_corrigir", "ID_ALUNO", "1", "ID_MEMO_RECORDING", "1", "ID_TURMA", "101");
            Assert.Contains("<audio controls src=\"../UPLOADFILE/ana_market.mp3\">", ana);
            Assert.Contains("[Ana Aluna]</td><td>Is my pronunciation right?", ana);
            string bruno = Tela("recording_mensagem", "recording.ID_ALUNO", "2", "recording.ID_MEMO_RECORDING", "1", "recording.CODIGO_TURMA", "101",
                "recording.ID_PROFESSOR", "1", "recording.DS_MSG", "Send your audio, please.");
            // Bruno has not answered this recording, so the thread shows that note alongside the
            // teacher's new message.
            Assert.Contains("O aluno ainda não respondeu.", bruno);
            Assert.Contains("[Paula Professora]</td><td>Send your audio, please.", bruno);
        }

        [Fact]
        public void HomeworkShowsThePackageGradeAndTakesTheTeachersMessage()
        {
            string ana = Tela("homework_alterar_corrigir", "ID_ALUNO", "1", "ID_MEMO_HOMEWORK", "1", "ID_TURMA", "101");
            // The seeded student answered both exercises of homework 1 and has a grade of 80,
            // while student 2 has no grade yet.
            Assert.Contains("Exercícios respondidos: 2 de 2", ana);
            Assert.Contains("Nota do pacote: 80", ana);
            Assert.Contains("Nota do pacote: sem nota", Tela("homework_alterar_corrigir", "ID_ALUNO", "2", "ID_MEMO_HOMEWORK", "1", "ID_TURMA", "101"));
            Assert.Contains("[Paula Professora]</td><td>Great job!", Tela("homework_mensagem", "homework.ID_ALUNO", "1", "homework.ID_MEMO_HOMEWORK", "1",
                "homework.CODIGO_TURMA", "101", "homework.ID_PROFESSOR", "1", "homework.DS_MSG", "Great job!"));
        }

        [Fact]
        public void ReleasingEveryExerciseCompletesTheReleasedHomework()
        {
            Assert.Contains("processos_liberar_todos_exercicios", Tela("processos"));
            Assert.Contains("Exercícios respondidos: 0 de 1", Tela("homework_alterar_corrigir", "ID_ALUNO", "2", "ID_MEMO_HOMEWORK", "1", "ID_TURMA", "101"));
            // The first run reports a positive count and the second run reports 0. The process
            // only adds exercises that are missing, and student 2's homework 1 grows from one
            // exercise to two.
            Assert.Matches("Resultado: [1-9]", Tela("processos_liberar_todos_exercicios"));
            Assert.Contains("Resultado: 0", Tela("processos_liberar_todos_exercicios"));
            Assert.Contains("Exercícios respondidos: 0 de 2", Tela("homework_alterar_corrigir", "ID_ALUNO", "2", "ID_MEMO_HOMEWORK", "1", "ID_TURMA", "101"));
        }

        [Fact]
        public void CleaningTheClassesRemovesWhatAStudentWhoLeftHadNotDone()
        {
            var admin = Portal.Admin();
            // The administrator creates a student in class 101 and later moves the student to
            // class 102 with the same fields, so only the class changes.
            string[] campos = { "aluno.CD_MATRICULA", "7707", "aluno.DS_NOME", "Davi Mudou", "aluno.ID_SITUACAO", "1" };
            string id = Campo(admin.Post("acesso/aluno_salvar", new[] { "aluno.ID_ALUNO", "", "aluno.ACCESS_TURMA", "101" }.Concat(campos).ToArray()), "aluno.ID_ALUNO");
            string texto = NovoTexto("Old class text");
            Tela("liberar_mytext", "CodigoTurma", "101", "selectedList", texto);
            Assert.Contains(">Old class text</a>", Aluno(id));
            admin.Post("acesso/aluno_salvar", new[] { "aluno.ID_ALUNO", id, "aluno.ACCESS_TURMA", "102" }.Concat(campos).ToArray());
            // Cleaning the classes removes the released text from the student who moved, while a
            // student still in class 101 keeps it.
            Assert.Matches("Resultado: [1-9]", Tela("processos_limpar_turmas"));
            Assert.DoesNotContain("Old class text", Aluno(id));
            Assert.Contains(">Old class text</a>", Aluno("1"));
        }
    }
}
