/*
 * Serves a JSON API for a mobile student app from an ASP.NET MVC controller. It covers device
 * registration, login, and an update feed of notifications, blog posts, events, memo texts,
 * recordings, exercises and grades, plus batch jobs triggered by GET. Student actions mostly
 * follow one sequence: reject other HTTP methods with an empty object, log the input through
 * writelog, open a session with initsessao (anonymous unless logging in), and check with
 * validaaluno that the student is tied to the calling device. Then they do the work and, when the
 * client sends a reference time, call getUpdates to add everything changed since then. The session
 * and the Objetos facade live in instance fields that initsessao fills and the actions read, and
 * times cross the wire as milliseconds since 1970 through convertDate and since1970.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using fentera.entity;
using fentera.interfaces;
using fentera.comum;
using System.Data;
using fentera.remoting;
using ralvelin.plataforma.comum.models;
using System.IO;
using System.Configuration;

namespace fentera.portal.Controllers
{
    /// <summary>
    /// MVC creates a controller instance per request by default, so the session fields below start
    /// empty on each request and are filled by initsessao.
    /// </summary>
    public class apiremotoController : Controller
    {
        /// <summary>
        /// Sentinel user name: initsessao swaps it for a fixed service login, so actions that carry
        /// no user credentials still get a session.
        /// </summary>
        const string __ANONYMOUS__ = "__ANONYMOUS__";
        /// <summary>
        /// Session set by initsessao; actions read ID_PASSAPORTE from it when calling stored
        /// procedures, so initsessao must have run first.
        /// </summary>
        tb_seg_sessao seg_sessao = null;
        /// <summary>
        /// Data-access facade built from seg_sessao; it stays null until initsessao runs, which is
        /// why actions test it before calling initsessao.
        /// </summary>
        Objetos WISEObjetos;

        /// <summary>
        /// Turns any exception an action lets escape into a JSON body instead of an error page. The
        /// file log is written only when LOG_NIVEL is TUDO, appended to logerro_yyyyMMdd.txt under
        /// the LOG_ERROR folder so one file collects a day's errors; any failure while writing it
        /// is swallowed so it cannot replace the original exception.
        /// </summary>
        protected override void OnException(ExceptionContext filterContext)
        {
            APIMODEL api;

            try
            { 
                if (ConfigurationManager.AppSettings["LOG_NIVEL"] == "TUDO")
                {
                    using (StreamWriter outputFile = new StreamWriter(ConfigurationManager.AppSettings["LOG_ERROR"] + @"\logerro_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                    {
                        outputFile.WriteLine("/******  Error <" + DateTime.Now.ToString("HH:mm") + "> ******/");
                        outputFile.WriteLine(filterContext.Exception.Message);
                        outputFile.WriteLine(filterContext.Exception.ToString());
                        outputFile.WriteLine("\n");
                    }
                }
            }
            catch 
            {
            }

            // Trace output happens whatever LOG_NIVEL says, and before the ExceptionHandled check,
            // so errors another filter already handled are still traced.
            System.Diagnostics.Trace.TraceError(filterContext.Exception.Message);

            // If another filter already produced a result, it is left untouched.
            if (filterContext.ExceptionHandled)
                return;

            // The <<MSG>> marker is stripped before the message reaches the client; a message
            // without it passes unchanged.
            api = new APIMODEL
            {
                   ID_ERROR = 1,
                   DS_ERROR = filterContext.Exception.Message.Replace("<<MSG>>","")
            };
            // Failures are answered with status 206 and ID_ERROR 1 in the body rather than an
            // error status. AllowGet is needed because MVC refuses to return JSON to a GET request
            // without it.
            Response.StatusCode = (int)HttpStatusCode.PartialContent;
            filterContext.Result = Json(api, JsonRequestBehavior.AllowGet);
            filterContext.ExceptionHandled = true;
        }

        /// <summary>
        /// Records an action's input or output as JSON. With LOG_NIVEL set to TUDO it appends a
        /// block headed by the time and name to loginfo_yyyyMMdd.txt under LOG_ERROR; otherwise it
        /// sends the name and the serialized object through Trace.TraceError. Any exception,
        /// serialization failures included, is swallowed so logging never fails a request.
        /// </summary>
        private void writelog(string name, object log)
        {
            try
            { 
                System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                if (ConfigurationManager.AppSettings["LOG_NIVEL"] == "TUDO")
                {
                    using (StreamWriter outputFile = new StreamWriter(ConfigurationManager.AppSettings["LOG_ERROR"] + @"\loginfo_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                    {
                        outputFile.WriteLine(DateTime.Now.ToString("HH:mm") + ": [" + name + "]");
                        outputFile.WriteLine(jsSerializer.Serialize(log));
                        outputFile.WriteLine("");
                    }
                }
                else
                {
                    System.Diagnostics.Trace.TraceError("[ " + name + " ]");
                    System.Diagnostics.Trace.TraceError(jsSerializer.Serialize(log));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a client timestamp in milliseconds since the Unix epoch into a UTC DateTime.
        /// Example: 86,400,000 gives exactly one day after the epoch, and 0 gives the epoch itself,
        /// which is what setRegisterAluno passes through login.
        /// </summary>
        private DateTime convertDate(Int64 milliSecs)
        {
            TimeSpan ts = TimeSpan.FromMilliseconds(milliSecs);
            return (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)ts.TotalMilliseconds);
        }

        /// <summary>
        /// Counterpart of convertDate: subtracts the ticks of 1970-01-01 and divides by 10,000
        /// ticks per millisecond. No time-zone conversion is made, so a local DateTime.Now is
        /// counted by its wall-clock reading. Example: one second past the epoch is 10,000,000
        /// ticks, giving 1000.
        /// </summary>
        private long since1970(DateTime dtref)
        {
            return (dtref.Ticks - (new DateTime(1970, 1, 1, 0, 0, 0)).Ticks)/10000;
        }

        /// <summary>
        /// Logs in through the session service and builds the Objetos facade that every later call
        /// uses. The anonymous sentinel is replaced by a fixed account and password; a non-empty
        /// password goes through login, an empty one through login2 with the user name alone. The
        /// client IP address is passed in both cases.
        /// </summary>
        void initsessao(string user, string passwd = "")
        {
            iseg_sessao seg_sessao_interface = Create.seg_sessao();

            if (user == __ANONYMOUS__)
            { 
                user = "BFNDFDKJECHDHBMA";
                passwd = "1";
            }

            if (passwd != "")
                this.seg_sessao = seg_sessao_interface.login(user, passwd, this.Request.UserHostAddress, 0, 0, 0);
            else
                this.seg_sessao = seg_sessao_interface.login2(user, this.Request.UserHostAddress, 0, 0, "");

            // A null session or one with ID_USUARIO 0 means the login failed; the exception goes
            // to OnException or to the caller's catch, so no action continues without WISEObjetos.
            if (this.seg_sessao == null || this.seg_sessao.ID_USUARIO == 0)
                throw new Exception("Sessão não encontrada");

            this.WISEObjetos = new Objetos(this.seg_sessao);
        }

        /// <summary>Recusa o aluno que não entrou neste celular (tb_dispositivo.ID_ALUNO, gravado no login).</summary>
        void validaaluno(string iddevice, long aluno_id)
        {
            // Passes only when a device row with this ID_DISPOSITIVO and ID_ALUNO exists.
            // Convert.ToInt64 throws FormatException for a non-numeric iddevice and turns null
            // into 0. It queries the entity directly rather than through WISEObjetos, so it works
            // before initsessao, as uploadfile relies on.
            if (new tb_dispositivo { ID_DISPOSITIVO = Convert.ToInt64(iddevice), ID_ALUNO = aluno_id }.getFirst() == null)
                throw new Exception("Aluno não encontrado");
        }

        /// <summary>
        /// Fills the model with what the app must sync since dataRef: notifications with their
        /// buttons and chat messages, blog posts, events and enrollments, memo texts and recordings
        /// with their messages, and grades when login is true. Each list is replaced with a new
        /// one, never appended to. At the end DT_REF is overwritten with the database's current
        /// time from proc_getdate, so the value the caller put in DT_REF does not survive.
        /// </summary>
        void getUpdates(ref APIMODEL model, long ID_ALUNO, DateTime dataRef, bool login = false)
        {
            DateTime dtOldRef = dataRef;

            // Blog posts and events use a window of at most 30 days: a dataRef 45 days back
            // becomes now minus 30 days, so a login with dtref 0 gets only the last month of them.
            // Notifications and memo data still use the unclamped dataRef.
            if ((DateTime.Now - dtOldRef).TotalDays > 30)
            { 
                dtOldRef = DateTime.Now.AddDays(-30);
            }

            // Nullable IDs are unwrapped with .Value and narrowed to Int32, so a null ID throws;
            // null level and read flags become empty strings instead.
            List<tb_notificacao> tb_notificacao = WISEObjetos.notificacao.listar(ID_ALUNO, dataRef);
            model.NOTIFY = new List<APINotify>();
            foreach (tb_notificacao r in tb_notificacao)
            {
                model.NOTIFY.Add(new APINotify()
                {
                    id        = (Int32)(r.ID_NOTIFICACAO.Value),
                    date      = r.DH_ALT_TEXT,
                    title_pt  = r.DS_TITULO_PT,
                    title_en  = r.DS_TITULO_EN,
                    content_pt = r.DS_TEXTO_PT,
                    content_en = r.DS_TEXTO_EN,
                    nivel   = (r.CD_NIVEL == null ? "" : r.CD_NIVEL),
                    lido    = (r.FL_LIDO == null ? "" : r.FL_LIDO),
                    situacao = (Int32)(r.ID_SITUACAO.Value)
                });
            }

            // Buttons always go out with situacao 0; a missing position becomes 0 and missing
            // level codes become the string "0".
            List<tb_notificacao_acao> tb_notificacao_acao = WISEObjetos.notificacao_acao.listar(ID_ALUNO, dataRef);
            model.NOTIFY_BUTTON = new List<APINotifyButtons>();
            foreach (tb_notificacao_acao r in tb_notificacao_acao)
            {
                model.NOTIFY_BUTTON.Add(new APINotifyButtons()
                {
                    id        = (Int32)(r.ID_ACAO.Value),
                    notify_id = (Int32)(r.ID_NOTIFICACAO.Value),
                    label_pt  = r.DS_TEXTO_PT  ,
                    label_en  = r.DS_TEXTO_EN  ,
                    icon      = r.DS_ICON ,
                    type_ret  = (Int32)(r.ID_TIPO.Value), 
                    pos       = (Int32)(r.ID_POSICAO == null ? 0 : r.ID_POSICAO.Value),
                    nivel     =  (r.CD_NIVEL == null ? "0" : r.CD_NIVEL),
                    prx_nivel  = (r.CD_PRX_NIVEL == null ? "0" : r.CD_PRX_NIVEL),
                    situacao = (0)
                });
            }

            // Chat messages for the student since dataRef; a missing ID_ACAO is sent as 0.
            List<tb_notifica_msg> tb_notifica_msg = WISEObjetos.notifica_msg.listar(ID_ALUNO, dataRef);
            model.NOTIFY_CHAT = new List<APINotifyMessage>();
            foreach (tb_notifica_msg r in tb_notifica_msg)
            {
                model.NOTIFY_CHAT.Add(new APINotifyMessage()
                {
                    id         = (Int32)(r.ID_MENSAGEM.Value),
                    notify_id  = (Int32)(r.ID_NOTIFICACAO.Value),
                    dir        = (r.FL_USUARIO == 1)?"S":"R" ,  //Se vem do celular é S de saída, se vem do servidor é R
                    date       = r.DH_ALT_TEXT,
                    text_pt    = r.DS_MENSAGEM,
                    text_en    = r.DS_MENSAGEM_EN,
                    situacao   = (0),
                    id_acao    = (Int32)(r.ID_ACAO == null ? 0 : r.ID_ACAO)
                });
            }

            // Blog entries carry only Portuguese text; every English field is sent empty.
            List<tb_blog> tb_blog = WISEObjetos.blog.listar(dtOldRef);
            model.BLOG = new List<APIBlog>();
            foreach (tb_blog r in tb_blog)
            {
                model.BLOG.Add(new APIBlog()
                {
                    id          = (Int32)(r.ID_BLOG.Value),
                    date        = r.DH_ALT_TEXT,
                    title_pt    = r.DS_TITULO,
                    title_en    = "",
                    descr_pt    = r.DS_DESCR,
                    descr_en    = "",
                    content_pt  = r.DS_CONTENT,
                    content_en  = "",
                    situacao    = r.FL_ATIVO.Value,
                    url_thumb   = r.DS_THUMBNAIL,
                    url_fullimage = r.DS_FULLIMAGE
                });
            }

            // l_data holds the event date as epoch milliseconds from since1970, next to its text
            // forms s_data and s_hora.
            List<tb_evento> tb_evento = WISEObjetos.evento.listar(0,dtOldRef);
            model.EVENT_LIST = new List<APIEvent>();
            foreach (tb_evento r in tb_evento)
            {
                model.EVENT_LIST.Add(new APIEvent()
                {
                    id = (Int32)(r.ID_EVENTO.Value),
                    l_data = since1970((DateTime)r.DT_EVENTO),
                    s_data = r.DT_EVENTO_TEXT,
                    s_hora = r.HR_EVENTO,
                    titulo = r.DS_TITULO,
                    descr  = r.DS_EVENTO,
                    situacao = r.FL_SITUACAO.Value
                });
            }

            // Enrollments carry only the event id and its status.
            List<tb_evento_aluno> tb_evento_aluno = WISEObjetos.evento.listarEventosInscritos(ID_ALUNO, dtOldRef);
            model.EVENT_INSCR = new List<APIEvent>();
            foreach (tb_evento_aluno r in tb_evento_aluno)
            {
                model.EVENT_INSCR.Add(new APIEvent()
                {
                    id = (Int32)(r.ID_EVENTO.Value),
                    situacao = r.FL_SITUACAO.Value
                });
            }

            

            //MEMORY CLASS -> TEXTO    
            List<tb_memo_textos_aluno> tb_memo_aluno = new tb_memo_textos_aluno()
            {
                ID_ALUNO = ID_ALUNO,
                DH_REF = dataRef
            }.getList();

            // Memo texts come from filling ID_ALUNO and DH_REF on the entity and calling getList;
            // IDs are narrowed to Int32 and the score fields are copied as they are.
            model.MC_TEXTO = new List<APIMemoClassTexto>();
            foreach (tb_memo_textos_aluno r in tb_memo_aluno)
            {
                model.MC_TEXTO.Add(new APIMemoClassTexto()
                {
                    ID_NIVEL = (Int32)(r.ID_NIVEL.Value),
                    ID_TEXTO = (Int32)(r.ID_MEMO_TEXTO.Value),
                    ID_TURMA = (Int32)(r.ID_TURMA.Value),
                    ID_SEQ   = (Int32)(r.ID_SEQ.Value),
                    DS_DATA  = r.DH_REF_TEXT,
                    DS_TITULO_PT = r.DS_TITULO,
                    DS_INTRO_PT  = r.DS_INTRO,
                    ID_SITUACAO  = (Int32)(r.ID_SITUACAO.Value),
                    DS_NIVEL = r.NIVEL,
                    NT_S    = r.NT_S,
                    NT_CC   = r.NT_CC,
                    NT_V    = r.NT_V,
                    NT_TC   = r.NT_TC,
                    NT_TT   = r.NT_TT
                });
            }
            

            // One messenger table feeds two lists: rows with TP_ORIGEM 1 go to MC_TEXTO_MSG and
            // rows with TP_ORIGEM 2 to MC_REC_MSG, both filtered by FL_ENVIADO 1 and the reference
            // time.
            List<tb_memo_messenger> tb_memo_classtext = new tb_memo_messenger()
            {
                ID_ALUNO   = ID_ALUNO,
                TP_ORIGEM  = 1,
                FL_ENVIADO = 1,
                DH_MSG     = dataRef
            }.getList();

            model.MC_TEXTO_MSG = new List<APIMemoClassTextoMessage>();
            foreach (tb_memo_messenger r in tb_memo_classtext)
            {
                // When TP_ANEXO is set the attachment text replaces the message body; a null
                // TP_ANEXO is sent as 0.
                model.MC_TEXTO_MSG.Add(new APIMemoClassTextoMessage()
                {
                    ID_MSG = (Int32)(r.ID_MSG.Value),
                    ID_TEXTO = (Int32)(r.ID_ORIGEM.Value),
                    ID_SEQ = (Int32)(r.ID_SEQ.Value),
                    DS_DATA = r.DH_MSG_TEXT,
                    DS_TEXTO_PT = ((r.TP_ANEXO==null)?r.DS_MSG:r.DS_ANEXO),
                    FL_DIR  = r.FL_DIR.Value,
                    TP_ANEXO = (Int32)((r.TP_ANEXO == null) ? 0 : (Int64)r.TP_ANEXO),
                });
            }

            List<tb_memo_recording_aluno> tb_memo_alunorecord = new tb_memo_recording_aluno()
            {
                ID_ALUNO = ID_ALUNO,
                DH_REF   = dataRef
            }.getList();
            model.MC_REC = new List<APIMemoClassRecording>();
            foreach (tb_memo_recording_aluno r in tb_memo_alunorecord)
            {
                // DS_PATH is built as nivel_ plus the level id, so level 3 gives nivel_3.
                model.MC_REC.Add(new APIMemoClassRecording()
                {
                    ID_NIVEL = (Int32)(r.ID_NIVEL.Value),
                    ID_REC = (Int32)(r.ID_MEMO_RECORDING.Value),
                    ID_TURMA = (Int32)(r.ID_TURMA.Value),
                    ID_SEQ = (Int32)(r.ID_SEQ.Value),
                    DS_DATA = r.DH_REF_TEXT,
                    DS_TITULO_PT = r.DS_TITULO,
                    DS_INTRO_PT = r.DS_INTRO,
                    DS_PATH = "nivel_" + r.ID_NIVEL.ToString(),
                    DS_AUDIO = r.DS_AUDIO,
                    DS_VIDEO = r.DS_VIDEO,
                    ID_SITUACAO = (Int32)(r.ID_SITUACAO.Value),
                    DS_NIVEL = r.NIVEL,
                });
            }

            List<tb_memo_messenger> tb_memo_ressmsg = new tb_memo_messenger()
            {
                ID_ALUNO = ID_ALUNO,
                TP_ORIGEM = 2,
                FL_ENVIADO = 1,
                DH_MSG = dataRef
            }.getList();
            model.MC_REC_MSG = new List<APIMemoClassRecordingMessage>();
            foreach (tb_memo_messenger r in tb_memo_ressmsg)
            {
                model.MC_REC_MSG.Add(new APIMemoClassRecordingMessage()
                {
                    ID_MSG = (Int32)(r.ID_MSG.Value),
                    ID_REC = (Int32)(r.ID_ORIGEM.Value),
                    ID_SEQ = (Int32)(r.ID_SEQ.Value),
                    DS_DATA = r.DH_MSG_TEXT,
                    DS_TEXTO_PT = ((r.TP_ANEXO == null) ? r.DS_MSG : r.DS_ANEXO),
                    FL_DIR = r.FL_DIR.Value,
                    TP_ANEXO = (Int32)((r.TP_ANEXO == null) ? 0 : (Int64)r.TP_ANEXO),
                });
            }

            // Grades are added only when a login action passes login as true.
            if (login)
                getAlunoNotas(ref model, ID_ALUNO, dataRef);

            //Controle de referência de data
            proc_getdate_ret r2 = new proc_getdate()
            {
                ID_PASSAPORTE = ""
            }.Execute();

            // Server clock from the procedure, converted to epoch milliseconds; the client should
            // send this value back as dtref on its next call.
            model.DT_REF = since1970(r2._DATE_NOW_);
        }

        /// <summary>
        /// Maps a letter grade to points: E 1.2, V 1, G 0.8, A 0.6, and any other value, null
        /// included, 0.4.
        /// </summary>
        Double getNotaValue(string score)
        {
            if (score == "E")
                return 1.2;
            else if (score == "V")
                return 1;
            else if (score == "G")
                return 0.8;
            else if (score == "A")
                return 0.6;
            else
                return 0.4;
        }

        /// <summary>
        /// Builds SCORE from the student's report-card rows, with ID_ALUNO narrowed to int for the
        /// query. For each oral part whose base grade is present, the five letter grades are
        /// converted by getNotaValue and summed, then the base grade is added. Example: grades E,
        /// V, G, A and a blank give 1.2 + 1 + 0.8 + 0.6 + 0.4 = 4.0, and with NOTASPEAK 5.0 the
        /// speak total is 9.0. When the base grade is null both sums stay 0.
        /// </summary>
        void getAlunoNotas(ref APIMODEL model, long ID_ALUNO, DateTime dataRef)
        {
            WISELista<cdb_boletim> ret = WISEObjetos.nota_aluno.listar((int) ID_ALUNO , dataRef);

            model.SCORE = new List<APIScore>();

            foreach (cdb_boletim r in ret.list)
            {
                Double asum = 0;
                Double alltotal = 0;
                if (r.NOTASPEAK != null)
                {
                    asum = getNotaValue(r.ORALVOCABULARY1) +
                           getNotaValue(r.ORALGRAMMAR1) +
                           getNotaValue(r.ORALPRON1) +
                           getNotaValue(r.ORALFLUENCY1) +
                           getNotaValue(r.ORALPART1);

                    alltotal = asum  + (Double)r.NOTASPEAK;
                }

                Double asum2 = 0;
                Double alltotal2 = 0;
                if (r.NOTASPEECH != null)
                {
                    asum2 = getNotaValue(r.ORALVOCABULARY2) +
                           getNotaValue(r.ORALGRAMMAR2) +
                           getNotaValue(r.ORALPRON2) +
                           getNotaValue(r.ORALFLUENCY2) +
                           getNotaValue(r.ORALPART2);

                    alltotal2 = asum2 + (Double)r.NOTASPEECH;
                }

                // Numeric fields go out as strings from FormataDados.getStrDouble with the given
                // number of decimals: one for averages and totals, zero for absences and online
                // frequency, two for RESULTPAPER.
                model.SCORE.Add(new APIScore()
                                {
                                    CGM                 = (Int32)r.CGM,
                                    unidade            = (Int32)r.UNIDADE,
                                    perfil             = (Int32)r.PERFIL,
                                    bimestre           = (Int32)r.BIMESTRE,
                                    nivel              = (Int32)r.NIVEL,
                                    turma              = (Int32)r.TURMA,
                                    grupo              = r.CURSO,
                                    flag2              = (Int32)r.FLAG2,
                                    observacao         = r.OBSERVACAO,
                                    TIPO               = r.TIPO     ,
                                    CURSO              = r.DS_TURMA ,
                                    DS_TURMA = r.CURSO,

                                    DS_DATA = r.DS_DATA,
                                    mediaescrita1      = FormataDados.getStrDouble(r.MEDIAESCRITA1, 1),
                                    mediaescrita2      = FormataDados.getStrDouble(r.MEDIAESCRITA2, 1),
                                    mediaescritaf      = FormataDados.getStrDouble(r.MEDIAESCRITAF, 1),
                                    testeoral1         = FormataDados.getStrDouble(r.TESTEORAL1 , 1),
                                    testeoral2         = FormataDados.getStrDouble(r.TESTEORAL2 , 1),
                                    testeoralf         = FormataDados.getStrDouble(r.TESTEORALF , 1),
                                    testeescrito1      = FormataDados.getStrDouble(r.TESTEESCRITO1, 1),
                                    testeescrito2      = FormataDados.getStrDouble(r.TESTEESCRITO2, 1),
                                    testeescritof      = FormataDados.getStrDouble(r.TESTEESCRITOF, 1),
                                    mediafinal1        = FormataDados.getStrDouble(r.MEDIAFINAL1  , 1),
                                    mediafinal2        = FormataDados.getStrDouble(r.MEDIAFINAL2  , 1),
                                    mediafinalf        = FormataDados.getStrDouble(r.MEDIAFINALF  , 1),
                                    faltas1            = FormataDados.getStrDouble(r.FALTAS1      , 0),
                                    faltas2            = FormataDados.getStrDouble(r.FALTAS2      , 0),
                                    faltasf            = FormataDados.getStrDouble(r.FALTASF      , 0),
                                    professor          = r.PROFESSOR,
                                    Titulo             = r.TITULO,
                                    Descricao          = r.DESCRICAO,
                                    OBJETIVO           = r.OBJETIVO,
                                    DESCPROJETO        = r.DESCPROJETO,
                                    ORALVOCABULARY1    = r.ORALVOCABULARY1  ,
                                    ORALVOCABULARY2    = r.ORALVOCABULARY2  ,
                                    ORALGRAMMAR1       = r.ORALGRAMMAR1     ,
                                    ORALGRAMMAR2       = r.ORALGRAMMAR2     ,
                                    ORALPRON1          = r.ORALPRON1        ,
                                    ORALPRON2          = r.ORALPRON2        ,
                                    ORALFLUENCY1       = r.ORALFLUENCY1     ,
                                    ORALFLUENCY2       = r.ORALFLUENCY2     ,
                                    ORALPART1          = r.ORALPART1        ,
                                    ORALPART2          = r.ORALPART2        ,
                                    NOTASPEAK          = FormataDados.getStrDouble(r.NOTASPEAK, 1),
                                    ORALOBS1           = r.ORALOBS1         ,
                                    ORALOBS2           = r.ORALOBS2         ,
                                    FLAGORAL1          = r.FLAGORAL1        ,
                                    FLAGORAL2          = r.FLAGORAL2        ,
                                    DESCRICAOSPEECH    = r.DESCRICAOSPEECH  ,
                                    NOTASPEECH         = FormataDados.getStrDouble(r.NOTASPEECH, 1),
                                    FREQONLINE         = FormataDados.getStrDouble(r.FREQONLINE, 0),
                                    NOTATOTALSPEAK     = FormataDados.getStrDouble(asum, 1),
                                    NOTATOTALSPEECH    = FormataDados.getStrDouble(asum2, 1),
                                    NOTAFINALGRADE_SPEAK = FormataDados.getStrDouble((alltotal), 1),
                                    NOTAFINALGRADE_SPEECH = FormataDados.getStrDouble((alltotal2), 1),
                                    NOTAFINALGRADE = FormataDados.getStrDouble((alltotal), 1),
                                    Data               = FormataDados.getStrDate(r.DATA),
                                    PAPER              = r.PAPER,
                                    RESULTPAPER        = FormataDados.getStrDouble(r.RESULTPAPER, 2),
                                    YLE                = r.YLE,
                                    dt_ini             = r.data_criacao,
                                    dt_fin             = r.data_termino
                                });
            }
        }

        /// <summary>
        /// Receives a batch of app events packed into one string, applies each in order and, when
        /// aluno_id is positive, returns the updates since dtref. Requests other than POST get an
        /// empty object, and the message is URL-decoded before parsing.
        /// </summary>
        public JsonResult logmessage(string iddevice, string msg, long aluno_id = 0, long dtref = 0 )
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:logmessage", new { iddevice, msg, aluno_id, dtref });
            msg = Server.UrlDecode(msg);

            //Montar log de erro
            int i = 0;
            int i2 = 0;
            Int64 t;
            string tp;
            int len;
            string ds_arg0;
            string ds_arg1;
            string ds_arg2;
            string ds_arg3;
            string ds_arg4;
            // Record layout: '|' time '|' type '|', then five fields, each written as length '|'
            // text, with a '|' after every text but the last. Example: |1000|LOG|2|hi|0||0||0||0|
            // is one LOG record with arg0 hi and four empty args, and i ends at the string's
            // length. A following record starts right after with its own leading '|'; any other
            // character at a record start stops the loop.
            while (i < msg.Length)
            {
                if (msg[i] == '|')
                {
                    i++;
                    i2 = msg.IndexOf('|', i);

                    // t is the event time in epoch milliseconds. A missing '|' makes IndexOf
                    // return -1 and Substring throw, which ends the request through OnException.
                    t = System.Convert.ToInt64(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    i2 = msg.IndexOf('|', i);

                    tp = msg.Substring(i, i2 - i);
                    i = i2 + 1;
                    i2 = msg.IndexOf('|', i);
                    len = Convert.ToInt32(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    if (len == 0)
                        ds_arg0 = "";
                    else
                        ds_arg0 = msg.Substring(i, len);
                    // Skip the text and the '|' that follows it.
                    i += len + 1;

                    i2 = msg.IndexOf('|', i);
                    len = Convert.ToInt32(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    if (len == 0)
                        ds_arg1 = "";
                    else
                        ds_arg1 = msg.Substring(i, len);
                    i += len + 1;

                    i2 = msg.IndexOf('|', i);
                    len = Convert.ToInt32(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    if (len == 0)
                        ds_arg2 = "";
                    else
                        ds_arg2 = msg.Substring(i, len);
                    i += len + 1;

                    i2 = msg.IndexOf('|', i);
                    len = Convert.ToInt32(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    if (len == 0)
                        ds_arg3 = "";
                    else
                        ds_arg3 = msg.Substring(i, len);
                    i += len + 1;

                    i2 = msg.IndexOf('|', i);
                    len = Convert.ToInt32(msg.Substring(i, i2 - i));
                    i = i2 + 1;
                    if (len == 0)
                        ds_arg4 = "";
                    else
                        ds_arg4 = msg.Substring(i, len);
                    // No +1 here: the last text is followed directly by the next record's leading
                    // '|', which the loop test checks.
                    i += len;

                    // Unknown types fall through the switch, but their fields were already
                    // consumed, so parsing stays aligned.
                    switch (tp)
                    { 
                        case "LOG":
                            // LOG entries are logged under the event's UTC time of day.
                            this.writelog(convertDate(t).ToShortTimeString(), ds_arg0);
                            break;

                        // Stores the push token in ds_arg1 for the device id in ds_arg0; this type
                        // runs no student check.
                        case "FCM":
                            if (this.WISEObjetos == null)
                                initsessao(__ANONYMOUS__);

                            this.WISEObjetos.dispositivo.salvar(new tb_dispositivo
                                                                {
                                                                    ID_DISPOSITIVO = Convert.ToInt64(ds_arg0),
                                                                    DS_FCM_TOKEN   = ds_arg1
                                                                });
                            break;

                        // Saves a chat message from the phone (FL_USUARIO 1) once the student in
                        // ds_arg0 is matched to the calling device; arg1 is the notification, arg2
                        // the text and arg3 the action id.
                        case "MSG":
                            if (this.WISEObjetos == null)
                                initsessao(__ANONYMOUS__);

                            validaaluno(iddevice, Convert.ToInt64(ds_arg0));
                            this.WISEObjetos.notifica_msg.salvar(new tb_notifica_msg
                            {
                                ID_ALUNO      = Convert.ToInt64(ds_arg0),
                                ID_NOTIFICACAO = Convert.ToInt64(ds_arg1),
                                DS_MENSAGEM   = ds_arg2,
                                FL_USUARIO    = 1,
                                ID_ACAO       = Convert.ToInt64(ds_arg3)
                            });
                            break;

                        // Calls notificacao.lida with the student in ds_arg0 and the notification
                        // in ds_arg1.
                        case "NFY":
                            if (this.WISEObjetos == null)
                                initsessao(__ANONYMOUS__);

                            validaaluno(iddevice, Convert.ToInt64(ds_arg0));
                            this.WISEObjetos.notificacao.lida(Convert.ToInt64(ds_arg0), Convert.ToInt64(ds_arg1));
                            break;

                        // Here the student is ds_arg1 and the event ds_arg0; ds_arg2 equal to 100
                        // enrolls, any other number cancels.
                        case "EVT":
                            if (this.WISEObjetos == null)
                                initsessao(__ANONYMOUS__);

                            validaaluno(iddevice, Convert.ToInt64(ds_arg1));
                            if (Convert.ToInt64(ds_arg2) == 100)
                                this.WISEObjetos.evento.inscrever( Convert.ToInt64(ds_arg0), Convert.ToInt64(ds_arg1));
                            else
                                this.WISEObjetos.evento.cancelar(Convert.ToInt64(ds_arg0), Convert.ToInt64(ds_arg1));
                            break;

                        // Records an exercise result for student arg0 and exercise arg1, with arg2
                        // as NR_GOALS_OK and arg3 as NR_GOALS_TOT. The literal 0null in arg2 skips
                        // the call; any other non-numeric value makes Convert throw.
                        case "MCE":
                            if (this.WISEObjetos == null)
                                initsessao(__ANONYMOUS__);

                            validaaluno(iddevice, Convert.ToInt64(ds_arg0));
                            if (ds_arg2 != "0null")
                            { 
                                new proc_memoclass_exercicio_respostaaluno()
                                {
                                    ID_PASSAPORTE = seg_sessao.ID_PASSAPORTE,
                                    ID_ALUNO      = Convert.ToInt64(ds_arg0),
                                    ID_EXERCICIO  = Convert.ToInt64(ds_arg1),
                                    NR_GOALS_OK   = Convert.ToInt64(ds_arg2),
                                    NR_GOALS_TOT  = Convert.ToInt64(ds_arg3),
                                }.Execute();
                            }
                            break;

                        // Only logs the logout; no session state changes.
                        case "OUT":
                            this.writelog("LOGOUT", ds_arg0);
                            break;
                    }
                }
                else
                {
                    break;
                }
            }

            // DT_REF starts as the server's local time; getUpdates, when it runs, replaces it with
            // the database clock.
            APIMODEL api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF   = since1970(DateTime.Now)
            };

            //Enviar mensagens junto
            if (aluno_id > 0)
            { 
                // Updates are sent only for a given aluno_id, and only after that student is
                // matched to the device.
                if (this.WISEObjetos == null) 
                    initsessao(__ANONYMOUS__);

                validaaluno(iddevice, aluno_id);
                DateTime dtRef = convertDate(dtref);
                getUpdates(ref api, aluno_id, dtRef);
            }

            this.writelog("out:logmessage",api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Enrolls student aluno_id in event evento_id when tipo is "I" and cancels for any other
        /// tipo, then returns the updates since dtref. Errors inside the try, including a null
        /// evento_id, are answered with ID_ERROR 1; a null aluno_id or dtref throws on .Value
        /// outside it and goes to OnException.
        /// </summary>
        public JsonResult inscr_cancela_event(string  iddevice,
                                              string  tipo,
                                              Int64?  evento_id ,
                                              Int64?  aluno_id  ,
                                              Int64?  dtref
                                             )
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:inscreve_event", new { iddevice, tipo, evento_id,aluno_id,dtref});

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            APIMODEL api;
            try
            {
                if (tipo == "I")
                    this.WISEObjetos.evento.inscrever(evento_id.Value, aluno_id.Value);
                else
                    this.WISEObjetos.evento.cancelar(evento_id.Value, aluno_id.Value);
            }
            catch (Exception ex)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR  = 1,
                    DS_ERROR  = ex.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF   = since1970(DateTime.Now)
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:inscreve_event", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns one month of calendar entries for the student: rows from listarFromSQL followed
        /// by rows from listar, in one list. No reference time or update set is involved. A session
        /// failure is answered with ID_ERROR 30 and the full exception text.
        /// </summary>
        public JsonResult calendar_mysql(string iddevice,
                                         Int64? aluno_id,
                                         Int64? mes,
                                         Int64? ano)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:calendar_mysql", new { iddevice,aluno_id,mes,ano});

            try
            {
                if (this.WISEObjetos == null)
                    initsessao(__ANONYMOUS__);
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 30,
                    DS_ERROR = e.ToString()
                }, JsonRequestBehavior.AllowGet);
            }

            validaaluno(iddevice, aluno_id.Value);

            List<tb_calendario> calendario = WISEObjetos.calendario.listarFromSQL(aluno_id.Value, mes.Value, ano.Value);
            foreach (tb_calendario a in WISEObjetos.calendario.listar(aluno_id.Value, mes.Value, ano.Value))
            {
                calendario.Add(a);
            }

            APIMODEL api2 = new APIMODEL
            {
                ID_ERROR = 0,
            };
            api2.CALENDAR = new List<APICALENDAR>();
            foreach (tb_calendario r in calendario)
            {
                api2.CALENDAR.Add(new APICALENDAR()
                {
                    id = (Int32)(r.ID_CALENDARIO.Value),
                    tipo = (Int32)(r.CD_TIPO.Value),
                    aluno_id = (Int32)(r.ID_ALUNO.Value),
                    dia = (Int32)(r.NR_DIA.Value),
                    mes = (Int32)(r.NR_MES.Value),
                    ano = (Int32)(r.NR_ANO.Value),
                    descr = r.DS_EVENTO,
                    situacao = (Int32)(r.ID_SITUACAO.Value)
                });
            }
            this.writelog("out:calendar_mysql", api2);
            return Json(api2, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the student's classes from vw_aluno, each with the EX_ and CP_ totals and done
        /// counts from proc_exercicio_aluno_total, one procedure call per class. A session failure
        /// gives ID_ERROR 30; any later failure gives ID_ERROR 100 with the message.
        /// </summary>
        public JsonResult listar_turmas(string iddevice, Int64? aluno_id)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:listar_turmas", new { iddevice, aluno_id });

            try
            {
                if (this.WISEObjetos == null)
                    initsessao(__ANONYMOUS__);
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 30,
                    DS_ERROR = e.ToString()
                }, JsonRequestBehavior.AllowGet);
            }

            validaaluno(iddevice, aluno_id.Value);

            try
            {
                IList<vw_aluno> lista_aluno = (new vw_aluno() { ID_ALUNO = aluno_id }).getList();

                APIMODEL api2 = new APIMODEL
                {
                    ID_ERROR = 0,
                };
                api2.TURMAS = new List<APITurma>();
                foreach (vw_aluno r in lista_aluno)
                {
                    proc_exercicio_aluno_total_ret rex = new proc_exercicio_aluno_total()
                    {
                        ID_ALUNO = aluno_id,
                        ID_TURMA = r.ACCESS_TURMA
                    }.Execute();

                    api2.TURMAS.Add(new APITurma()
                    {
                        CODIGO = r.ACCESS_TURMA,
                        DESCRICAO = r.DESCRICAO_TURMA,
                        NIVEL    = r.NIVEL   ,
                        DESCRICAO_NIVEL  = r.DESCRICAO_NIVEL,

                        EX_TOTAL = rex.EX_TOTAL,
                        EX_FEITO = rex.EX_FEITO,
                        CP_TOTAL = rex.CP_TOTAL,
                        CP_FEITO = rex.CP_FEITO
                    });
                }
                this.writelog("out:listar_turmas", api2);
                return Json(api2, JsonRequestBehavior.AllowGet);

            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 100,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }

       
        /// <summary>
        /// Picks the next pending exercise for the student, with its answer options. The filter
        /// uses ID_SITUACAO 1, the class when turma_id is positive, the checkpoint flag, and
        /// exercicio_id placed in ID_EXERCICIO_DIFER when positive. When nothing matches, both
        /// lists go out empty with ID_ERROR 0.
        /// </summary>
        public JsonResult memo_exercicio_prox(string iddevice,
                                              long aluno_id = 0,
                                              long turma_id = 0,
                                              long exercicio_id = 0 ,
                                              int  fl_checkpoint = 0)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:memo_exercicio_prox", new { iddevice, aluno_id, turma_id});

            try 
            { 
                if (this.WISEObjetos == null) 
                    initsessao(__ANONYMOUS__);
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 30,
                    DS_ERROR = e.ToString()
                }, JsonRequestBehavior.AllowGet);
            }

            validaaluno(iddevice, aluno_id);

            APIMODEL api;
            try
            {
                api = new APIMODEL
                {
                    ID_ERROR = 0
                };

                tb_memo_exercicio_aluno exerciciosPendentes = new tb_memo_exercicio_aluno();
                exerciciosPendentes.ID_ALUNO   = aluno_id;
                exerciciosPendentes.ID_SITUACAO = 1;
                if (exercicio_id > 0)
                    exerciciosPendentes.ID_EXERCICIO_DIFER = exercicio_id;
                if (turma_id > 0)
                    exerciciosPendentes.ID_TURMA = turma_id;
                exerciciosPendentes.FL_CHECKPOINT = fl_checkpoint;

                List<tb_memo_exercicio_aluno> listaExercicios = exerciciosPendentes.getList();

                api.MC_EXERCISE        = new List<APIMemoClassExercise>();
                api.MC_EXERCISE_OPCAO  = new List<APIMemoClassExerciseOpcao>();

                if (listaExercicios.Count > 0)
                {
                    // Sort by release date, keep only the package of the earliest exercise, then
                    // draw one of its exercises at random. Example: five pending exercises, the
                    // earliest in a package holding three of them: one of those three is returned,
                    // each with equal chance, since Next(0, n) gives 0 to n - 1.
                    listaExercicios = listaExercicios.OrderBy(x => x.DT_LIBERACAO).ToList();



                    //Cria lista de liste a partie do primeiro itemque foi oredenador pela data de liber
                    Int64? idPacote = listaExercicios[0].ID_PACOTE;

                    listaExercicios = listaExercicios.Where(x => x.ID_PACOTE == idPacote).ToList();

                    int indice = 0;
                    if (listaExercicios.Count > 0)
                        indice = (new Random()).Next(0,listaExercicios.Count) ;

                    tb_memo_exercicio_aluno exerc = listaExercicios[indice];

                    api.MC_EXERCISE.Add(new APIMemoClassExercise()
                    {
                        ID_EXERCICIO = (Int32)exerc.ID_EXERCICIO.Value,
                        ID_TIPO = (Int32)exerc.ID_TIPO.Value,
                        ID_SEQ = (Int32)exerc.ID_SEQ.Value,
                        DS_PACOTE = exerc.DS_PACOTE,
                        DS_DATA = exerc.DS_PACOTE,
                        DS_TITULO_PT = exerc.DS_TITULO,
                        DS_TEXTO_PT = exerc.DS_TEXTO,
                        DS_PATH = "nivel_" + exerc.ID_NIVEL.ToString(),
                        DS_IMAGEM = exerc.DS_IMAGEM,
                        DS_AUDIO = exerc.DS_AUDIO,
                        DS_VIDEO = exerc.DS_VIDEO,
                        ID_SITUACAO = (Int32)exerc.ID_SITUACAO.Value
                    });
                    
                    tb_memo_exercicio_opcao opcaoPesquisa = new tb_memo_exercicio_opcao();
                    opcaoPesquisa.ID_EXERCICIO = exerc.ID_EXERCICIO;
                    List<tb_memo_exercicio_opcao> listOpcoes = opcaoPesquisa.getList(); 
                    // Options are sent in ascending ID_OPCAO order.
                    foreach (tb_memo_exercicio_opcao opcao in listOpcoes.OrderBy(x => x.ID_OPCAO).ToList())
                    {
                        api.MC_EXERCISE_OPCAO.Add(new APIMemoClassExerciseOpcao()
                        {
                            ID_EXERCICIO = (Int32)opcao.ID_EXERCICIO.Value,
                            ID_OPCAO     = (Int32)opcao.ID_OPCAO.Value,
                            DS_TEXTO     = opcao.DS_TEXTO,
                            DS_IMAGEM    = opcao.DS_IMAGEM,
                            DS_TEXTO2    = opcao.DS_TEXTO2,
                        });
                    }
                }



            }
            catch(Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 100,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            this.writelog("out:memo_exercicio_prox", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Posts a student message or attachment on a memo text, then returns the updates since
        /// dtref. The message is URL-decoded and rejected with ID_ERROR 1 when blank, before any
        /// session or device check.
        /// </summary>
        public JsonResult memo_class_text_send_message(string iddevice,
                                                  Int64?  texto_id, 
                                                  Int64?  aluno_id,
                                                  Int64?  anexo_tp,
                                                  string message, 
                                                  Int64?  dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            message = Server.UrlDecode(message);

            this.writelog("in:memo_class_text_send_message", new { iddevice, texto_id, aluno_id, anexo_tp, message, dtref});

            if (String.IsNullOrWhiteSpace(message))
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = "Texto em branco!"
                }, JsonRequestBehavior.AllowGet);
            }

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            APIMODEL api;
            try
            {
                // The & substitution runs first so the & of the entities added afterwards is not
                // escaped again. Example: a<b & 5% becomes a&lsaquo;b &amp; 5&percnt;; newlines
                // become <br/>.
                message = message.Replace("&", "&amp;").Replace("%", "&percnt;").Replace("<", "&lsaquo;").Replace(">", "&rsaquo;").Replace("\n", "<br/>");

                // anexo_tp 0 stores the text as DS_MSG and 1 as DS_ANEXO; any other value, null
                // included, leaves both empty while TP_ANEXO keeps the value.
                new proc_memoclass_text_novamsg_aluno()
                {
                    ID_PASSAPORTE   = seg_sessao.ID_PASSAPORTE,
                    ID_ALUNO        = aluno_id.Value,
                    ID_MEMO_TEXTO   = texto_id.Value,
                    DS_MSG          = (anexo_tp == 0) ? message : "",
                    TP_ANEXO        = anexo_tp,
                    DS_ANEXO        = (anexo_tp == 1) ? message : ""
                }.Execute();
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF   = since1970(DateTime.Now)
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_text_send_message", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the student's free text for a memo text through proc_por_aluno_salva_texto,
        /// encoded the same way as the message actions, and returns the updates since dtref.
        /// </summary>
        public JsonResult memo_class_text_salvar(string iddevice,
                                                  Int64?  texto_id,
                                                  Int64?  aluno_id,
                                                  string message,
                                                  Int64?  dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            message = Server.UrlDecode(message);

            this.writelog("in:memo_class_text_salvar", new { iddevice, texto_id, aluno_id, message, dtref});

            if (String.IsNullOrWhiteSpace(message))
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = "Texto em branco!"
                }, JsonRequestBehavior.AllowGet);
            }

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            APIMODEL api;
            try
            {
                message = message.Replace("&", "&amp;").Replace("%", "&percnt;").Replace("<", "&lsaquo;").Replace(">", "&rsaquo;").Replace("\n", "<br/>");

                new proc_por_aluno_salva_texto()
                {
                    ID_PASSAPORTE = seg_sessao.ID_PASSAPORTE,
                    ID_ALUNO = aluno_id.Value,
                    ID_MEMO_TEXTO = texto_id.Value,
                    DS_TEXTO = message
                }.Execute();
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF = since1970(DateTime.Now)
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_text_salvar", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reads the saved free text, replaces the entities with their characters and returns it as
        /// DS_TEXTO_LIVRE with the updates since dtref. A null DS_ANEXO makes Replace throw, which
        /// the catch logs and turns into ID_ERROR 1.
        /// </summary>
        public JsonResult memo_class_text_recuperar(string iddevice,
                                                  Int64?  texto_id,
                                                  Int64?  aluno_id,
                                                  Int64?  dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:memo_class_text_recuperar", new { iddevice, texto_id, aluno_id, dtref});

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            String texto = "";
            APIMODEL api;
            try
            {
                texto = new proc_por_aluno_recupera_texto()
                {
                    ID_ALUNO        = aluno_id,
                    ID_MEMO_TEXTO   = texto_id,
                    ID_PASSAPORTE   = seg_sessao.ID_PASSAPORTE
                }.Execute().DS_ANEXO;

                texto = texto.Replace("&amp;", "&").Replace("&percnt;", "%")
                                                    .Replace("&lsaquo;", "<")
                                                    .Replace("&rsaquo;", ">")
                                                    .Replace("<br/>", "\n");
            }
            catch (Exception e)
            {
                this.writelog("out:memo_class_text_recuperar", e.ToString());
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR  = 0,
                DT_REF    = since1970(DateTime.Now),
                DS_TEXTO_LIVRE = texto
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_text_recuperar", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same flow as memo_class_text_send_message, but the message is tied to recording rec_id
        /// through proc_memoclass_record_novamsg_aluno.
        /// </summary>
        public JsonResult memo_class_record_send_message(string iddevice,
                                          Int64?   rec_id,
                                          Int64?   aluno_id,
                                          Int64?   anexo_tp,
                                          string   message,
                                          Int64?   dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            message = Server.UrlDecode(message);

            this.writelog("in:memo_class_record_send_message", new { iddevice, rec_id, aluno_id, anexo_tp, message, dtref});

            if (String.IsNullOrWhiteSpace(message))
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = "Texto em branco!"
                }, JsonRequestBehavior.AllowGet);
            }

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            APIMODEL api;
            try
            {
                message = message.Replace("&", "&amp;").Replace("%", "&percnt;").Replace("<", "&lsaquo;").Replace(">", "&rsaquo;").Replace("\n", "<br/>");

                new proc_memoclass_record_novamsg_aluno()
                {
                    ID_PASSAPORTE   = seg_sessao.ID_PASSAPORTE,
                    ID_ALUNO        = aluno_id.Value,
                    ID_MEMO_RECORD  = rec_id.Value,
                    DS_MSG          = (anexo_tp == 0) ? message : "",
                    TP_ANEXO        = anexo_tp,
                    DS_ANEXO        = (anexo_tp == 1) ? message : ""
                }.Execute();
            }
            catch (Exception e)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR  = 0,
                DT_REF    = since1970(DateTime.Now)
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_record_send_message", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sends a memo text to a session named by a scanned code. The decoded code must split on
        /// ';' into exactly two parts, and only the second is used: abc;XYZ yields XYZ, while a;b;c
        /// or a value without ';' is rejected with ID_ERROR 1 before logging, session or device
        /// check.
        /// </summary>
        public JsonResult memo_class_text_qrcode(string iddevice,
                                                  Int64?  texto_id,
                                                  Int64?  aluno_id,
                                                  string  qrcode,
                                                  string  texto,
                                                  Int64?  dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            qrcode = Server.UrlDecode(qrcode);

            string[] arr = qrcode.Split(new Char[] { ';' });
            if (arr.Length != 2)
            {
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = "Código inválido!"
                }, JsonRequestBehavior.AllowGet);
            }

            qrcode = arr[1];

            this.writelog("in:memo_class_text_qrcode", new { iddevice, texto_id, aluno_id, qrcode, texto, dtref });

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            APIMODEL api;
            try
            {
                WISEObjetos.memo_class.enviaSessaoAluno(qrcode, Convert.ToInt64(iddevice), aluno_id.Value, 1, texto_id.Value,texto);
            }
            catch (Exception e)
            {
                this.writelog("out:memo_class_text_qrcode", e.ToString());
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF = since1970(DateTime.Now)
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_text_qrcode", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Fetches the student's text for texto_id from memo_class.buscaTextoAluno, keyed by device
        /// and student, and returns it as DS_TEXTO_LIVRE with the updates since dtref.
        /// </summary>
        public JsonResult memo_class_text_getwebtext(string iddevice,
                                          Int64? texto_id,
                                          Int64? aluno_id,
                                          Int64? dtref)
        {
            if (HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:memo_class_text_getwebtext", new { iddevice, texto_id, aluno_id, dtref });

            if (this.WISEObjetos == null)
                initsessao(__ANONYMOUS__);
            validaaluno(iddevice, aluno_id.Value);

            string texto_livre = "";
            APIMODEL api;
            try
            {
                texto_livre = WISEObjetos.memo_class.buscaTextoAluno(Convert.ToInt64(iddevice), aluno_id.Value, 1, texto_id.Value);
            }
            catch (Exception e)
            {
                this.writelog("out:memo_class_text_getwebtext", e.ToString());
                return Json(new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = e.Message
                }, JsonRequestBehavior.AllowGet);
            }

            api = new APIMODEL
            {
                ID_ERROR = 0,
                DT_REF = since1970(DateTime.Now),
                DS_TEXTO_LIVRE = texto_livre
            };

            DateTime dtRef = convertDate(dtref.Value);
            getUpdates(ref api, aluno_id.Value, dtRef);

            this.writelog("out:memo_class_text_getwebtext", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Stores an uploaded recording file and registers it for the student and recording. It
        /// runs for any HTTP method and checks the device before a session exists, which works
        /// because validaaluno reads the device table directly.
        /// </summary>
        public JsonResult uploadfile(string iddevice, Int64? aluno_id, Int64? record_id)
        {
            this.writelog("in:uploadfile", new { iddevice, aluno_id, record_id});
            validaaluno(iddevice, aluno_id.Value);

            string fileName = "";
            // Checa se pelo menos um arquivo foi enviado 
            if (Request.Files.Count > 0)
            { 
                HttpPostedFileBase file = Request.Files[0];

                // Example: a client file C:\tmp\rec.mp3 saved at 14:05:09 becomes
                // _yyyyMMdd020509_rec.mp3, since GetFileName drops the folder and hh is the
                // 12-hour hour.
                fileName = "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + "_" + System.IO.Path.GetFileName(file.FileName);
                string path = System.IO.Path.Combine(Server.MapPath("~/UPLOADFILE/"), fileName);
                file.SaveAs(path);
            }
            else
            {
                // With no file attached, the exception goes to OnException and nothing is
                // registered.
                throw new Exception("Arquivo não anexado.");
            }

            // The session opens here in every case, after the file is already on disk.
            initsessao(__ANONYMOUS__);
            int ret = new proc_memoclass_record_audioaluno()
            {
                ID_PASSAPORTE = seg_sessao.ID_PASSAPORTE,
                ID_ALUNO = aluno_id,
                ID_MEMO_RECORDING = record_id,
                DS_ARQUIVO = fileName
            }.Execute();

            this.writelog("out:uploadfile", new { ret });
            return Json(new { ret }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Registers a phone's hardware details under the anonymous session and returns the new id
        /// as DEVICE_ID. The other actions take a device id as iddevice, and validaaluno looks it
        /// up in the same tb_dispositivo table. GET and POST are both accepted.
        /// </summary>
        public JsonResult setNewDevice(string uuid, string serial, string manufacturer, string devmodel, string version, string platform)
        {
            if (HttpContext.Request.HttpMethod != "GET" && HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            this.writelog("in:setNewDevice", new { uuid, serial, manufacturer, devmodel, version, platform});
            initsessao(__ANONYMOUS__);

            Int64? device_id = this.WISEObjetos.dispositivo.salvar(new tb_dispositivo
            {
                DEV_UUID = uuid,
                DEV_SERIAL = serial,
                DEV_MANUFACTURER = manufacturer,
                DEV_MODEL = devmodel,
                DEV_VERSION = version,
                DEV_PLATFORM = platform
            });

            APIMODEL api = new APIMODEL
            {
                ID_ERROR = 0,
                DEVICE_ID = device_id.Value
            };

            this.writelog("out:setNewDevice", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Authenticates the user and returns the student profile with a full update set including
        /// grades. dtref is required; without it, or for another method, an empty object comes
        /// back. User and password are URL-decoded and upper-cased before initsessao, and an empty
        /// password sends the login through login2 by user name alone.
        /// </summary>
        public JsonResult login(string iddevice, string user, string passwd, Int64? dtref)
        {
            if ((HttpContext.Request.HttpMethod != "GET" && HttpContext.Request.HttpMethod != "POST") || dtref == null)
                return Json(new { }, JsonRequestBehavior.AllowGet);

            user   = Server.UrlDecode(user);
            passwd = Server.UrlDecode(passwd);

            this.writelog("in:login", new { iddevice,user, dtref});

            initsessao(user.ToUpper(), passwd.ToUpper());

            tb_seg_usuario tb_seg_usuario = this.WISEObjetos.seg_usuario.listar(seg_sessao.ID_USUARIO.Value);
            DateTime dtRef = convertDate(dtref.Value);
            
            // Besides the user id, aluno.login gets the device id and the client reference time; a
            // result without ID_ALUNO ends the request with an exception.
            tb_aluno tb_aluno = this.WISEObjetos.aluno.login(seg_sessao.ID_USUARIO.Value, Convert.ToInt64(iddevice), dtRef);

            if (tb_aluno.ID_ALUNO == null)
                throw new Exception("Aluno não encontrado");

            // EMAIL falls back to the user name when the student has none, and a stored e-mail is
            // URL-encoded; the exercise counts are unwrapped with .Value and narrowed to Int32.
            APIMODEL api = new APIMODEL
            {
                ID_ERROR         = 0,
                ALUNO_ID         = tb_aluno.ID_ALUNO.Value,
                USUARIO_ID       = tb_aluno.ID_USUARIO.Value,
                DS_NOME          = tb_aluno.DS_NOME,
                EMAIL            = (tb_aluno.DS_EMAIL == null)?user:Server.UrlEncode(tb_aluno.DS_EMAIL),
                CD_TIPO          = tb_aluno.PEC,
                DS_SEMESTRE      = "",
                DS_LEVEL         = tb_aluno.DESCRICAO_NIVEL,
                DS_TURMA         = tb_aluno.DESCRICAO_TURMA,
                DT_REF           = since1970(DateTime.Now),
                QTD_MEMO_EX      = (Int32)tb_aluno.EX_TOTAL.Value,
                QTD_MEMO_EX_FEITO= (Int32)tb_aluno.EX_FEITO.Value
            };

            // login true makes getUpdates add SCORE.
            this.getUpdates(ref api, tb_aluno.ID_ALUNO.Value, dtRef, true);
            this.writelog("out:login", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same as login, with a version argument that is only written to the log; the log tags
        /// stay in:login and out:login.
        /// </summary>
        public JsonResult loginV2(string iddevice, string version, string user, string passwd, Int64? dtref)
        {
            if ((HttpContext.Request.HttpMethod != "GET" && HttpContext.Request.HttpMethod != "POST") || dtref == null)
                return Json(new { }, JsonRequestBehavior.AllowGet);

            user = Server.UrlDecode(user);
            passwd = Server.UrlDecode(passwd);

            this.writelog("in:login", new { iddevice, version, user, dtref });

            initsessao(user.ToUpper(), passwd.ToUpper());

            tb_seg_usuario tb_seg_usuario = this.WISEObjetos.seg_usuario.listar(seg_sessao.ID_USUARIO.Value);
            DateTime dtRef = convertDate(dtref.Value);

            tb_aluno tb_aluno = this.WISEObjetos.aluno.login(seg_sessao.ID_USUARIO.Value, Convert.ToInt64(iddevice), dtRef);

            if (tb_aluno.ID_ALUNO == null)
                throw new Exception("Aluno não encontrado");

            APIMODEL api = new APIMODEL
            {
                ID_ERROR = 0,
                ALUNO_ID = tb_aluno.ID_ALUNO.Value,
                USUARIO_ID = tb_aluno.ID_USUARIO.Value,
                DS_NOME = tb_aluno.DS_NOME,
                EMAIL = (tb_aluno.DS_EMAIL == null) ? user : Server.UrlEncode(tb_aluno.DS_EMAIL),
                CD_TIPO = tb_aluno.PEC,
                DS_SEMESTRE = "",
                DS_LEVEL = tb_aluno.DESCRICAO_NIVEL,
                DS_TURMA = tb_aluno.DESCRICAO_TURMA,
                DT_REF = since1970(DateTime.Now),
                QTD_MEMO_EX = (Int32)tb_aluno.EX_TOTAL.Value,
                QTD_MEMO_EX_FEITO = (Int32)tb_aluno.EX_FEITO.Value
            };

            this.getUpdates(ref api, tb_aluno.ID_ALUNO.Value, dtRef, true);
            this.writelog("out:login", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Registers a student from a numeric code with its password, an e-mail and an app
        /// password, all upper-cased, then logs in with a user name derived from the code. Example:
        /// gcm 0042 gives user 2.42. A non-numeric gcm makes Convert.ToInt32 throw. The password is
        /// URL-encoded because login decodes its arguments again, and dtref 0 makes the update set
        /// start at the epoch.
        /// </summary>
        public JsonResult setRegisterAluno(string iddevice, string gcm, string gcm_senha,  string email, string passwd)
        {
            if (HttpContext.Request.HttpMethod != "GET" && HttpContext.Request.HttpMethod != "POST")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            APIMODEL api = null;
            gcm = Server.UrlDecode(gcm);
            gcm_senha = Server.UrlDecode(gcm_senha);
            email = Server.UrlDecode(email);
            passwd = Server.UrlDecode(passwd);

            this.writelog("in:setRegisterAluno", new { iddevice, gcm, email});

            initsessao(__ANONYMOUS__);

            tb_aluno tb_aluno_ret = this.WISEObjetos.aluno.register_aluno(Convert.ToInt32(gcm),gcm_senha.ToUpper(), email.ToUpper(), passwd.ToUpper(), Convert.ToInt64(iddevice));
            if (tb_aluno_ret.ID_USUARIO == null)
            {
                api = new APIMODEL
                {
                    ID_ERROR = 1,
                    DS_ERROR = "Aluno não encontrado"
                };
            }
            else
            { 
                // On success the response comes from login, so out:setRegisterAluno is not logged;
                // login's method check passes because it sees the same request.
                return login(iddevice, "2." + (Convert.ToInt32(gcm)).ToString(), Server.UrlEncode(passwd.ToUpper()), 0);
            }

            this.writelog("out:setRegisterAluno", api);
            return Json(api, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET-only batch action: opens the anonymous session, runs notificacao.enviar_nadata and
        /// reports its count and the elapsed seconds.
        /// </summary>
        public JsonResult sendpush_nadata()
        {
            if (HttpContext.Request.HttpMethod != "GET")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            initsessao(__ANONYMOUS__);

            DateTime tsStart = DateTime.Now;

            Int64 nr_enviado = this.WISEObjetos.notificacao.enviar_nadata();

            TimeSpan ts = DateTime.Now.Subtract(tsStart);

            return Json(new { ret = "ok", qte = nr_enviado, tempo_seg = ts.TotalSeconds }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// GET-only batch action reporting the count from dbsite.sync_triggered; tempo_seg covers
        /// only that call, not the homework procedure run afterwards.
        /// </summary>
        public JsonResult sync_dbsite()
        {
            if (HttpContext.Request.HttpMethod != "GET")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            initsessao(__ANONYMOUS__);

            DateTime tsStart = DateTime.Now;

            Int64 nr_enviado = this.WISEObjetos.dbsite.sync_triggered();

            TimeSpan ts = DateTime.Now.Subtract(tsStart);

            //Liberar percentual de homework....
            new proc_homework_liberar_automatico().Execute();

            return Json(new { ret = "ok", qte = nr_enviado, tempo_seg = ts.TotalSeconds }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Runs the memo adjustment procedure; unlike the two batches above, a failure is caught
        /// and reported as qte -1 with the full exception text in ret.
        /// </summary>
        public JsonResult ajuste_dbsite()
        {
            if (HttpContext.Request.HttpMethod != "GET")
                return Json(new { }, JsonRequestBehavior.AllowGet);

            initsessao(__ANONYMOUS__);

            Int64 nr_enviado;
            string ret;
            DateTime tsStart = DateTime.Now;


            try
            {
                nr_enviado = new proc_memoclass_ajuste_automatico().Execute();
                ret = "ok";
            }
            catch (Exception ex)
            {
                nr_enviado = -1;
                ret = ex.ToString();
            }

            TimeSpan ts = DateTime.Now.Subtract(tsStart);
            return Json(new { ret = ret, qte = nr_enviado, tempo_seg = ts.TotalSeconds }, JsonRequestBehavior.AllowGet);
        }
    }
}
