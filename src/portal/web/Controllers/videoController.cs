/*
 * Serves the video area: it builds the form models, uploads videos and PNG thumbnails to S3, saves
 * their records through proc_addvideofiles, and lists, shows, deletes and publishes videos. Most
 * actions first call ValidaSessao with Cadastro and Consultar, then read the user and domain from
 * seg_sessao. Upload and update stream the posted file through AsyncUploadFile, store the
 * thumbnail through AWSSDK, run the procedure and finish by returning the rendered list from
 * video_listar. Upload progress is written by a static event handler into the static
 * processStatus, which current_progress returns for polling, so one value is shared by every
 * request. Most actions catch exceptions, send them to Application Insights and still render a
 * view.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Microsoft.ApplicationInsights;
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using fentera.entity;
using fentera.viewmodels;
using fentera.portal.Controllers;
using System.Text;

namespace fentera.portal.web.Controllers
{
    public class videoController : BaseController
    {
        /// <summary>
        /// Static settings are read from AppSettings once, when the type is initialised; S3url
        /// below is read again for each controller instance.
        /// </summary>
        private static string videoBucketName = ConfigurationManager.AppSettings["videoBucketName"];
        private static string videoAwsAccessKeyId = ConfigurationManager.AppSettings["videoAwsAccessKeyId"];
        private static string videoAwsSecretAccessKey = ConfigurationManager.AppSettings["videoAwsSecretAccessKey"];
        private static string presignedURLDuration = ConfigurationManager.AppSettings["presignedURLDuration"];
        private string S3url = ConfigurationManager.AppSettings["S3Endpoint"];
        private static RegionEndpoint videoBucketRegion = RegionEndpoint.SAEast1;
        private const string s3DirectoryName = "video";
        /// <summary>
        /// Replaced with a new client on every AsyncUploadFile call.
        /// </summary>
        private static IAmazonS3 s3Client;
        /// <summary>
        /// Percentage text from "0" to "100", shared by all users and uploads at once.
        /// </summary>
        private static string processStatus = "0";
        TelemetryClient telemetry;

        public videoController()
        {
            telemetry = new TelemetryClient();
        }

        // GET: video
        public ActionResult Index()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Video_upload()
        {
              ModelState.Clear();
             
            // This call sits before the try, so anything it throws is not caught here.
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "Video_upload", null);
            videoViewModels model = new videoViewModels();
            try
            {
                // A missing session user or domain falls back to 1.
                model.ProfessorId = seg_sessao.ID_USUARIO ?? 1;
                model.DominioId = seg_sessao.ID_DOMINIO ?? 1; 
                model.listNivel = WISEObjetos.aluno.selectlistAccess("NIVEL2");
                // The first level in the list decides which classes are shown at first; an empty
                // level list throws here, the exception is tracked and the view gets a model
                // without classes.
                int firstItemid = Convert.ToInt32(model.listNivel[0].value);
                model.listTurma = WISEObjetos.aluno.turmaListNivelwise(firstItemid);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }            
            return View(model);
        }
        [HttpGet]
        public ActionResult turmaListByNivelId(int nivelId)
        {
         
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "turmaListByNivelId", null);
            WISESelect model = new WISESelect();
            try
            {
                model = WISEObjetos.aluno.turmaListNivelwise(nivelId);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }          
            // MVC refuses to return JSON to a GET unless AllowGet is given.
            return Json(model, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult VideoUpload1(FormCollection collection)
        {
            addvideoModel video = new addvideoModel
            {
                title = collection["video.title"],
                description = collection["video.description"]
            };
            byte[] byteArray = Encoding.ASCII.GetBytes(collection["filePath"]);
            
            video.videoFile = new MemoryStream(byteArray);
            video.videoName = collection["fileName"];

            return video_listar();
        }
        [HttpPost]
        public async Task<ActionResult> VideoUpload(string dsTitulo, string dsDiscription,
                                                    string idTurma, int idNivel, string duration,long idProfessor,int idDominio
                                                    ,string thumbnail)
        {    
                // There is no try in this action, so a failed upload or procedure call escapes to
                // the caller and no record is saved.
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "VideoUpload", null);
                if (Request.Files.Count > 0)
                {
                    HttpPostedFileBase uploadedFile = Request.Files[0];
                    
                    if (uploadedFile.ContentLength > 0)
                    {
                    // Resets the shared progress so polling starts from 0 for this upload.
                    processStatus = "0";
                    string thumbnailFilename = "";
                        Stream filestream = uploadedFile.InputStream;
                        string fileName = Path.GetFileName(uploadedFile.FileName);
                        // Order matters: the video goes first, then the thumbnail, then the
                        // database record that names both.
                        await AsyncUploadFile(s3DirectoryName, fileName, filestream);

                        // The thumbnail key is the video name with its extension replaced by .png;
                        // when S3url ends in a separator, "aula.mp4" gives "aula.png".
                        thumbnailFilename = System.IO.Path.GetFileNameWithoutExtension(S3url + fileName) + ".png";
                        await AWSSDK.UploadFileAsync(s3DirectoryName, thumbnailFilename, thumbnail);
                   
                        proc_addvideofiles p = new proc_addvideofiles();
                        // Id 0 is passed for a new video; update_video_detail passes the existing
                        // id to the same procedure.
                        p.id = 0;
                            p.TITLE = dsTitulo;
                            p.DESCRIPTION = dsDiscription;
                            p.ACCESS_LEVEL = idNivel;
                            p.ACCESS_ClASS = idTurma;
                            p.MEDIA_NAME = fileName;
                            p.THUMBNAIL = thumbnailFilename;
                            p.DURATION = duration;
                            // The posted idProfessor fills the user, teacher and creator fields,
                            // not the session user.
                            p.ID_USER = idProfessor;
                            p.ID_TEACHER = idProfessor;
                            p.ID_DOMINIO = idDominio;
                            p.CREATED_BY = idProfessor;
                            p.Execute();
                        
                  
                        // Put back to "0" once the record is saved, so a later poll does not show
                        // 100.
                        processStatus = "0";
                    }
                }

                // The list is returned even when no file or an empty file was posted.
                return video_listar();
        }

        [HttpPost]
        public PartialViewResult video_detail(int id)
        {          
            ModelState.Clear();          
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "Video_upload", null);
            videoViewModels model = new videoViewModels();
            try
            {
                model.listNivel = WISEObjetos.aluno.selectlistAccess("NIVEL2");
                tb_video_recordings video = WISEObjetos.video.detail(id);
                // The class list is built for the stored level, with 0 used when the level is
                // null; if detail returns no video, the exception is tracked and a partial model
                // is shown.
                model.listTurma = WISEObjetos.aluno.turmaListNivelwise(video.ACCESS_LEVEL ?? 0);
                model.video = new addVideoModel
                {
                    id = video.ID_VIDEO_RECORDING ?? 0,
                    title = video.TITLE,
                    description = video.DESCRIPTION,
                    idNevel = video.ACCESS_LEVEL ?? 0,
                    idTurmaList = video.ID_TURMA_LIST,
                    filePath = AWSSDK.GeneratePreSignedURL(video.MEDIA_NAME),
                    filename = video.MEDIA_NAME
                };
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }         
            return PartialView("video_detail", model);
        }
        [HttpPost]
        public async Task<ActionResult> update_video_detail(int id, string dsTitulo, string dsDiscription,
                                                    string idTurma, int idNivel, string duration
                                                    , string thumbnail,string fileName)
        {
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "update_video_detail", null);
                string  thumbnailFilename = "";

                // Only when a new non-empty file is posted are the video and thumbnail replaced;
                // otherwise the posted fileName is kept.
                if (Request.Files.Count > 0)
                {
                    HttpPostedFileBase uploadedFile = Request.Files[0];
                    
                    if (uploadedFile.ContentLength > 0)
                    {
                        processStatus = "0";
                        Stream filestream = uploadedFile.InputStream;
                        fileName = Path.GetFileName(uploadedFile.FileName);
                        await AsyncUploadFile(s3DirectoryName, fileName, filestream);
                        thumbnailFilename = System.IO.Path.GetFileNameWithoutExtension(uploadedFile.FileName) + ".png";
                        await AWSSDK.UploadFileAsync(s3DirectoryName, thumbnailFilename, thumbnail);

                    }
                }
                // Unlike VideoUpload, the owner fields here come from the session, with 1 as the
                // fallback.
                long iduser = seg_sessao.ID_USUARIO ?? 1;
                long iddominio = seg_sessao.ID_DOMINIO ?? 1;
                // Removes the endpoint prefix when the client sends a full address, so S3url +
                // "aula.mp4" becomes "aula.mp4"; a null fileName throws here and the update is
                // skipped and tracked.
                fileName = fileName.Replace(S3url, "");
                // With no new upload, the thumbnail name is derived from the kept media name, e.g.
                // "aula.mp4" gives "aula.png".
                thumbnailFilename = String.IsNullOrEmpty(thumbnailFilename) ?  System.IO.Path.GetFileNameWithoutExtension(fileName) + ".png" : thumbnailFilename;

                proc_addvideofiles p = new proc_addvideofiles();
                p.id = id;
                p.TITLE = dsTitulo;
                p.DESCRIPTION = dsDiscription;
                p.ACCESS_LEVEL = idNivel;
                p.ACCESS_ClASS = idTurma;
                p.MEDIA_NAME = fileName;
                p.THUMBNAIL = thumbnailFilename;
                p.DURATION = duration;
                p.ID_USER = iduser;
                p.ID_TEACHER = iduser;
                p.ID_DOMINIO = iddominio;
                p.CREATED_BY = iduser;
                p.Execute();
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return video_listar();
        }
        [HttpPost]
        public PartialViewResult video_listar()
        {
            
            ModelState.Clear();
            
            VideoListModel model = new VideoListModel();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "video_listar", null);
                // Passed to listar as the paging quantity before the real paging comes back from
                // the result.
                model.paginacao.quantidade = 0;
                // For domain 3 the list is narrowed to the session user's id (0 if missing); any
                // other domain passes 0.
                model.video.id_professor = seg_sessao.ID_DOMINIO == 3 ? (seg_sessao.ID_USUARIO ?? 0) : 0;
                WISELista<Video> Lista = WISEObjetos.video.listar(model.video, model.paginacao.quantidade, model.video.orderBy);
                model.videos = Lista.list;
                model.paginacao = Lista.paginacao;
                model.listOrdenacao = Lista.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }             
            return PartialView("video_listar", model);
        }
        [HttpPost]
        public PartialViewResult video_listarpartial(VideoListModel model)
        {                    
            ModelState.Clear();
            try
            {
                // The posted model carries paging and ordering, so the re-listed page keeps the
                // client's position and sort.
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "video_listarpartial", model);
                model.video.id_professor = seg_sessao.ID_DOMINIO == 3? (seg_sessao.ID_USUARIO ?? 0):0;
                WISELista<Video> Lista = WISEObjetos.video.listar(model.video, model.paginacao.quantidade, model.video.orderBy);
                model.videos = Lista.list;
                model.paginacao = Lista.paginacao;
                model.listOrdenacao = Lista.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            } 
            return PartialView("video_listarpartial", model);
        }
        [HttpPost]
        public ActionResult delete_video(VideoListModel model)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "video_listarpartial", model);
            // The record is removed first and returns the S3 object name; only the storage delete
            // below is guarded, so a failure here escapes the action.
            string s3Filename = WISEObjetos.video.delete(model.video.videoRecordingId);
            try
            {
                AWSSDK.Delete(s3Filename);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
            // Re-lists with the posted model so paging and order stay as the client sent them.
            return video_listarpartial(model);
        }
        [HttpPost]
        public ActionResult publish_unpublish_video(VideoListModel model)
        {
            ModelState.Clear();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "publish_unpublish_video", model);
                // The session user is recorded as the one who changed the state, with 0 if it is
                // missing.
                WISEObjetos.video.publish_unpublish(model.video.videoRecordingId, seg_sessao.ID_USUARIO ?? 0, model.video.is_publish);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }         
            return video_listarpartial(model);
        }
        public ContentResult current_progress()
        {
            // no-cache stops browsers and proxies from reusing an old percentage between polls.
            ControllerContext.HttpContext.Response.AddHeader("cache-control", "no-cache");
            return Content(processStatus);
        }

        private static void uploadRequest_UploadProgressEvent(object sender, UploadProgressArgs e)
        {
            // Worked example: 2,500,000 of 10,000,000 bytes gives 0.25 × 100 = 25, formatted as
            // "25"; format "0" rounds to whole numbers.
            processStatus = (100 * (Convert.ToDecimal(e.TransferredBytes) / Convert.ToDecimal(e.TotalBytes))).ToString("0");
        }
        public async static Task AsyncUploadFile(string folderName, string fileName, Stream filestream)
        {
            
            try
            {
                // The client targets the configured S3Endpoint with path-style addressing, so the
                // bucket goes in the URL path and not in the host name.
                s3Client = new AmazonS3Client(videoAwsAccessKeyId, videoAwsSecretAccessKey, new AmazonS3Config { ServiceURL = ConfigurationManager.AppSettings["S3Endpoint"], ForcePathStyle = true, SignatureVersion = "2" });
                // Only the folder name is escaped; for folder "video" and file "aula.mp4" the key
                // is "video/aula.mp4".
                string filepath = Uri.EscapeUriString(folderName) + "/" + fileName;
                var fileTransferUtility = new TransferUtility(s3Client);

               
                // Stored as Standard-Infrequent Access with a private ACL, so the object can only
                // be reached with signed requests.
                var uploadRequest = new TransferUtilityUploadRequest
                {
                    BucketName = videoBucketName,
                    InputStream = filestream,
                    StorageClass = S3StorageClass.StandardInfrequentAccess,
                    PartSize = 10291456,
                    Key = filepath,
                    CannedACL = S3CannedACL.Private
                };
                //tracks upload progress on the event
                uploadRequest.UploadProgressEvent += new EventHandler<UploadProgressArgs>(uploadRequest_UploadProgressEvent);
                 // The progress handler is attached before the upload starts, so processStatus
                 // rises while this await runs.
                 await fileTransferUtility.UploadAsync(uploadRequest);
            }
            catch (AmazonS3Exception e)
            {
                // Logs to the console and rethrows; VideoUpload lets the exception escape, while
                // update_video_detail catches and tracks it.
                Console.WriteLine("Error encountered on server. Message:'{0}' when writing an object", e.Message);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is handled the same way: logged, then rethrown with its
                // original stack.
                Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
                throw;
            }
        }

    }
}
