/*
 * Serves a teacher's chat through PubNub, limiting every channel to those listed for the login in
 * the session. The constructor loads the publish, subscribe and secret keys from app settings into
 * a configuration shared by the instance's actions. Each action first calls ValidaSessao and then
 * reads seg_sessao. ChatHistory creates a channel when no name is given, checks it with
 * ValidaCanal and reads its last 100 messages. sendMessage publishes through a short-lived client
 * and stores the last message. deleteMessage removes the message at the given time token.
 */
using PubnubApi;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using fentera.comum;
using fentera.entity;
using fentera.viewmodels;
using Microsoft.ApplicationInsights;


namespace fentera.portal.web.Controllers
{
    public class chatController : BaseController
    {
        TelemetryClient telemetry;

        /// <summary>
        /// A new client is built in each action from pnConfiguration after its Uuid is set.
        /// </summary>
        private Pubnub pubnub { get; set; }

        private string PublishKey = ConfigurationManager.AppSettings["publishKey"];
        private string SubscribeKey = ConfigurationManager.AppSettings["subscribeKey"];
        private string SecretKey = ConfigurationManager.AppSettings["secretKey"];

        private PNConfiguration pnConfiguration = new PNConfiguration();

        private List<Dictionary<string, string>> messageList = new List<Dictionary<string, string>>();

        public chatController()
        {
            pnConfiguration.PublishKey = PublishKey;
            pnConfiguration.SubscribeKey = SubscribeKey;
            pnConfiguration.SecretKey = SecretKey;
            // BODY verbosity makes the client log request and response bodies.
            pnConfiguration.LogVerbosity = PNLogVerbosity.BODY;

            telemetry = new TelemetryClient();
        }
        [HttpPost]
        public PartialViewResult chat_channel_listar()
        {
            ModelState.Clear();
            List<chatChannelViewList> lista = new List<chatChannelViewList>();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "chat_listarpartial", null);

                // A null domain is passed as 0.
                lista = WISEObjetos.chat.listar_professor_chatChannel(Convert.ToInt64(seg_sessao.CD_LOGIN), seg_sessao.ID_DOMINIO ?? 0);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            // On failure an empty list is rendered.
            return PartialView(lista);
        }

        [HttpGet]
        public async Task<ActionResult> ChatHistory(string channelName, long receptorId, bool isGroup)
        {
            PNHistoryResult response = new PNHistoryResult();
            try
            {
                ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "ChatHistory", null);

                // An empty name means no channel exists yet: one is created between the teacher
                // and a student or a class, and its name is used from here on.
                if (string.IsNullOrEmpty(channelName))
                {
                    fentera.viewmodels.chatChannelReq model = new viewmodels.chatChannelReq();
                    model.idReceptor = receptorId;
                    model.isGroup = isGroup;
                    channelName = await criar_chat_channel(model, seg_sessao.CD_LOGIN);
                }
                ValidaCanal(channelName);
                ViewBag.ChannelName = channelName;
                ViewBag.LoginId = seg_sessao.CD_LOGIN;
                ViewBag.isGroup = isGroup;
                // Requests made by this client are identified by the session login.
                pnConfiguration.Uuid = seg_sessao.CD_LOGIN;

                pubnub = new Pubnub(pnConfiguration);


                response = (await pubnub.History()
                                .Channel(channelName)
                                .Count(100)
                                .ExecuteAsync()).Result;
            }
            catch (Exception ex)
            {
                // On failure the partial view receives an empty history result.
                telemetry.TrackException(ex);
            }

