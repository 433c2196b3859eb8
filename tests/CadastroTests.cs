/*
 * Drives the acesso registry screens over HTTP with Portal sessions and checks the HTML, cookies,
 * JSON and mail they produce. Most tests sign in as admin, create their own rows through the
 * *_salvar actions and read the new id back from the re-rendered form with Campo. They also rely
 * on seeded rows: the Administrador user, teacher Paula, classes 101 and 102, and students Ana and
 * Carla. Passwords never come from a page. SenhaEnviada makes the server mail one into the pickup
 * folder and parses it out of the file that lands there.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace fentera.tests
{
    /// <summary>The registry screens of acesso: users, permissions, impersonation, teachers, classes, students, postal code.</summary>
    public class CadastroTests
    {
        // scripts/test.sh serves a copy whose mail pickup folder is run/test/mail.
        static readonly string PastaMail = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../run/test/mail"));

        /// <summary>
        /// Answers the value attribute of the input whose name attribute comes right before it.
        /// When no such input is found it answers an empty string, since a failed Match still has
        /// an empty group 1. The name is escaped because field names such as seg_usuario.ID_USUARIO
        /// contain dots that would otherwise match any character.
        /// </summary>
        static string Campo(string html, string nome)
        {
            return Regex.Match(html, "name=\"" + Regex.Escape(nome) + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// A refused action does not answer an error status: it is a redirect whose Location
        /// carries the denial text, with its space URL-encoded. A plain 200, or a redirect
        /// elsewhere, counts as allowed.
        /// </summary>
        static bool Recusado(HttpResponseMessage r)
        {
            return r.StatusCode == HttpStatusCode.Redirect && r.Headers.Location.ToString().Contains("Acesso%20negado");
        }

        /// <summary>
        /// Blocks on the body of a raw response taken with Send, used where the test must also look
        /// at headers such as Set-Cookie.
        /// </summary>
        static string Texto(HttpResponseMessage r)
        {
            return r.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Creates a staff user through usuario_salvar and answers its id.</summary>
        static string NovoUsuario(Portal admin, string login)
        {
            // An empty ID_USUARIO makes the save insert. The name and e-mail are built from the
            // login so later steps can find the user in lists and match its mail by the To header;
            // login perm1 gives perm1@teste.
            string html = admin.Post("acesso/usuario_salvar", "seg_usuario.ID_USUARIO", "", "seg_usuario.ID_DOMINIO", "1", "seg_usuario.CD_LOGIN", login,
                "seg_usuario.DS_NOME", "Nome " + login, "seg_usuario.DS_EMAIL", login + "@teste", "seg_usuario.ID_SITUACAO", "1");
            // The save re-renders the form, now holding the id given to the new row.
            return Campo(html, "seg_usuario.ID_USUARIO");
        }

        /// <summary>Sends the user's password by usuario_enviarsenha and reads it from the mail file that lands.</summary>
        static string SenhaEnviada(Portal admin, string ID_USUARIO, string email)
        {
            // Snapshot of the pickup folder before the send, so that only the files the send adds
            // are read.
            var antes = Directory.GetFiles(PastaMail);
            admin.Post("acesso/usuario_enviarsenha", "ID_USUARIO", ID_USUARIO);
            // Single throws when no new file, or more than one, is addressed to this e-mail, so
            // the test fails at once instead of reading a stale or foreign message.
            string eml = Directory.GetFiles(PastaMail).Except(antes).Select(File.ReadAllText).Single(t => t.Contains("To: " + email));
            // The first blank line ends the headers. The rest is read as one base64 block and
            // decoded as UTF-8, so the mail must have a single base64 body.
            string corpo = Encoding.UTF8.GetString(Convert.FromBase64String(eml.Substring(eml.IndexOf("\r\n\r\n")).Trim()));
            // The password is the first run of non-space characters after the Senha label; a
            // missing label gives an empty string.
            return Regex.Match(corpo, "Senha: (\\S+)").Groups[1].Value;
        }

        [Fact]
        public void UsersListKeepsTheNameFilterInItsCookie()
        {
            var p = Portal.Admin();
            NovoUsuario(p, "filtro1");
            // The first full list is unfiltered and shows the seeded admin.
            Assert.Contains(">Administrador</a>", p.Post("acesso/usuario_listar"));
            // Send rather than Post, so the Set-Cookie headers of the partial answer can be
            // checked. Situation 0 does not drop the new user, who was saved with situation 1.
            var r = p.Send(HttpMethod.Post, "acesso/usuario_listarpartial", "seg_usuario.DS_NOME", "filtro1", "seg_usuario.ID_SITUACAO", "0");
            string lista = Texto(r);
            Assert.Contains(">Nome filtro1</a>", lista);
            Assert.DoesNotContain("Administrador", lista);
            // The name filter is remembered in a cookie named after the screen and the field.
            Assert.Contains(r.Headers.GetValues("Set-Cookie"), c => c.StartsWith("usuario_listar.DS_NOME=filtro1"));
            // A later full list sent with no parameters reads the cookie back: the filter box is
            // filled and the admin stays out.
            string tela = p.Post("acesso/usuario_listar");
            Assert.Contains("name=\"seg_usuario.DS_NOME\" value=\"filtro1\"", tela);
            Assert.DoesNotContain("Administrador", tela);
        }

        [Fact]
        public void ASavedUserReadsBackInItsDetailWithItsPermissionRowsAndAnInactiveOneCannotSignIn()
        {
            var p = Portal.Admin();
            // Detail without an id renders an empty form that posts to the save action.
            Assert.Contains("action=\"/acesso/usuario_salvar\"", p.Post("acesso/usuario_detalhe"));
            string id = NovoUsuario(p, "salvo1");
            // Saving with the id updates the same row; FL_ATIVO false is what makes both sign-in
            // paths below refuse the user.
            p.Post("acesso/usuario_salvar", "seg_usuario.ID_USUARIO", id, "seg_usuario.CD_LOGIN", "salvo1", "seg_usuario.DS_NOME", "Outro nome",
                "seg_usuario.DS_EMAIL", "outro@teste", "seg_usuario.ID_SITUACAO", "2", "seg_usuario.FL_ATIVO", "false");
            // The password is wrong on purpose. The web sign-in and the remote API both answer the
            // inactive message rather than a password error.
            Assert.Equal("Usuário inativo", new Portal().Entrar("1", "salvo1", "x"));
            // The remote login takes the user as domain, dot and login in one field.
            Assert.Equal("Usuário inativo", (string)new Portal().Json("apiremoto/login", "iddevice", "1", "user", "1.salvo1", "passwd", "x", "dtref", "0")["DS_ERROR"]);
            string html = p.Post("acesso/usuario_detalhe", "ID_USUARIO", id);
            Assert.Equal("Outro nome", Campo(html, "seg_usuario.DS_NOME"));
            Assert.Equal("outro@teste", Campo(html, "seg_usuario.DS_EMAIL"));
            // Situation 2 comes back as the selected option.
            Assert.Contains("selected=\"selected\" value=\"2\"", html);
            // The detail lists the user's permission rows, each linking to its permission detail
            // with both ids.
            Assert.Contains("ID_USUARIO=" + id + "&amp;ID_PERMISSAO=1000\">Controle de usu", html);
        }

        [Fact]
        public void PermissionFlagsSavedAreTheOnesTheSessionCheckHonours()
        {
            var admin = Portal.Admin();
            string id = NovoUsuario(admin, "perm1");
            var u = new Portal();
            // An empty answer from Entrar means the sign-in went through.
            Assert.Equal("", u.Entrar("1", "perm1", SenhaEnviada(admin, id, "perm1@teste")));
            // A staff user with no granted flags is refused the user list.
            Assert.True(Recusado(u.Send(HttpMethod.Post, "acesso/usuario_listar")));

            // Before any save, flag 4 is an unchecked box on permission 1000.
            Assert.Contains("value=\"4\" />", admin.Post("acesso/usuariopermissao_detalhe", "ID_USUARIO", id, "ID_PERMISSAO", "1000"));
            // ACAO is sent twice, once per checked box, and both values are stored.
            admin.Post("acesso/usuariopermissao_salvar", "seg_usuario_permissao.ID_USUARIO", id, "seg_usuario_permissao.ID_PERMISSAO", "1000",
                "seg_usuario_permissao.ACAO", "1", "seg_usuario_permissao.ACAO", "4");
            string det = admin.Post("acesso/usuariopermissao_detalhe", "ID_USUARIO", id, "ID_PERMISSAO", "1000");
            Assert.Contains("value=\"1\" checked=\"checked\"", det);
            Assert.Contains("value=\"4\" checked=\"checked\"", det);
            // Flag 2 was not sent and stays unchecked.
            Assert.Contains("value=\"2\" />", det);

            // Session u signed in before the grant and still gets the list. The permission is
            // therefore looked up on each request and not fixed at sign-in.
            Assert.Contains(">Nome perm1</a>", u.Post("acesso/usuario_listar"));
            // Flags 1 and 4 do not open the detail screen.
            Assert.True(Recusado(u.Send(HttpMethod.Post, "acesso/usuario_detalhe")));
        }

        [Fact]
        public void ResetAndSentPasswordsSignInAndAskForAChange()
        {
            var admin = Portal.Admin();
            string id = NovoUsuario(admin, "senha1");
            string primeira = SenhaEnviada(admin, id, "senha1@teste");
            var professora = new Portal();
            // A teacher session on domain 3, used to show that her send and reset requests leave
            // this staff user alone.
            professora.Entrar("3", "1", "prof");
            var antes = Directory.GetFiles(PastaMail);
            professora.Post("acesso/usuario_enviarsenha", "ID_USUARIO", id);
            // No mail for this user lands from the teacher's send.
            Assert.DoesNotContain(Directory.GetFiles(PastaMail).Except(antes).Select(File.ReadAllText), t => t.Contains("To: senha1@teste"));
            professora.Post("acesso/usuario_resetarsenha", "ID_USUARIO", id);
            professora.Post("acesso/professor_resetarsenha", "ID_PROFESSOR", "1", "ID_USUARIO", id);
            // After the teacher's two reset requests the first password still works.
            Assert.Equal("", new Portal().Entrar("1", "senha1", primeira));
            // The admin reset answers the user's form.
            Assert.Contains("name=\"seg_usuario.ID_USUARIO\" value=\"" + id + "\"", admin.Post("acesso/usuario_resetarsenha", "ID_USUARIO", id));
            // The next sent password differs from the first, and from here on only the new one
            // signs in.
            string nova = SenhaEnviada(admin, id, "senha1@teste");
            Assert.NotEqual(primeira, nova);
            var u = new Portal();
            Assert.Equal("Senha inválida", u.Entrar("1", "senha1", primeira));
            Assert.Equal("", u.Entrar("1", "senha1", nova));
            // Signing in with a password from reset and send makes the main page ask for a change.
            Assert.Contains("Troque sua senha", u.Get("acesso/entrar"));
        }

        [Fact]
        public void ChangingThePasswordNeedsTheCurrentOneThenTheNewOneSignsIn()
        {
            var admin = Portal.Admin();
            string id = NovoUsuario(admin, "troca1");
            string atual = SenhaEnviada(admin, id, "troca1@teste");
            var u = new Portal();
            u.Entrar("1", "troca1", atual);
            Assert.Contains("name=\"DS_NOVA\"", u.Post("acesso/usuario_trocarsenha"));
            // A wrong current password is refused, and the new one is not stored, as the sign-in
            // on the next line shows.
            Assert.Contains("Senha atual inv", u.Post("acesso/usuario_trocarsenhasalvar", "DS_ATUAL", "errada", "DS_NOVA", "nova123"));
            Assert.Equal("Senha inválida", new Portal().Entrar("1", "troca1", "nova123"));
            Assert.Contains("Feito", u.Post("acesso/usuario_trocarsenhasalvar", "DS_ATUAL", atual, "DS_NOVA", "nova123"));
            var outra = new Portal();
            Assert.Equal("", outra.Entrar("1", "troca1", "nova123"));
            // A password the user chose clears the change prompt.
            Assert.DoesNotContain("Troque sua senha", outra.Get("acesso/entrar"));
        }

        [Fact]
        public void ImpersonationMakesTheSessionTheChosenTeachersUser()
        {
            var p = Portal.Admin();
            // The impersonation list links each teacher by the id of their user, here 3 for Paula.
            Assert.Contains("data-params=\"ID_USUARIO=3\">Paula Professora</a>", p.Post("acesso/usuario_impersonate"));
            Assert.Contains("Paula Professora", p.Post("acesso/usuario_impersonate_listarpartial", "professor.DS_NOME", "Paula"));
            Assert.DoesNotContain("Paula", p.Post("acesso/usuario_impersonate_listarpartial", "professor.DS_NOME", "Ninguém"));
            // An unknown user id answers an error inside the page. The page is decoded because the
            // message's accented letters arrive as HTML entities.
            Assert.Contains("class=\"erro\">Usuário não encontrado", WebUtility.HtmlDecode(p.Post("acesso/usuario_impersonate_ir", "ID_USUARIO", "999")));
            Assert.DoesNotContain("class=\"erro\"", p.Post("acesso/usuario_impersonate_ir", "ID_USUARIO", "3"));
            Assert.Contains("<span>1</span>", p.Get("acesso/entrar"));
            // Once impersonating, the admin session has the teacher's rights and is refused the
            // user list.
            Assert.True(Recusado(p.Send(HttpMethod.Post, "acesso/usuario_listar")));
        }

        [Fact]
        public void TeachersAreListedSavedRegisteredAndGivenPermissions()
        {
            var p = Portal.Admin();
            Assert.Contains(">Paula Professora</a>", p.Post("acesso/professor_listar"));
            // Saving with an empty id inserts the teacher; the re-rendered form offers the
            // registrar action that creates the teacher's user.
            string html = p.Post("acesso/professor_salvar", "professor.ID_PROFESSOR", "", "professor.DS_NOME", "Rita Registro",
                "professor.DS_EMAIL", "rita@teste", "professor.ID_SITUACAO", "1");
            string id = Campo(html, "professor.ID_PROFESSOR");
            Assert.Contains("professor_registrar", html);
            Assert.Equal("Rita Registro", Campo(p.Post("acesso/professor_detalhe", "ID_PROFESSOR", id), "professor.DS_NOME"));
            // Situation 0 keeps the new teacher, while the name filter drops Paula.
            string lista = p.Post("acesso/professor_listarpartial", "professor.DS_NOME", "Rita", "professor.ID_SITUACAO", "0");
            Assert.Contains(">Rita Registro</a>", lista);
            Assert.DoesNotContain("Paula", lista);

            // Registering answers a link holding both the teacher id and the new user id, which
            // the permission and password steps need.
            html = p.Post("acesso/professor_registrar", "ID_PROFESSOR", id);
            string usuario = Regex.Match(html, "ID_PROFESSOR=" + id + "&amp;ID_USUARIO=(\\d+)").Groups[1].Value;
            var prof = new Portal();
            // A teacher signs in on domain 3 with the teacher id as login.
            Assert.Equal("", prof.Entrar("3", id, SenhaEnviada(p, usuario, "rita@teste")));
            // Without permissions, the teacher's menu has no link to the teacher list.
            Assert.DoesNotContain("professor_listar", prof.Get("acesso/entrar"));

            Assert.Contains("Rita Registro", p.Post("acesso/professorpermissao_detalhe", "ID_PROFESSOR", id, "ID_USUARIO", usuario, "ID_PERMISSAO", "1"));
            html = p.Post("acesso/professorpermissao_salvar", "professor.ID_PROFESSOR", id, "seg_usuario_permissao.ID_USUARIO", usuario,
                "seg_usuario_permissao.ID_PERMISSAO", "1", "seg_usuario_permissao.ACAO", "1");
            // The answer lists the saved grant as a row with permission 1 and action 1.
            Assert.Matches("ID_PERMISSAO=1\">Cadastro</a></td>\\s*<td>1</td>", html);
            // The teacher's existing session sees the new menu link without signing in again.
            Assert.Contains("professor_listar", prof.Get("acesso/entrar"));

            // An admin reset followed by a send gives a password the teacher can sign in with.
            p.Post("acesso/professor_resetarsenha", "ID_PROFESSOR", id, "ID_USUARIO", usuario);
            Assert.Equal("", new Portal().Entrar("3", id, SenhaEnviada(p, usuario, "rita@teste")));
        }

        [Fact]
        public void ClassesListWithTheirStudents()
        {
            var p = Portal.Admin();
            string tela = p.Post("acesso/turma_listar");
            // Classes are linked by ACCESS_TURMA, and the status filter starts on N.
            Assert.Contains("data-params=\"ACCESS_TURMA=101\">Turma A</a>", tela);
            Assert.Contains("<option selected=\"selected\" value=\"N\">", tela);
            string lista = p.Post("acesso/turma_listarpartial", "turma.DESCRICAO", "Turma B", "turma.STATUS", "N");
            Assert.Contains(">Turma B</a>", lista);
            Assert.DoesNotContain("Turma A", lista);
            // Only students of class 102 are listed: Carla, not Ana.
            string alunos = p.Post("acesso/turma_alunos_listar", "ACCESS_TURMA", "102");
            Assert.Contains("data-params=\"ID_ALUNO=3\">Carla Aluna</a>", alunos);
            Assert.DoesNotContain("Ana Aluna", alunos);
        }

        [Fact]
        public void StudentsAreSavedReadBackAndFilteredByTheirFourCookies()
        {
            var p = Portal.Admin();
            Assert.Contains(">Ana Aluna</a>", p.Post("acesso/aluno_listar"));
            // An insert with an empty id. PEC is sent only here, and the update below leaves it
            // out.
            string html = p.Post("acesso/aluno_salvar", "aluno.ID_ALUNO", "", "aluno.CD_MATRICULA", "7001", "aluno.DS_NOME", "Zeca Cadastro",
                "aluno.DT_NASCIMENTO", "2012-05-06", "aluno.ACCESS_TURMA", "102", "aluno.ID_CURSO", "2", "aluno.ID_SITUACAO", "1", "aluno.PEC", "X");
            string id = Campo(html, "aluno.ID_ALUNO");
            // The update changes the name, birth date and situation of the same row.
            p.Post("acesso/aluno_salvar", "aluno.ID_ALUNO", id, "aluno.CD_MATRICULA", "7001", "aluno.DS_NOME", "Zeca Salvo",
                "aluno.DT_NASCIMENTO", "2012-05-07", "aluno.ACCESS_TURMA", "102", "aluno.ID_CURSO", "2", "aluno.ID_SITUACAO", "2");
            html = p.Post("acesso/aluno_detalhe", "ID_ALUNO", id);
            Assert.Equal("Zeca Salvo", Campo(html, "aluno.DS_NOME"));
            Assert.Equal("2012-05-07", Campo(html, "aluno.DT_NASCIMENTO"));
            // Class 102 shows by its description, and course 2 comes back selected.
            Assert.Contains("Turma B", html);
            Assert.Contains("<option selected=\"selected\" value=\"2\">Espanhol", html);
            Assert.Contains("action=\"/acesso/aluno_salvar\"", p.Post("acesso/aluno_detalhe"));

            // Four filters are sent, and each is stored in its own cookie prefixed with the screen
            // name.
            var r = p.Send(HttpMethod.Post, "acesso/aluno_listarpartial", "aluno.DS_NOME", "Zeca", "aluno.CD_MATRICULA", "7001",
                "aluno.DESCRICAO_TURMA", "Turma B", "aluno.ID_SITUACAO", "2");
            Assert.Contains("Zeca Salvo", Texto(r));
            Assert.Equal(4, r.Headers.GetValues("Set-Cookie").Count(c => c.StartsWith("aluno_listar.")));
            // The full list restores those filters, so only the saved student shows.
            string tela = p.Post("acesso/aluno_listar");
            Assert.Contains("name=\"aluno.CD_MATRICULA\" value=\"7001\"", tela);
            Assert.Contains(">Zeca Salvo</a>", tela);
            Assert.DoesNotContain("Ana Aluna", tela);
        }

        [Fact]
        public void PostalCodeAnswersTheAddressHeldOrAnEmptyOne()
        {
            var p = Portal.Admin();
            // A postal code written with a hyphen is found. An unknown one still answers an
            // object, whose street is an empty string.
            Assert.Equal("Avenida Paulista", (string)p.Json("acesso/getCep", "cd_cep", "01310-100")["DS_LOGRADOURO"]);
            Assert.Equal("", (string)p.Json("acesso/getCep", "cd_cep", "99999999")["DS_LOGRADOURO"]);
        }
    }
}
