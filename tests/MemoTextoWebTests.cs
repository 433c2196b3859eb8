/*
 * These tests drive the exchange in which the student's web page shows a QR code holding an
 * idcode. The phone posts a text against that code through apiremoto, the page loads, keeps alive,
 * and saves or cancels the edit, and the phone then reads the result back. Each Portal carries its
 * own cookies, so an idcode is tied to one browser session. validar_qrcode answers 0 before a
 * scan, 1 once the phone has sent text, and -1 after save or cancel, or for an unknown code or
 * another session. Phone calls each use a fresh Portal, so they carry no page session.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace fentera.tests
{
    /// <summary>The student's web page edits a text that the phone sends to the page's QR code, and the phone reads it back.</summary>
    public class MemoTextoWebTests
    {
        /// <summary>
        /// The scanned QR string must start with this prefix. Escanear sends Prefixo + idcode, and
        /// the last test shows what other shapes get back.
        /// </summary>
        const string Prefixo = "MEMO CLASS YOUR ACCESS. ;";

        /// <summary>The student's page (signed in anonymously) and the code its QR code holds.</summary>
        static string Pagina(Portal web)
        {
            string html = web.Get("aluno/Index");
            // The QR image is embedded inline as a BMP data URI, so the page needs no second
            // request to show it.
            Assert.Contains("<img src=\"data:image/bmp;base64,Qk", html);
            // The code is read from the page's script as lowercase hex. A page without it yields
            // an empty string rather than an exception.
            return Regex.Match(html, "idcode: '([0-9a-f]+)'").Groups[1].Value;
        }

        static string Html(Portal web, string acao, params string[] campos)
        {
            // HTML decoding lets the assertions compare accented status messages and text contents
            // as plain strings.
            return WebUtility.HtmlDecode(web.Post("aluno/" + acao, campos));
        }

        static int Validar(Portal web, string idcode)
        {
            // The int cast throws if isworking is missing, which also fails the test.
            return (int)web.Json("aluno/validar_qrcode", "idcode", idcode)["isworking"];
        }

        static JObject Telefone(string acao, string device, string aluno, params string[] campos)
        {
            // Every phone call sends the device, student, text id 1 and reference 0, and
            // action-specific fields are appended after them.
            var todos = new[] { "iddevice", device, "aluno_id", aluno, "texto_id", "1", "dtref", "0" };
            return new Portal().Json("apiremoto/" + acao, todos.Concat(campos).ToArray());
        }

        static JObject Escanear(string device, string aluno, string qrcode, string texto)
        {
            return Telefone("memo_class_text_qrcode", device, aluno, "qrcode", qrcode, "texto", texto);
        }

        /// <summary>The phone's answer carries the web text, with the updates that apiremoto adds to every answer.</summary>
        static void LeTextoDaWeb(string device, string aluno, string esperado)
        {
            JObject j = Telefone("memo_class_text_getwebtext", device, aluno);
            Aceito(j);
            Assert.Equal(esperado, (string)j["DS_TEXTO_LIVRE"]);
        }

        static void Aceito(JObject j)
        {
            // DS_ERROR becomes the assertion message, so a refused call reports the server's own
            // reason.
            Assert.True((int)j["ID_ERROR"] == 0, (string)j["DS_ERROR"]);
        }

        [Fact]
        public void ThePhoneSendsTheTextThePageEditsAndSavesAndThePhoneReadsItBack()
        {
            var web = new Portal();
            Assert.Contains("aluno/Index", web.Get(""));
            string idcode = Pagina(web);
            // Reloading the page in the same session keeps the same code, so the phone can scan a
            // code that was shown earlier.
            Assert.Equal(idcode, Pagina(web));
            Assert.Equal(0, Validar(web, idcode));

            // Device and student "1" are the seeded student whose name and text "My family" the
            // loaded editor shows next.
            Aceito(Escanear("1", "1", Prefixo + idcode, "I have two brothers."));
            Assert.Equal(1, Validar(web, idcode));
            string texto = Html(web, "carregar_texto", "idcode", idcode);
            Assert.Contains("Ana Aluna", texto);
            Assert.Contains("My family", texto);
            Assert.Contains(">I have two brothers.</textarea>", texto);
            // keepalive_texto answers 1 while the edit is open, and it answers 0 for an unknown
            // code.
            Assert.Equal(1, (int)web.Json("aluno/keepalive_texto", "idcode", idcode)["keepalive"]);

            Assert.Contains("EDIÇÃO SALVA!", Html(web, "salva_texto", "idcode", idcode, "texto_ds", "I have two brothers and a sister."));
            LeTextoDaWeb("1", "1", "I have two brothers and a sister.");
            // Saving ends the code, and the next page load issues a fresh one.
            Assert.Equal(-1, Validar(web, idcode));
            Assert.NotEqual(idcode, Pagina(web));
        }

        [Fact]
        public void ACancelledEditionGivesThePhoneNoText()
        {
            var web = new Portal();
            string idcode = Pagina(web);
            Aceito(Escanear("2", "2", Prefixo + idcode, "My mother is a teacher."));
            Assert.Equal(1, Validar(web, idcode));
            Assert.Contains("Bruno Aluno", Html(web, "carregar_texto", "idcode", idcode));
            Assert.Contains("EDIÇÃO CANCELADA!", Html(web, "cancela_texto", "idcode", idcode));
            Assert.Equal(-1, Validar(web, idcode));
            // After a cancel, the phone is accepted but gets an empty text rather than the one it
            // sent.
            LeTextoDaWeb("2", "2", "");
        }

        [Fact]
        public void AWrongCodeIsRefusedOnEachPath()
        {
            var web = new Portal();
            string idcode = Pagina(web);
            // A wrong code is refused on every path, while the session's real code stays at 0 and
            // unused.
            Assert.Equal(-1, Validar(web, "outro"));
            Assert.Contains("CÓDIGO INVÁLIDO", Html(web, "carregar_texto", "idcode", "outro"));
            Assert.Equal(0, (int)web.Json("aluno/keepalive_texto", "idcode", "outro")["keepalive"]);
            Assert.Contains("EDIÇÃO CANCELADA!", Html(web, "cancela_texto", "idcode", "outro"));
            Assert.Contains("CÓDIGO INVÁLIDO", Html(web, "salva_texto", "idcode", "outro", "texto_ds", "x"));
            Assert.Equal(0, Validar(web, idcode));
            var semPagina = new Portal();
            // A second session without its own page cannot use another session's code.
            Assert.Equal(-1, Validar(semPagina, idcode));
            Assert.Contains("CÓDIGO INVÁLIDO", Html(semPagina, "carregar_texto", "idcode", idcode));

            // Without the prefix, or with a different leading part, the answer is "Código
            // inválido!". With the right prefix but an unknown code, it is "Código inválido ou já
            // usado!".
            Assert.Equal("Código inválido!", (string)Escanear("1", "1", idcode, "x")["DS_ERROR"]);
            Assert.Equal("Código inválido!", (string)Escanear("1", "1", "a;b;" + idcode, "x")["DS_ERROR"]);
            Assert.Equal("Código inválido ou já usado!", (string)Escanear("1", "1", Prefixo + "outro", "x")["DS_ERROR"]);
            // The first scan of a real code is accepted, and a second scan of the same code is
            // then refused as used, so each code takes one scan.
            Aceito(Escanear("1", "1", Prefixo + idcode, "x"));
            Assert.Equal("Código inválido ou já usado!", (string)Escanear("1", "1", Prefixo + idcode, "y")["DS_ERROR"]);
        }
    }
}
