/*
 * Both tests send real HTTP requests to the running portal. The first checks that a preflight and
 * a plain cross-origin GET both come back with a wildcard origin, and that the preflight echoes
 * the requested method and header. The second parses the Swagger 2.0 JSON and checks that the UI
 * page refers to it.
 */
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace fentera.tests
{
    /// <summary>The Web API side of the started portal: CORS for every origin and the Swagger document and UI.</summary>
    public class WebApiTests
    {
        /// <summary>
        /// Joins every value of a response header with commas, or returns null when the header is
        /// absent, so a missing header fails the equality assert instead of throwing from
        /// GetValues.
        /// </summary>
        static string Cabecalho(HttpResponseMessage r, string nome)
        {
            return r.Headers.Contains(nome) ? string.Join(",", r.Headers.GetValues(nome)) : null;
        }

        [Fact]
        public void APreflightAndACrossOriginRequestGetTheCorsHeaders()
        {
            var preflight = new HttpRequestMessage(HttpMethod.Options, Portal.Url + "api/qualquer");
            preflight.Headers.Add("Origin", "http://outro.exemplo");
            preflight.Headers.Add("Access-Control-Request-Method", "POST");
            preflight.Headers.Add("Access-Control-Request-Headers", "authorization");
            // The asserts expect the allowed methods and headers to equal exactly what the
            // preflight asked for, POST and authorization.
            var r = new HttpClient().SendAsync(preflight).Result;
            Assert.True(r.IsSuccessStatusCode);
            Assert.Equal("*", Cabecalho(r, "Access-Control-Allow-Origin"));
            Assert.Equal("POST", Cabecalho(r, "Access-Control-Allow-Methods"));
            Assert.Equal("authorization", Cabecalho(r, "Access-Control-Allow-Headers"));

            // Only requests carrying Origin are treated as cross-origin, so the GET repeats that
            // header.
            var pedido = new HttpRequestMessage(HttpMethod.Get, Portal.Url + "api/qualquer");
            pedido.Headers.Add("Origin", "http://outro.exemplo");
            Assert.Equal("*", Cabecalho(new HttpClient().SendAsync(pedido).Result, "Access-Control-Allow-Origin"));
        }

        [Fact]
        public void TheSwaggerDocumentAndItsUiAreServed()
        {
            var p = new Portal();
            var doc = JObject.Parse(p.Get("swagger/docs/v1"));
            Assert.Equal("2.0", (string)doc["swagger"]);
            Assert.Equal("v1", (string)doc["info"]["version"]);
            Assert.Equal("Your Access API", (string)doc["info"]["title"]);
            // The UI page is checked only for containing the document path, not rendered.
            Assert.Contains("swagger/docs/v1", p.Get("swagger/ui/index"));
        }
    }
}
