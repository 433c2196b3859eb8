/*
 * Videos are uploaded as multipart through Portal.PostArquivo, and the upload answers with the
 * video list HTML. Id scans that list for the entry's numeric id by title. The detail page holds a
 * direct address to the stored object. Endereco extracts the address, and the tests read it with a
 * client that has no portal cookies, before and after deletion. Other tests cover the upload
 * form's level and class lists, detail updates, publishing, and per-teacher list filtering.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace fentera.tests
{
    /// <summary>Videos: uploaded to s3rver, listed, detailed with a presigned address, published and deleted.</summary>
    public class VideoTests
    {
        static string Enviar(Portal p, string titulo, string professor, string arquivo)
        {
            // The file body is derived from the title, so the read-back check can confirm that the
            // right object was stored.
            return p.PostArquivo("video/VideoUpload", arquivo, Encoding.ASCII.GetBytes("conteudo de " + titulo),
                "dsTitulo", titulo, "dsDiscription", "Descrição", "idTurma", "101", "idNivel", "1", "duration", "00:10",
                "idProfessor", professor, "idDominio", "1", "thumbnail", "data:image/png;base64,iVBORw0KGgo=");
        }

        static string Id(string lista, string titulo)
        {
            // The title goes into the pattern unescaped, which works for these titles because they
            // hold no regex characters. A title that is not listed yields "".
            return Regex.Match(lista, "data-params=\"id=(\\d+)\"[^>]*>" + titulo + "<").Groups[1].Value;
        }

        static string Endereco(string detalhe)
        {
            // The href is HTML-encoded in the page, so ampersands in the address's query string
            // must be decoded before the address is used.
            return WebUtility.HtmlDecode(Regex.Match(detalhe, "<a href=\"([^\"]+)\" target").Groups[1].Value);
        }

        [Fact]
        public void AnUploadedVideoIsListedAndItsFileReadsBackFromS3()
        {
            var p = Portal.Admin();
            string lista = Enviar(p, "Aula gravada", "1", "aula1.mp4");
            string id = Id(lista, "Aula gravada");
            Assert.NotEqual("", id);
            string detalhe = p.Post("video/video_detail", "id", id);
            Assert.Contains("aula1.mp4", detalhe);
            // The detail form preselects the uploaded level 1.
            Assert.Contains("value=\"1\" selected", detalhe);
            // The address is fetched without the portal session, so it must work on its own.
            Assert.Equal("conteudo de Aula gravada", new WebClient().DownloadString(Endereco(detalhe)));
            // The upload is tried from a session that has not signed in, and the admin's list must
            // not show it.
            Enviar(new Portal(), "Aula sem entrar", "1", "aula0.mp4");
            Assert.DoesNotContain("Aula sem entrar", p.Post("video/video_listar"));
        }

        [Fact]
        public void TheUploadFormListsLevelsAndTheClassesOfALevel()
        {
            var p = Portal.Admin();
            string form = p.Post("video/Video_upload");
            Assert.Contains("name=\"idNivel\"", form);
            Assert.Contains(">Turma A<", form);
            // This endpoint answers JSON entries with a text field for each class of the level.
            // Level 2 yields only the second class.
            string turmas = p.Get("video/turmaListByNivelId?nivelId=2");
            Assert.Contains("\"text\":\"Turma B\"", turmas);
            Assert.DoesNotContain("Turma A", turmas);
            Assert.Contains("<nav>", p.Get("video/Index"));
            // The progress endpoint answers a bare number.
            Assert.Matches("^\\d+$", p.Get("video/current_progress"));
        }

        [Fact]
        public void ADetailIsUpdatedAndAVideoIsPublishedThenUnpublished()
        {
            var p = Portal.Admin();
            string id = Id(Enviar(p, "Aula antiga", "1", "aula2.mp4"), "Aula antiga");
            // The update changes the title, class and level, and it answers the list, where the
            // same id now carries the new title.
            string lista = p.Post("video/update_video_detail", "id", id, "dsTitulo", "Aula nova", "dsDiscription", "d",
                "idTurma", "102", "idNivel", "2", "duration", "00:20", "thumbnail", "", "fileName", "aula2.mp4");
            Assert.Equal(id, Id(lista, "Aula nova"));
            Assert.Contains("value=\"2\" selected", p.Post("video/video_detail", "id", id));
            // The publish toggle returns the list, which offers unpublishing only while the video
            // is published.
            Assert.Contains(">Despublicar<", p.Post("video/publish_unpublish_video", "video.videoRecordingId", id, "video.is_publish", "true"));
            Assert.DoesNotContain(">Despublicar<", p.Post("video/publish_unpublish_video", "video.videoRecordingId", id, "video.is_publish", "false"));
            Assert.Contains("Aula nova", p.Post("video/VideoUpload1", "video.title", "x", "filePath", "x", "fileName", "x"));
        }

        [Fact]
        public void ADeletedVideosRecordAndObjectAreGone()
        {
            var p = Portal.Admin();
            string id = Id(Enviar(p, "Aula apagada", "1", "aula3.mp4"), "Aula apagada");
            string endereco = Endereco(p.Post("video/video_detail", "id", id));
            string lista = p.Post("video/delete_video", "video.videoRecordingId", id);
            Assert.DoesNotContain("Aula apagada", lista);
            // After deletion, the stored object's earlier address answers 404.
            var r = new HttpClient().GetAsync(endereco).Result;
            Assert.Equal(HttpStatusCode.NotFound, r.StatusCode);
        }

        [Fact]
        public void ATeachersListHoldsOnlyItsOwnVideos()
        {
            var admin = Portal.Admin();
            Enviar(admin, "Aula da escola", "1", "aula4.mp4");
            var professor = new Portal();
            Assert.Equal("", professor.Entrar("3", "1", "prof"));
            Enviar(professor, "Aula da professora", "3", "aula5.mp4");
            string lista = professor.Post("video/video_listar");
            Assert.Contains("Aula da professora", lista);
            Assert.DoesNotContain("Aula da escola", lista);
            // The teacher's own list holds only their videos, while the administrator's partial
            // list, ordered by title, includes the teacher's video too.
            Assert.Contains("Aula da professora", admin.Post("video/video_listarpartial", "video.orderBy", "v.TITLE"));
        }
    }
}
