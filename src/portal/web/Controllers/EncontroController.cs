/*
 * Lists, shows, saves and deletes meeting records and keeps each one in step with a Zoom meeting
 * through Zoom's REST API. The list and detail actions check the session, fill a view model from
 * WISEObjetos and render a partial view; their errors are logged to Application Insights and the
 * view still renders. Saving first creates or patches the Zoom meeting, then turns Zoom's reply
 * into a ZoomEncontro carrying class and occurrence tables, which WISEObjetos.encontro.salvar
 * stores, and then re-renders the detail. Deleting removes the Zoom meeting before the local
 * record. Each Zoom operation signs a fresh short-lived JWT from app settings.
 */
using System;
using System.Web.Mvc;
using fentera.entity;
using fentera.viewmodels;
using fentera.services;
using System.Configuration;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Linq;
using RestSharp;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using System.Data;

namespace fentera.portal.web.Controllers
{
    public class EncontroController : BaseController
    {
        /// <summary>
        /// Created per controller instance; the catch blocks use it to record exceptions before
        /// rendering or rethrowing.
        /// </summary>
        private TelemetryClient telemetry;
        public EncontroController()
        {
            telemetry = new TelemetryClient();
        }
        [HttpPost]
        public PartialViewResult encontro_listar()
        {
            // Clearing ModelState makes the HTML helpers render the values set on the model below
            // rather than any posted values.
            ModelState.Clear();
            EncontroListModel model = new EncontroListModel();
            try
            {
                // Any exception in this try, including one from this check, is only logged, so the
                // view renders with whatever the model holds at that point.
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "encontro_listar", null);
                // The first load always passes zero as the quantity to listar; the partial action
                // below passes whatever the posted model carries.
                model.paginacao.quantidade = 0;
                // In domain 3 the list is filtered to the session user as professor, e.g. user 42
                // gives id_professor 42 (a null user id gives 0); every other domain gets 0.
                model.encontro.id_professor = seg_sessao.ID_DOMINIO == 3 ? seg_sessao.ID_USUARIO ?? 0 : 0; 
                WISELista<fentera.entity.Encontro> lst = WISEObjetos.encontro.listar(model.encontro, model.paginacao.quantidade);
                model.encontros = lst.list;
                // The paging and ordering returned by listar replace the model's own, so the view
                // shows what the query actually used.
                model.paginacao = lst.paginacao;
                model.listOrdenacao = lst.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
            return PartialView("encontro_listar", model);
        }
        [HttpPost]
        public PartialViewResult encontro_listarpartial(EncontroListModel model)
        {
            ModelState.Clear();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "encontro_listarpartial", model);
                // The server overwrites any posted id_professor, so the filter always follows the
                // session's domain and user, as in the first load.
                model.encontro.id_professor = seg_sessao.ID_DOMINIO == 3 ? seg_sessao.ID_USUARIO ?? 0 : 0; 
                WISELista<Encontro> lst = WISEObjetos.encontro.listar(model.encontro, model.paginacao.quantidade);
                model.encontros = lst.list;
                model.paginacao = lst.paginacao;
                model.listOrdenacao = lst.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
            return PartialView("encontro_listarpartial", model);
        }
        [HttpPost]
        public ActionResult delete_encontro(EncontroListModel model)
        {
            ModelState.Clear();
            try
            {
                // Needs the Alterar permission and is logged under the partial list's name; unlike
                // the list actions, the catch rethrows, so a failed delete surfaces as an error
                // instead of a reloaded list.
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "encontro_listarpartial", model);
                // The Zoom meeting is removed first, using the id_zoom read from the stored
                // record; if that call throws, the local delete never runs and the record stays. A
                // null id_encontro makes .Value throw.
                delete_meeting(WISEObjetos.encontro.encontro_detalhe(model.encontro.id_encontro.Value).id_zoom);
                WISEObjetos.encontro.delete_encontro(model.encontro.id_encontro);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
                throw;
            }
            // Re-renders the list with the same posted model, so its filter and paging carry over
            // after the delete.
            return encontro_listarpartial(model);
        }
        [HttpPost]
        public PartialViewResult encontro_detalhe(long? id)
        {
            ModelState.Clear();
            EncontroDetalheModel model = new EncontroDetalheModel();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "encontro_detalhe", new { id });
                // A null, zero or negative id means a new record: only the class list is set, to
                // an empty select, and model.encontro stays as the model constructs it.
                if (id != null && id > 0)
                {
                    model.encontro = WISEObjetos.encontro.encontro_detalhe(id.Value);
                    // Classes offered are those of the stored meeting's level.
                    model.list_turma = WISEObjetos.aluno.turmaListNivelwise(model.encontro.id_nivel);
                }
                else
                {
                    model.list_turma = new WISESelect();
                }

                // The domain always comes from the session; if ID_DOMINIO is null, .Value throws
                // and the catch leaves the select lists below unfilled.
                model.encontro.id_dominio = (int)seg_sessao.ID_DOMINIO.Value;
                model.list_nivel = WISEObjetos.aluno.selectlistAccess("NIVEL2");
                model.list_recurrence = WISEObjetos.encontro.selectlist_recurrence();
                model.list_timezone = WISEObjetos.encontro.selectlist_timezone();
                model.list_professor = WISEObjetos.encontro.selectlist_professor();
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
            return PartialView("encontro_detalhe", model);
        }
        [HttpPost]
        public PartialViewResult encontro_salvar(EncontroDetalhe model)
        {
            // Called outside any try, so whatever this check throws reaches the caller; a null
            // id_encontro is checked as Incluir, anything else as Alterar.
            ValidaSessao(PERMISSAO.Cadastro
                , (model.id_encontro == null ? ACAO.Incluir : ACAO.Alterar)
                , "encontro_salvar"
                , model);

            ModelState.Clear();
            var email = "";
            // Creator and domain come from the session, not from the post; in domain 3 the session
            // user also becomes id_usuario, so such users always save meetings as themselves,
            // while other domains keep the posted id_usuario.
            model.id_criar = Convert.ToInt64(seg_sessao.ID_USUARIO);
            model.id_dominio = Convert.ToInt32(seg_sessao.ID_DOMINIO);
            if (model.id_dominio == 3)
            {
                model.id_usuario = Convert.ToInt64(seg_sessao.ID_USUARIO);
            }
            // The professor record supplies the id stored on the meeting and the email used to
            // find the Zoom account when creating.
            var professor = WISEObjetos.encontro.professor_detalhe(model.id_usuario);
            model.id_professor = professor.id_professor;
            email = professor.ds_email;


            var zoomEncontro = new ZoomEncontro();
            // A positive id means an existing meeting, which is patched on Zoom; null or zero
            // fails this test (a lifted comparison with null is false), is set to 0 and creates a
            // new meeting.
            if (model.id_encontro > 0)
            {
                zoomEncontro = UpdateMeeting(model);
            }
            else
            {
                model.id_encontro = 0;
                zoomEncontro = CreateMeeting(model, email);
            }

            // For a new meeting the id returned by salvar is shown; for an existing one the posted
            // id is kept instead.
            var Id = WISEObjetos.encontro.salvar(zoomEncontro);
            if (model.id_encontro > 0)
            {
                Id = model.id_encontro.Value;
            }
            // Re-runs the detail action so the page reloads the stored record and its select
            // lists.
            return encontro_detalhe(Id);
        }

        /// <summary>
        /// ChildActionOnly lets this run only when a view renders it, not from a direct request.
        /// </summary>
        [ChildActionOnly]
        public PartialViewResult encontro_aluno(long id)
        {
            ModelState.Clear();
            List<EncontroInvitarRespond> model = new List<EncontroInvitarRespond>();
            try
            {
                // Logged under the detail action's name, as this list is part of the detail page.
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "encontro_detalhe", new { id });
                model = WISEObjetos.encontro.listar_aluno(id);
            }
            catch(Exception ex)
            {
                telemetry.TrackException(ex);
            }
            return PartialView("encontro_alunopartial", model);
        }

        /// <summary>
        /// Builds an HS256-signed JWT whose issuer and audience are both the configured API key,
        /// with no claims and an expiry five minutes from now; each Zoom operation asks for a new
        /// one.
        /// </summary>
        private static string GenerateJSONWebToken()
        {

            var expires = DateTime.UtcNow.AddMinutes(5);
            var tokenHandler = new JwtSecurityTokenHandler();
            var key = ConfigurationManager.AppSettings["ZOOM_API_KEY"];
            var secret = ConfigurationManager.AppSettings["ZOOM_SECRET_KEY"];

            // The secret's bytes under Encoding.Default become the HMAC key.
            var securityKey = new SymmetricSecurityKey(Encoding.Default.GetBytes(secret));
            var credentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);

            var token = tokenHandler.CreateJwtSecurityToken(key, key, null, null, expires, null, credentials);
            return tokenHandler.WriteToken(token);
        }

        #region zoom
        /// <summary>
        /// Looks up the Zoom user by the professor's email, creates the meeting under that user's
        /// id and maps the reply; any status other than 200 on the lookup throws with the email,
        /// and a failed creation is thrown by create_zoom.
        /// </summary>
        private ZoomEncontro CreateMeeting(EncontroDetalhe model, string email)
        {
            var token = GenerateJSONWebToken();
            var user = get_user(token, email);
            var encontro = new ZoomEncontro();
            if (user.StatusCode == HttpStatusCode.OK)
            {
                // Only the id field of the user reply is read; it goes into the create URL.
                var meeting = create_meeting(token, model, JsonConvert.DeserializeObject<User>(user.Content).id);
                encontro = create_zoom(model, meeting);
            }
            else
            {
                throw new Exception("User in not exists with email : " + email);
            }
            return encontro;
        }
        private IRestResponse get_user(string token, string email)
        {
            // Sets TLS 1.2 on the process-wide ServicePointManager, which affects every later
            // connection in the application, not only this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var client = new RestClient(ConfigurationManager.AppSettings["ZOOM_API_URL"] + "users/" + email + "? login_type=100");
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Bearer " + token);
            return client.Execute(request);
        }
        /// <summary>
        /// Sends a POST whose body depends on the recurrence; every body's duration is hours times
        /// 60 plus minutes, e.g. 1 hour 30 gives 90, and its start is parsed from day/month/year
        /// with a 12-hour clock and AM/PM, so any other shape throws FormatException.
        /// </summary>
        private IRestResponse create_meeting(string token, EncontroDetalhe model, string user_id)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var client = new RestClient(ConfigurationManager.AppSettings["ZOOM_API_URL"] + "users/" + user_id + "/meetings");
            var request = new RestRequest(Method.POST);
            request.AddHeader("authorization", "Bearer " + token);
            request.AddHeader("content-type", "application/json");
            if (model.is_recurring)
            {
                // Type 1 sends only the end date; type 2 adds the weekly days; any other value
                // falls to the monthly branch. repeat_interval is always 1.
                if (model.recurrence_tipo == 1)
                {
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo,
                            repeat_interval = 1,
                            end_date_time = model.dt_termino
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                else if (model.recurrence_tipo == 2)
                {
                    // Same body as type 1 plus weekly_days, passed through from weekly_day
                    // unchanged.
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo, //daily = 1, weekly =2, montly = 3 
                            repeat_interval = 1,
                            end_date_time = model.dt_termino,
                            weekly_days = model.weekly_day
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                else
                {
                    // Any recurrence type other than 1 or 2 lands here and repeats on the start's
                    // day of month, e.g. a start on the 15th sends monthly_day 15.
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo, //daily = 1, weekly =2, montly = 3 
                            repeat_interval = 1,
                            end_date_time = model.dt_termino,
                            monthly_day = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture).Day
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }

            }
            else
            {
                // A single meeting is always type 2 and carries no recurrence object.
                var body = JsonConvert.SerializeObject(new
                {
                    topic = model.ds_titulo,
                    start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                    duration = (model.hours * 60) + model.minutes,
                    type = 2,
                    timezone = model.timezone,
                    settings = new
                    {
                        host_video = "local"
                    }

                });
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            // The response is returned unchecked; create_zoom is where a failure becomes an
            // exception.
            return client.Execute(request);
        }
        /// <summary>
        /// Throws with Zoom's body if the call failed; otherwise copies form fields and Zoom's id
        /// and URLs into a ZoomEncontro. A recurring meeting starts at its first occurrence and
        /// ends at the posted end date; a single one ends at start plus duration, e.g. 10:00 with 1
        /// hour 30 gives 11:30.
        /// </summary>
        private ZoomEncontro create_zoom(EncontroDetalhe model, IRestResponse meeting)
        {
            if (!meeting.IsSuccessful)
                throw new Exception("Meeting not saved: " + meeting.Content);
            Zoom meet = JsonConvert.DeserializeObject<Zoom>(meeting.Content);
            var encontro = new ZoomEncontro()
            {
                ds_descr = model.ds_descr,
                ds_titulo = model.ds_titulo,
                dt_iniciar = model.is_recurring ? Convert.ToDateTime(meet.occurrences.FirstOrDefault().start_time) : meet.start_time,
                id_dominio = model.id_dominio,
                id_nivel = model.id_nivel,
                id_usuario = model.id_usuario,
                recurrence_tipo = model.is_recurring ? (int?)model.recurrence_tipo : null,
                situacao = 1,
                tipo = model.is_recurring ? 8 : 2,//reccuring = 8, single = 2
                id_zoom_encontro = meet.id,
                iniciar_url = meet.start_url,
                juntar_url = meet.join_url,
                duracao = (model.hours * 60) + model.minutes,
                dt_termino = model.is_recurring ? Convert.ToDateTime(model.dt_termino) : meet.start_time.AddMinutes((model.hours * 60) + model.minutes),
                id_encontro = model.id_encontro,
                id_professor = model.id_professor,
                id_criar = model.id_criar,
                weekly_recurrence = model.weekly_day,
                timezone = model.timezone
            };

            // Each comma-separated class id becomes one string row under ID_TURMA, e.g. "3,7"
            // gives rows "3" and "7"; a null id_turmas throws here.
            var ids = new DataTable();
            ids.Columns.Add("ID_TURMA");
            foreach (var id in model.id_turmas.Split(','))
            {
                ids.Rows.Add(id);
            }
            encontro.ut_turma = ids;

            // One row per occurrence, values added in column order; ID_ENCONTRO_DETALHE is always
            // 0 here.
            var encontros = new DataTable();
            encontros.Columns.Add("ID_ENCONTRO_DETALHE");
            encontros.Columns.Add("DT_INICIAR");
            encontros.Columns.Add("DURACAO");
            encontros.Columns.Add("ID_OCORRENCIA");
            if (model.is_recurring)
            {
                foreach (var occ in meet.occurrences)
                {
                    encontros.Rows.Add(0, occ.start_time, occ.duration, occ.occurrence_id);
                }
            }
            else
            {
                // A single meeting gets one row, using the meeting id in place of an occurrence
                // id.
                encontros.Rows.Add(0, meet.start_time, meet.duration, meet.id);
            }
            encontro.ut_encontro = encontros;
            return encontro;
        }
        /// <summary>
        /// A 404 counts as success, so a meeting already gone from Zoom does not block deleting the
        /// local record; any other failure throws with the body.
        /// </summary>
        private void delete_meeting(string id_meeting)
        {
            var token = GenerateJSONWebToken();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var client = new RestClient(ConfigurationManager.AppSettings["ZOOM_API_URL"] + "meetings/" + id_meeting);
            var request = new RestRequest(Method.DELETE);
            request.AddHeader("authorization", "Bearer " + token);
            IRestResponse response = client.Execute(request);
            if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.NotFound)
                throw new Exception("Meeting not deleted: " + response.Content);
        }
        /// <summary>
        /// Patches the meeting and maps the reply through the same create_zoom used for new
        /// meetings.
        /// </summary>
        private ZoomEncontro UpdateMeeting(EncontroDetalhe model)
        {
            var token = GenerateJSONWebToken();
            var meeting = update_meeting(token, model);
            return create_zoom(model, meeting);
        }
        /// <summary>
        /// Sends a PATCH to meetings/{id_zoom} with the same bodies that create_meeting builds.
        /// </summary>
        private IRestResponse update_meeting(string token, EncontroDetalhe model)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var client = new RestClient(ConfigurationManager.AppSettings["ZOOM_API_URL"] + "meetings/" + model.id_zoom);
            var request = new RestRequest(Method.PATCH);
            request.AddHeader("authorization", "Bearer " + token);
            request.AddHeader("content-type", "application/json");
            if (model.is_recurring)
            {
                if (model.recurrence_tipo == 1)
                {
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo,
                            repeat_interval = 1,
                            end_date_time = model.dt_termino
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                else if (model.recurrence_tipo == 2)
                {
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo, //daily = 1, weekly =2, montly = 3 
                            repeat_interval = 1,
                            end_date_time = model.dt_termino,
                            weekly_days = model.weekly_day
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                else
                {
                    var body = JsonConvert.SerializeObject(new
                    {
                        topic = model.ds_titulo,
                        start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                        duration = (model.hours * 60) + model.minutes,
                        type = model.is_recurring ? 8 : 2,
                        timezone = model.timezone,
                        recurrence = new
                        {
                            type = model.recurrence_tipo, //daily = 1, weekly =2, montly = 3 
                            repeat_interval = 1,
                            end_date_time = model.dt_termino,
                            monthly_day = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture).Day
                        },
                        settings = new
                        {
                            host_video = "local"
                        }

                    });
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }

            }
            else
            {
                var body = JsonConvert.SerializeObject(new
                {
                    topic = model.ds_titulo,
                    start_time = DateTime.ParseExact(model.dt_iniciar, "dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                    duration = (model.hours * 60) + model.minutes,
                    type = 2,
                    timezone = model.timezone,
                    settings = new
                    {
                        host_video = "local"
                    }

                });
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);
            // A 204 reply has no body, so the meeting is fetched with GET to give create_zoom its
            // id, URLs and occurrences; other statuses are returned as they came.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                response = get_meeting(token, model.id_zoom);
            }
            return response;
        }
        /// <summary>
        /// Sets no TLS protocol itself; it only runs after update_meeting has already set TLS 1.2.
        /// </summary>
        private IRestResponse get_meeting(string token, string id_zoom)
        {
            var client = new RestClient(ConfigurationManager.AppSettings["ZOOM_API_URL"] + "meetings/" + id_zoom);
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Bearer " + token);
            return client.Execute(request);
        }
        #endregion
    }
}