            return PartialView("_ChatHistoryPartial", response);
        }

        [HttpPost]
        public async Task<ActionResult> sendMessage(messageDetail model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "chat_sendMessage", null);

            // The posted sender must be the session login; otherwise the action answers without
            // publishing or storing anything.
            if (Convert.ToString(model.LOGIN_ID) != seg_sessao.CD_LOGIN)
            {
                return Json(JsonRequestBehavior.AllowGet);
            }
            ValidaCanal(model.CHANNEL_NAME);

            pnConfiguration.Uuid = seg_sessao.CD_LOGIN;

            // Blank or whitespace-only messages are not published, but the last-message record
            // below is still updated with them.
            if (!string.IsNullOrEmpty(model.MESSAGE.Trim()))
            {
                this.publishMessage(model);
            }

            atualizarLastMsg lastmsgmodel = new atualizarLastMsg();

            lastmsgmodel.CHANNEL_NOME = model.CHANNEL_NAME;
            lastmsgmodel.MESSAGE = model.MESSAGE;

            WISEObjetos.chat.atualizar_last_message(lastmsgmodel);
            return Json(JsonRequestBehavior.AllowGet);
        }

        private void publishMessage(messageDetail _model)
        {

            // Milliseconds since the Unix epoch in UTC; a time 1.5 seconds after the epoch gives
            // 1500.
            long timetoken = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;

            Dictionary<string, string> message = new Dictionary<string, string>();

            message.Add("message", _model.MESSAGE);
            message.Add("senderId", Convert.ToString(_model.LOGIN_ID));
            // A missing sender name is sent as an empty string.
            message.Add("senderName", Convert.ToString(_model.SENDER_NOME != null ? _model.SENDER_NOME : ""));
            message.Add("time", Convert.ToString(timetoken));
            message.Add("userType", Convert.ToString(_model.ID_DOMINIO));
            message.Add("mediaType", "1");

            // The sender id checked in sendMessage becomes the client's id.
            pnConfiguration.Uuid = Convert.ToString(_model.LOGIN_ID);
            pubnub = new Pubnub(pnConfiguration);
            // The message is published only from the status callback once the subscription reports
            // a connection, and the client is destroyed after the publish answers, so each call
            // uses a fresh client.
            pubnub.Subscribe<string>()
                .Channels(new string[]{
                _model.CHANNEL_NAME
                }).Execute();

            SubscribeCallbackExt listenerSubscribeCallback = new SubscribeCallbackExt(
            delegate (PubnubApi.Pubnub pubnubObj, PNMessageResult<Object> messageResult)
            {
                if (messageResult != null)
                {
                    // Handle new message stored in messageResult.Message
                    string jsonString = messageResult.Message.ToString();
                    // Messages received on the channel are parsed from JSON into string
                    // dictionaries and kept in messageList.
                    Dictionary<string, string> deserializeJSON = pubnub.JsonPluggableLibrary.DeserializeToObject<Dictionary<string, string>>(jsonString);
                    messageList.Add(deserializeJSON);
                }
            },
            delegate (PubnubApi.Pubnub pubnubObj, PNPresenceEventResult presenceResult)
            {
            },
            delegate (PubnubApi.Pubnub pubnubObj, PNStatus statusResult)
            {
                if (statusResult.Category == PNStatusCategory.PNConnectedCategory)
                {
                    // Publish returned from OnConnected event
                    pubnub.Publish()
                     .Channel(_model.CHANNEL_NAME)
                    .Message(message)
                    .Execute(new PNPublishResultExt((publishResult, publishStatus) =>
                    {
                        pubnubObj.Destroy();
                    }));
                }
            });
            pubnub.AddListener(listenerSubscribeCallback);
        }

        [HttpPost]
        public async Task<ActionResult> deleteMessage(messageDetail model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "chat_sendMessage", null);
            ValidaCanal(model.CHANNEL_NAME);
            PNHistoryResult response = new PNHistoryResult();
            pubnub = new Pubnub(pnConfiguration);

            PNResult<PNDeleteMessageResult> deleteMessageResponse = await pubnub.DeleteMessages()
                    .Channel(model.CHANNEL_NAME)
                    .Start(model.START_TIME - 1)
                    .End(model.START_TIME)
                    .ExecuteAsync();
            // A failed delete throws, so the caller gets an error instead of the view.
            if (deleteMessageResponse.Status.Error)
                throw new Exception("Mensagem não excluída");



            // The view receives an empty history result, not the channel's remaining messages.
            return PartialView("_ChatHistoryPartial", response);
        }

        /// <summary>Recusa o canal que não é um dos canais do professor da sessão.</summary>
        private void ValidaCanal(string channelName)
        {
            // The login is converted with a null result taken as 0, and a channel name missing
            // from the teacher's list raises SessaoInvalidaException.
            if (!WISEObjetos.chat.listar_professor_chatChannel(FormataDados.getInt64(seg_sessao.CD_LOGIN) ?? 0, seg_sessao.ID_DOMINIO ?? 0).Any(c => c.CHANNEL_NAME == channelName))
                throw new SessaoInvalidaException("Acesso negado: " + channelName);
        }

        private async Task<string> criar_chat_channel(chatChannelReq _model, string cd_login)
        {
            string retorno = string.Empty;
            try
            {
                criarChatChannel channel = new criarChatChannel();
                channel.ID_PROFESSOR = Convert.ToInt64(cd_login);
                channel.IS_GROUP = _model.isGroup;
                // For a group the receptor id is the class id; for example isGroup true with
                // receptor 42 gives ID_TURMA 42 and ID_ALUNO 0, and the reverse for a single
                // student.
                channel.ID_ALUNO = _model.isGroup ? 0 : _model.idReceptor;
                channel.ID_TURMA = _model.isGroup ? _model.idReceptor : 0;

                retorno = WISEObjetos.chat.criar_chat_channel(channel);
            }
            catch (Exception ex)
            {
                // On failure an empty name is returned, which ValidaCanal then checks against the
                // teacher's channels like any other name.
                telemetry.TrackException(ex);
            }

            return retorno;
        }
    }
}
