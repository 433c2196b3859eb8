/*
 * Portal wraps one HttpClient with its own cookie container, so each instance acts as a separate
 * browser or phone session against the running portal. Redirects are not followed, so a test sees
 * the redirect answer itself. Send turns alternating name and value strings into a form body for
 * POST. Post, Get and Json read bodies synchronously. PostArquivo sends multipart with a file.
 * Entrar and Admin sign the session in through acesso/login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace fentera.tests
{
    /// <summary>A browser's or the phone's requests to the portal that the test command started (PORTAL_URL).</summary>
    class Portal
    {
        /// <summary>
        /// The address is read once, when the class is first used, and falls back to a local port
        /// when PORTAL_URL is unset.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("PORTAL_URL") ?? "http://127.0.0.1:18080/";
        readonly HttpClient client;

        public Portal()
        {
            // Cookies persist per instance, and a 3xx answer is returned as-is instead of being
            // followed.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = new Uri(Url),
                Timeout = TimeSpan.FromMinutes(3)
            };
        }

        public HttpResponseMessage Send(HttpMethod method, string path, params string[] campos)
        {
            var request = new HttpRequestMessage(method, path);
            // The fields pair up as name, value. Length / 2 rounds down, so an odd trailing name
            // is dropped, and a GET sends no fields.
            if (method == HttpMethod.Post)
                request.Content = new FormUrlEncodedContent(Enumerable.Range(0, campos.Length / 2)
                    .Select(i => new KeyValuePair<string, string>(campos[2 * i], campos[2 * i + 1])));
            // Result blocks until the answer arrives, which keeps the tests synchronous.
            return client.SendAsync(request).Result;
        }

        public string Post(string path, params string[] campos)
        {
            return Send(HttpMethod.Post, path, campos).Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts a form with a file, as multipart/form-data.</summary>
        public string PostArquivo(string path, string nomeArquivo, byte[] conteudo, params string[] campos)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < campos.Length; i += 2)
                form.Add(new StringContent(campos[i + 1]), campos[i]);
            // The file always goes under the form field name "arquivo", after the text fields.
            form.Add(new ByteArrayContent(conteudo), "arquivo", nomeArquivo);
            return client.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
        }

        public string Get(string path)
        {
            return Send(HttpMethod.Get, path).Content.ReadAsStringAsync().Result;
        }

        public JObject Json(string path, params string[] campos)
        {
            return JObject.Parse(Post(path, campos));
        }

        /// <summary>Signs in through acesso/login and answers its msg (empty on success).</summary>
        public string Entrar(string dominio, string login, string senha)
        {
            return (string)Json("acesso/login", "FL_DOMINIO", dominio, "DS_LOGIN", login, "DS_SENHA", senha)["msg"];
        }

        public static Portal Admin()
        {
            var p = new Portal();
            // The sign-in message is not checked here, so a failed admin login shows up only in
            // later assertions.
            p.Entrar("1", "admin", "admin");
            return p;
        }
    }
}
