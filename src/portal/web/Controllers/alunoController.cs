/*
 * Runs a student's sign-in by QR code and the text editing that follows it, tying each step to a
 * code held in the session. Index gets a code for the client's IP address, stores it in
 * Session["idcode"] and renders it as a QR image. The page then posts that code back to
 * validar_qrcode; once the lookup reports status 2, the student and text ids are copied into the
 * session. carregar_texto reads those session values to fill the editor. keepalive_texto,
 * cancela_texto and salva_texto act on the code only when the posted code matches the one in the
 * session.
 */
using QRCoder;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using fentera.entity;
using fentera.viewmodels;
using Microsoft.ApplicationInsights;
using ralvelin.plataforma.comum.models;
using System.Web.Script.Serialization;
using System.Configuration;

namespace fentera.portal.web.Controllers
{    
    public class alunoController : BaseController
    {
        /// <summary>
        /// One client per controller instance; it receives the exceptions caught by the actions and
        /// by writelog.
        /// </summary>
        TelemetryClient telemetry;

        public alunoController()
        {
            telemetry = new TelemetryClient();            
        }

        /// <summary>
        /// printa um log de arquivo ou trace
        /// </summary>
        /// <param name="name">nome de indentificação</param>
        /// <param name="log">dados para printar</param>
        private void writelog(string name, Object log)
        {
            // Logging must never break an action, so any failure while writing is only sent to
            // telemetry.
            try
            {
                JavaScriptSerializer jser = new JavaScriptSerializer();

                // With LOG_NIVEL set to "TUDO" each entry is appended to a file in the LOG_ERROR
                // folder, one file per day named from the local date; any other value sends the
                // entry to the trace listeners at error level.
                if (ConfigurationManager.AppSettings["LOG_NIVEL"] == "TUDO")
                {
                    // The append flag keeps earlier entries of the same day in the file.
                    using (StreamWriter writer = new StreamWriter(ConfigurationManager.AppSettings["LOG_ERROR"] + "\\logaluno_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                    {
                        writer.WriteLine(DateTime.Now.ToString("HH:mm") + ": [" + name + "]");
                        writer.WriteLine(jser.Serialize(log));
                        writer.WriteLine("");
                    }
                }
                else
                {
                    System.Diagnostics.Trace.TraceError("[ " + name + " ]");
                    System.Diagnostics.Trace.TraceError(jser.Serialize(log));
                }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Página de index do aluno
        /// </summary>
        /// <returns>página de aluno</returns>
        public ActionResult RedirectToIndex()
        {

            return View();


        }

        /// <summary>
        /// Página de index do aluno
        /// </summary>
        /// <returns>página de aluno</returns>
        public ActionResult Index()
        {
            // A URL with a trailing slash is redirected to the URL that routing builds for this
            // action, so the page is always served from one address form.
            if (Request.Url.ToString().EndsWith("/"))
            {
                return RedirectToAction("Index");
            }
            
            // Clearing the model state makes the view render the values set on the model here
            // rather than any posted ones.
            ModelState.Clear();

            _login_anonymous();

            writelog("Index", new { ip = Request.UserHostAddress });
                  
            alunoViewModels model = new fentera.viewmodels.alunoViewModels();

            try
            {
                //busca o idcode não modificável para o login atual
                model.idcode = WISEObjetos.memo_class.getUUIDCode(Request.UserHostAddress);
                // Every later action compares the posted code with this session value.
                Session.Add("idcode", model.idcode);

                // The QR payload is a fixed text, a semicolon, then the code; error correction
                // level Q is used and each module is drawn 20 pixels wide.
                using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode("MEMO CLASS YOUR ACCESS. ;" + model.idcode, QRCodeGenerator.ECCLevel.Q))
                using (QRCode qrCode = new QRCode(qrCodeData))
                using (Bitmap qrCodeImage = qrCode.GetGraphic(20))
                using (MemoryStream MyMemoryStream = new MemoryStream())
                {
                    qrCodeImage.Save(MyMemoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    // The bitmap is sent as a base64 string so the view can embed it directly.
                    model.qrcode = Convert.ToBase64String(MyMemoryStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                // On failure the view is still rendered, with the code and image left unset.
                telemetry.TrackException(ex);
            }


            return View(model);
        }

        [HttpPost]
        public JsonResult validar_qrcode(alunoViewModels model)
        {
            ModelState.Clear();
            _login_anonymous();

            // A missing session value becomes an empty string, so a stale or expired session
            // answers -1 instead of throwing.
            if (Convert.ToString(Session["idcode"]) != model.idcode)
            {
                return Json(new { isworking = -1 }, JsonRequestBehavior.AllowGet);
            }

            // The sign-in row is looked up by both the client's IP address and the code.
            tb_seg_sessao_aluno seg_sessao_aluno = WISEObjetos.memo_class.seg_sessao_aluno(Request.UserHostAddress, model.idcode);

            // Status 2 copies the student id, origin id and text into the session; carregar_texto
            // relies on these three keys.
            if (seg_sessao_aluno.ID_SITUACAO == 2)
            {                
                Session.Add("aluno_id", seg_sessao_aluno.ID_ALUNO);
                Session.Add("texto_id", seg_sessao_aluno.ID_ORIGEM);
                Session.Add("texto_ds", seg_sessao_aluno.DS_TEXTO);

                return Json(new { isworking = 1 }, JsonRequestBehavior.AllowGet);
            }

            // Status 1 answers 0, and any other status answers -1.
            if (seg_sessao_aluno.ID_SITUACAO == 1)
            {
                return Json(new { isworking = 0 }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { isworking = -1 }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public PartialViewResult carregar_texto(alunoViewModels model)
        {
            ModelState.Clear();

            _login_anonymous();

            writelog("carregar_texto", new { ip = Request.UserHostAddress, idcode = model.idcode });
            
            if (Convert.ToString(Session["idcode"]) != model.idcode)
            {
                ViewBag.message = "CÓDIGO INVÁLIDO";
                ViewBag.nobutton = "nobutton";
                return PartialView("Error", model);
            }

            try
            {
                //excessão: edição foi a acao após o login
                tb_seg_sessao_aluno seg_sessao_aluno = WISEObjetos.memo_class.seg_sessao_aluno(Request.UserHostAddress, model.idcode);

                // The model is filled only when TP_ORIGEM is 1 and ID_SITUACAO is 3; otherwise the
                // editor view gets the posted model unchanged.
                if (seg_sessao_aluno.TP_ORIGEM == 1 && seg_sessao_aluno.ID_SITUACAO == 3)
                {
                    // só para mostrar o nome
                    model.aluno = WISEObjetos.aluno.listar(Convert.ToInt64(Session["aluno_id"]));
                    // The entity, filtered by student and text id, returns its first match, which
                    // supplies the title.
                    tb_memo_textos_aluno memo = new tb_memo_textos_aluno
                    {
                        ID_ALUNO = Convert.ToInt64(Session["aluno_id"]),
                        ID_MEMO_TEXTO = Convert.ToInt64(Session["texto_id"])
                    }.getFirst();

                    // The text body comes from the session copy made in validar_qrcode, not from
                    // the row just read.
                    model.texto_ds = Session["texto_ds"].ToString();
                    model.titulo = memo.DS_TITULO;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including missing session keys, shows the error view with the
                // buttons hidden.
                telemetry.TrackException(ex);
                ViewBag.message = "TEXTO NÃO CARREGADO!";
                ViewBag.nobutton = "nobutton";
                return PartialView("Error", model);
            }


            return PartialView("carregar_texto", model);
        }

        [HttpPost]
        public JsonResult keepalive_texto(alunoViewModels model)
        {
            ModelState.Clear();

            _login_anonymous();
            writelog("keepalive_texto", new { ip = Request.UserHostAddress, idcode = model.idcode });

            // A mismatched code answers 0 and does not refresh the sign-in.
            if (Convert.ToString(Session["idcode"]) != model.idcode)
            {
                return Json(new { keepalive = 0 }, JsonRequestBehavior.AllowGet);
            }

            WISEObjetos.memo_class.keepalive(model.idcode);

            return Json(new { keepalive = 1 }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public PartialViewResult cancela_texto(alunoViewModels model)
        {
            ModelState.Clear();

            _login_anonymous();
            writelog("cancela_texto", new { ip = Request.UserHostAddress, idcode = model.idcode });


            // se não for o mesmo, é erro, mas como vai voltar a página inicial não se importa
            if (Convert.ToString(Session["idcode"]) == model.idcode)
            {
                WISEObjetos.memo_class.cancelaSessaoAluno(model.idcode);
            }

            // The cancel message is shown whether or not the codes matched.
            ViewBag.message = "EDIÇÃO CANCELADA!";
            ViewBag.nobutton = "nobutton";
            return PartialView("Error", model);
        }

        [HttpPost]
        public PartialViewResult salva_texto(alunoViewModels model)
        {
            ModelState.Clear();

            _login_anonymous();
            writelog("salva_texto", new { ip = Request.UserHostAddress, idcode = model.idcode, texto_ds = model.texto_ds });

            try
            {
                // se não for o mesmo, é erro: nada é salvo e a página diz que o código é inválido
                if (Convert.ToString(Session["idcode"]) == model.idcode)
                {
                    //a sessão tem os valores reais, mandar
                    WISEObjetos.memo_class.salvaTextoAluno(model.idcode, model.texto_ds);
                    ViewBag.message = "EDIÇÃO SALVA!";
                }
                else
                    ViewBag.message = "CÓDIGO INVÁLIDO";

                ViewBag.nobutton = "nobutton";
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
                // An exception while saving replaces whatever message was set earlier.
                ViewBag.message = "EDIÇÃO NÃO SALVA!";
                ViewBag.nobutton = "nobutton";
            }

            return PartialView("Error", model);
        }
    }
}
