/*
 * Tests the exercise-package screens, the exercise maintenance screens and the classes report
 * through the portal's memoclass actions. Each test class instance holds its own admin session.
 * Tela HTML-decodes every page, so checks can use accented text and plain "&" in links. Exercicio
 * builds the posted exercise form, and IdExercicio finds a saved exercise's id by title in level
 * 1's list, so one test can create an exercise and then open or edit it. Uploaded files are
 * checked by reading them back from the address the editor shows.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using Xunit;

namespace fentera.tests
{
    /// <summary>Exercise packages, exercise maintenance with their files on s3rver, and the classes report.</summary>
    public class ExerciciosTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from its own admin
        /// session.
        /// </summary>
        readonly Portal p = Portal.Admin();

        string Tela(string acao, params string[] campos)
        {
            // HTML decoding turns entities into plain characters, so "Rotina diária" and
            // "ID_EXERCICIO=3&" can be matched as written.
            return WebUtility.HtmlDecode(p.Post("memoclass/" + acao, campos));
        }

        /// <summary>The fields of an exercise's form in the order the editor sends them, then its options by threes.</summary>
        static string[] Exercicio(string id, string tipo, string titulo, string imagem, string pacote, params string[] opcoes)
        {
            // Nine listExercicio values in a fixed order: id, type, title, a text derived from the
            // title, image file name, two blanks, "1" and package. Then come the options as
            // listOpcoes values, and a folderWay of nivel_1 that becomes part of an uploaded
            // file's address.
            var campos = new[] { id, tipo, titulo, "Texto de " + titulo, imagem, "", "", "1", pacote }.SelectMany(v => new[] { "listExercicio", v });
            return campos.Concat(opcoes.SelectMany(v => new[] { "listOpcoes", v })).Concat(new[] { "folderWay", "nivel_1" }).ToArray();
        }

        string IdExercicio(string titulo)
        {
            // Matches the link whose text is exactly the title. It returns an empty string when no
            // exercise in level 1 has that title.
            return Regex.Match(Tela("manutencao_exercicio_detalhe", "ID_NIVEL", "1"), "ID_EXERCICIO=(\\d+)[^>]*>" + titulo + "<").Groups[1].Value;
        }

        [Fact]
        public void PackagesAreFilteredByLevelAndTheFilterIsKeptInItsCookie()
        {
            string todos = Tela("pacote_exercicio_listar");
            Assert.Contains("Rotina diária", todos);
            Assert.Contains("value=\"0\" selected=\"selected\">(TODOS)", todos);
            string nivel2 = Tela("pacote_exercicio_listarpartial", "pacote.ID_NIVEL", "2");
            Assert.Contains("ID_PACOTE=3\"", nivel2);
            Assert.DoesNotContain("ID_PACOTE=1\"", nivel2);
            // Reopening the list with no parameters still applies the level 2 filter chosen by the
            // previous post.
            string lembrado = Tela("pacote_exercicio_listar");
            Assert.Contains("value=\"2\" selected=\"selected\"", lembrado);
            Assert.DoesNotContain("ID_PACOTE=1\"", lembrado);
            // Posting level 0 clears the remembered filter, so the plain list shows package 1
            // again.
            Tela("pacote_exercicio_listarpartial", "pacote.ID_NIVEL", "0");
            Assert.Contains("ID_PACOTE=1\"", Tela("pacote_exercicio_listar"));
        }

        [Fact]
        public void APackageShowsItsExercisesAndItsCheckpointMark()
        {
            string detalhe = Tela("pacote_exercicio_detalhe", "ID_PACOTE", "2");
            Assert.Contains("Revisão do Basic 1", detalhe);
            // The checkpoint box is checked for this package, and only exercise 3 of the two ids
            // tested is among its exercises.
            Assert.Contains("value=\"true\" checked=\"checked\"", detalhe);
            Assert.Contains("ID_EXERCICIO=3&", detalhe);
            Assert.DoesNotContain("ID_EXERCICIO=1&", detalhe);
        }

        [Fact]
        public void ANewPackageIsCreatedAndSaved()
        {
            Assert.Contains("<option value=\"2\">Basic 2</option>", Tela("pacote_exercicio_novo"));
            // Creating a package returns its form, including the new package id that is read next.
            string criado = Tela("pacote_exercicio_criar", "pacote.DS_PACOTE", "Pacote novo do teste", "pacote.ID_NIVEL", "2",
                "pacote.DT_LIBERACAO", "2025-05-10", "pacote.CK_CHECKPOINT", "true");
            Assert.Contains("Pacote novo do teste", criado);
            Assert.Contains("checked=\"checked\"", criado);
            string id = Regex.Match(criado, "name=\"pacote.ID_PACOTE\" value=\"(\\d+)\"").Groups[1].Value;
            // Only the id and date are posted. The checkpoint box is absent, so it saves as
            // unchecked, which the detail page confirms.
            Tela("pacote_exercicio_salvar", "pacote.ID_PACOTE", id, "pacote.DT_LIBERACAO", "2025-06-01");
            string salvo = Tela("pacote_exercicio_detalhe", "ID_PACOTE", id);
            Assert.Contains("value=\"2025-06-01\"", salvo);
            Assert.DoesNotContain("checked=\"checked\"", salvo);
        }

        [Fact]
        public void LevelsAreListedAndFilteredByName()
        {
            // The domain comes from the query string. Only that domain's levels are listed.
            string niveis = Tela("manutencao_exercicio_listar_niveis?idDominio=1");
            Assert.Contains(">Basic 1<", niveis);
            Assert.DoesNotContain(">Básico<", niveis);
            string filtrado = Tela("manutencao_exercicio_listar_niveispartial", "nivel.NIVEL", "Basic 2");
            Assert.Contains(">Basic 2<", filtrado);
            Assert.DoesNotContain(">Basic 1<", filtrado);
            // An empty name filter lists every level again.
            Assert.Contains(">Basic 1<", Tela("manutencao_exercicio_listar_niveispartial", "nivel.NIVEL", ""));
        }

        [Fact]
        public void ALevelListsItsExercisesFilteredByTitleOrText()
        {
            Assert.Contains("ID_EXERCICIO=2&", Tela("manutencao_exercicio_detalhe", "ID_NIVEL", "1"));
            // The title and text filters post as the first exercise's fields. A title match keeps
            // exercise 1 and drops 2, and a text match keeps 3 and drops 1.
            string titulo = Tela("manutencao_exercicio_detalhepartial", "nivel.CODIGO", "1", "exercicios[0].DS_TITULO", "Cores");
            Assert.Contains("ID_EXERCICIO=1&", titulo);
            Assert.DoesNotContain("ID_EXERCICIO=2&", titulo);
            string texto = Tela("manutencao_exercicio_detalhepartial", "nivel.CODIGO", "1", "exercicios[0].DS_TEXTO", "greeting");
            Assert.Contains("ID_EXERCICIO=3&", texto);
            Assert.DoesNotContain("ID_EXERCICIO=1&", texto);
            // A title that matches nothing still lists exercise 2.
            Assert.Contains("ID_EXERCICIO=2&", Tela("manutencao_exercicio_detalhepartial", "nivel.CODIGO", "1", "exercicios[0].DS_TITULO", "nada disso"));
        }

        [Fact]
        public void AnExerciseOpensInTheEditorOfItsTypeWithPreviousAndNext()
        {
            // The editor for type 2 shows exercise 2's option, links to exercises 1 and 3 as
            // previous and next, and posts to the save action for existing exercises.
            string tipo = Tela("manutencao_exercicio_tipo", "ID_TIPO", "2", "ID_EXERCICIO", "2", "ID_NIVEL", "1", "ancora", "manutencao_exercicio_detalhe");
            Assert.Contains("completar a frase", tipo);
            Assert.Contains("value=\"three\"", tipo);
            Assert.Contains("ID_EXERCICIO=1&", tipo);
            Assert.Contains("ID_EXERCICIO=3&", tipo);
            Assert.Contains("action=\"/memoclass/manutencao_exercicio_salvar\"", tipo);
        }

        [Fact]
        public void ANewExerciseIsCreatedWithItsUploadedFileReadableFromItsAddress()
        {
            Assert.Contains("ID_TIPO=2&ID_NIVEL=1\">Completar a frase", Tela("manutencao_exercicio_novo_tipo", "ID_NIVEL", "1"));
            string novo = Tela("manutencao_exercicio_novo", "ID_TIPO", "1", "ID_NIVEL", "1");
            Assert.Contains("múltipla escolha", novo);
            Assert.Contains("action=\"/memoclass/manutencao_exercicio_salvar_novo\"", novo);
            Assert.Contains("<option value=\"2\">Revisão do Basic 1</option>", novo);

            // Three options, each sent as a triple whose first value is the text; the third triple
            // is blank. The file goes as a name plus a base64 data URL of seven bytes.
            var campos = Exercicio("0", "1", "Com imagem", "figura.png", "2", "Sim", "", "", "Não", "", "", "", "", "").Concat(new[]
                { "listFilesNomes", "figura.png", "listFilesSrc", "data:image/png;base64," + Convert.ToBase64String(new byte[] { 137, 80, 78, 71, 1, 2, 3 }) });
            Assert.Contains("Exercício criado com sucesso", Tela("manutencao_exercicio_salvar_novo", campos.ToArray()));
            // A session that has not logged in is redirected, and no exercise with that title is
            // saved.
            Assert.Equal(HttpStatusCode.Found, new Portal().Send(HttpMethod.Post, "memoclass/manutencao_exercicio_salvar_novo", Exercicio("0", "1", "Sem entrar", "", "2")).StatusCode);
            Assert.Equal("", IdExercicio("Sem entrar"));
            string tipo = Tela("manutencao_exercicio_tipo", "ID_TIPO", "1", "ID_EXERCICIO", IdExercicio("Com imagem"), "ID_NIVEL", "1", "ancora", "manutencao_exercicio_detalhe");
            Assert.Contains("value=\"Não\"", tipo);
            string endereco = Regex.Match(tipo, "<img src=\"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("/nivel_1/figura.png", endereco);
            // The stored file is read back from the address in the editor's image tag and must
            // equal the uploaded bytes exactly.
            Assert.Equal(new byte[] { 137, 80, 78, 71, 1, 2, 3 }, new HttpClient().GetByteArrayAsync(endereco).Result);
        }

        [Fact]
        public void ASavedExerciseKeepsOnlyTheOptionsThatAreNotBlank()
        {
            Tela("manutencao_exercicio_salvar_novo", Exercicio("0", "1", "Quatro opções", "", "2", "A", "", "", "B", "", "", "C", "", "", "D", "", ""));
            string id = IdExercicio("Quatro opções");
            var semEntrar = Exercicio(id, "1", "Sem entrar", "", "2").Concat(new[] { "ancora", "manutencao_exercicio_detalhe" }).ToArray();
            // A session that has not logged in is redirected, and the exercise keeps its old title
            // and id.
            Assert.Equal(HttpStatusCode.Found, new Portal().Send(HttpMethod.Post, "memoclass/manutencao_exercicio_salvar", semEntrar).StatusCode);
            Assert.Equal(id, IdExercicio("Quatro opções"));
            // The third option is a single space. After saving, option C is gone, and so is D,
            // which came after the whitespace-only option.
            var campos = Exercicio(id, "1", "Duas opções", "", "2", "A", "", "", "B", "", "", " ", "", "", "D", "", "").Concat(new[] { "ancora", "manutencao_exercicio_detalhe" });
            Assert.Contains("Exercício salvo com sucesso", Tela("manutencao_exercicio_salvar", campos.ToArray()));
            string tipo = Tela("manutencao_exercicio_tipo", "ID_TIPO", "1", "ID_EXERCICIO", id, "ID_NIVEL", "1", "ancora", "manutencao_exercicio_detalhe");
            Assert.Contains("value=\"Duas opções\"", tipo);
            Assert.Contains("value=\"B\"", tipo);
            Assert.DoesNotContain("value=\"C\"", tipo);
            Assert.DoesNotContain("value=\"D\"", tipo);

            // The ancora value picks the page shown after saving. Here it is the package's detail,
            // which lists the saved exercise.
            campos = Exercicio(id, "1", "Duas opções", "", "2", "A", "", "").Concat(new[] { "ancora", "pacote_exercicio_detalhe" });
            string pacote = Tela("manutencao_exercicio_salvar", campos.ToArray());
            Assert.Contains("Pacote Revisão do Basic 1", pacote);
            Assert.Contains("ID_EXERCICIO=" + id + "&", pacote);
        }

        [Fact]
        public void TheClassesReportIsAPdfNamingTheTeachersClassesAndStudents()
        {
            var r = p.Send(HttpMethod.Get, "memoclass/imprimir_turmas?ID_PROFESSOR=1");
            // The report is a download whose file name carries the teacher id.
            Assert.Equal("relatorio_1.pdf", r.Content.Headers.ContentDisposition.FileName);
            byte[] pdf = r.Content.ReadAsByteArrayAsync().Result;
            using (var doc = PdfDocument.Open(pdf))
            {
                // The text of all pages is joined, so a name found on any page passes.
                string texto = string.Join("\n", doc.GetPages().Select(pg => pg.Text));
                Assert.Contains("Turma A", texto);
                Assert.Contains("Ana Aluna", texto);
            }
        }
    }
}
