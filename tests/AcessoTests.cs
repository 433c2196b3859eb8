using System.Net;
using System.Net.Http;
using Xunit;

namespace fentera.tests
{
    public class AcessoTests
    {
        [Fact]
        public void SignInShowsTheMainPageWithTheUsersMenu()
        {
            var p = new Portal();
            Assert.Contains("name=\"DS_LOGIN\"", p.Get("acesso/entrar"));
            // Entrar takes the domain, login and password, and answers an empty string on success
            // or the refusal message otherwise.
            Assert.Equal("", p.Entrar("1", "admin", "admin"));
            // Once signed in, the same acesso/entrar address serves the main page in place of the
            // login form.
            string principal = p.Get("acesso/entrar");
            Assert.Contains("Último acesso", principal);
            Assert.Contains("data-post=\"/acesso/usuario_listar\"", principal);
            Assert.Contains("memoclass/manutencao_exercicio_listar_niveis?idDominio=1", principal);
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndAnUnknownUser()
        {
            var p = new Portal();
            Assert.Equal("Senha inválida", p.Entrar("1", "admin", "wrong"));
            Assert.Equal("Usuário não encontrado", p.Entrar("1", "nobody", "admin"));
            // A valid login in another domain is still not found, so users belong to one domain.
            Assert.Equal("Usuário não encontrado", p.Entrar("3", "admin", "admin"));
        }

        [Fact]
        public void LogoutReturnsToTheLoginPageAndEndsTheSession()
        {
            var p = Portal.Admin();
            var r = p.Send(HttpMethod.Get, "acesso/logout");
            Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
            Assert.Contains("name=\"DS_LOGIN\"", p.Get(r.Headers.Location.ToString()));
            // A protected screen redirecting after logout shows the session really ended.
            Assert.Equal(HttpStatusCode.Redirect, p.Send(HttpMethod.Post, "acesso/professor_listar").StatusCode);
        }

        [Fact]
        public void AScreenWithoutASessionTakesTheSessionInvalidPath()
        {
            var r = new Portal().Send(HttpMethod.Post, "acesso/usuario_listar");
            Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
            Assert.Contains("acesso/login?msg=Sess", r.Headers.Location.ToString());
        }

        [Fact]
        public void TheStudentsStartPageRenders()
        {
            Assert.Contains("aluno/Index", new Portal().Get(""));
        }
    }
}
