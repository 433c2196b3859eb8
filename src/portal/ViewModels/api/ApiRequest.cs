/*
 * Declares the request bodies the API accepts and the response objects it returns, all as plain
 * get/set properties with no logic beyond one constructor. When a JSON body is bound to these
 * types, Newtonsoft matches property names ignoring case but not underscores, so "id_device" will
 * not fill iddevice. Nullable long? fields let a missing value stay null, while plain long, int
 * and bool fields read 0 or false when absent. AlunoDetails collects a student's data into one
 * response, keeping related lists flat and linked by shared id fields.
 */
using Microsoft.IdentityModel.Tokens;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Transactions;

using fentera.JWT;
using fentera.services;
using System.Security.Cryptography;
using Amazon.S3;
using Amazon.S3.Model;

namespace fentera.portal.ViewModels.api
{
    public class Register
    {
        public string iddevice { get; set; }
        /// <summary>
        /// cgm is a string here but CGM is an int in Score, so moving a value between them needs
        /// parsing.
        /// </summary>
        public string cgm { get; set; }
        public string cgm_senha { get; set; }
        public string email { get; set; }
        public string passwd { get; set; }
        public string lingua { get; set; }
    }

    /// <summary>
    /// dtref is a plain long, so a login body without it binds as 0. It has the same type as
    /// AlunoDetails.DT_REF.
    /// </summary>
    public class Login
    {
        public string iddevice { get; set; }
        public string version { get; set; }
        public string user { get; set; }
        public string passwd { get; set; }
        public long dtref { get; set; }
    }
    /// <summary>
    /// Errors travel in ID_ERROR and DS_ERROR inside the same object as the data. Every list is
    /// null until assigned, so an unfilled list serializes as null rather than an empty array.
    /// </summary>
    public class AlunoDetails
    {
        public int ID_ERROR { get; set; }
        public string DS_ERROR { get; set; }
        public long DEVICE_ID { get; set; }
        public long ALUNO_ID { get; set; }
        public long USUARIO_ID { get; set; }
        public string DS_NOME { get; set; }
        public string EMAIL { get; set; }
        public string CD_TIPO { get; set; }
        public string DS_SEMESTRE { get; set; }
        public string DS_LEVEL { get; set; }
        public string DS_TURMA { get; set; }
        public long QTD_MEMO_EX { get; set; }
        public long QTD_MEMO_EX_FEITO { get; set; }
        public List<Turma> TURMAS { get; set; }
        public List<Blog> BLOG { get; set; }
        public List<Event> EVENT { get; set; }
        /// <summary>
        /// EVENT, EVENT_LIST and EVENT_INSCR share the Event type, so only their contents differ.
        /// </summary>
        public List<Event> EVENT_LIST { get; set; }
        public List<Event> EVENT_INSCR { get; set; }
        public List<Recording> MC_REC { get; set; }
        public List<RecordingMessage> MC_REC_MSG { get; set; }
        /// <summary>
        /// Options link to an exercise in this list through equal ID_EXERCICIO values, and messages
        /// in MC_REC_MSG link to MC_REC through ID_REC, so a reader must group the flat lists
        /// itself.
        /// </summary>
        public List<Exercise> MC_EXERCISE { get; set; }
        public List<ExerciseOpcao> MC_EXERCISE_OPCAO { get; set; }
        public long DT_REF { get; set; }
        public string DS_TEXTO_LIVRE { get; set; }
        public string accessToken { get; set; }
        public string DS_LINGUA { get; set; }
    }

    /// <summary>
    /// Same fields as APIBlog in the controller namespace; a change to either should be made to
    /// both.
    /// </summary>
    public class Blog
    {
        public int id { get; set; }
        public string date { get; set; }
        public string title_pt { get; set; }
        public string title_en { get; set; }
        public string descr_pt { get; set; }
        public string descr_en { get; set; }
        public string content_pt { get; set; }
        public string content_en { get; set; }
        public string url_thumb { get; set; }
        public string url_fullimage { get; set; }
        public int situacao { get; set; }
    }

    /// <summary>
    /// isGroup is a plain bool, so a body that omits it binds as false.
    /// </summary>
    public class criarChatChannelReq
    {
        public long idAluno { get; set; }
        public long idReceptor { get; set; }
        public bool isGroup { get; set; }
    }

    public class atualizarLastMsgReq
    {
        public long idchannel { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Adds inscrito to the APIEvent fields, and a missing value reads false.
    /// </summary>
    public class Event
    {
        public int id { get; set; }
        public long l_data { get; set; }
        public string s_data { get; set; }
        public string s_hora { get; set; }
        public string titulo { get; set; }
        public string descr { get; set; }
        public int situacao { get; set; }
        public bool inscrito { get; set; }
    }

    /// <summary>
    /// Every id and dtref is nullable, so an omitted value stays null instead of 0, and code using
    /// them must handle null.
    /// </summary>
    public class SubscribeEvent
    {
        public string iddevice { get; set; }
        public string tipo { get; set; }
        public long? evento_id { get; set; }
        public long? aluno_id { get; set; }
        public long? dtref { get; set; }
    }

    /// <summary>
    /// Same fields as APITurma, but public, so it can appear in public signatures.
    /// </summary>
    public class Turma
    {
        public long CODIGO { get; set; }
        public string DESCRICAO { get; set; }
        public long NIVEL { get; set; }
        public string DESCRICAO_NIVEL { get; set; }
        public int EX_TOTAL { get; set; }
        public int EX_FEITO { get; set; }
        public int CP_TOTAL { get; set; }
        public int CP_FEITO { get; set; }
    }

    /// <summary>
    /// Same fields and types as APICALENDAR.
    /// </summary>
    public class Calendar
    {
        public int id { get; set; }
        public int tipo { get; set; }
        public int aluno_id { get; set; }
        public int dia { get; set; }
        public int mes { get; set; }
        public int ano { get; set; }
        public string descr { get; set; }
        public int situacao { get; set; }
    }

    /// <summary>
    /// DS_PATH is a separate string from DS_AUDIO and DS_VIDEO, and nothing here joins them.
    /// </summary>
    public class Recording
    {
        public int ID_NIVEL { get; set; }

        public int ID_REC { get; set; }

        public int ID_TURMA { get; set; }

        public string DS_DATA { get; set; }

        public int ID_SITUACAO { get; set; }

        public string DS_INTRO_PT { get; set; }

        public string DS_TITULO_PT { get; set; }

        public string DS_PATH { get; set; }

        public string DS_AUDIO { get; set; }
        public string DS_VIDEO { get; set; }

        public int FL_NOVO { get; set; }

        public int ID_SEQ { get; set; }

        public string DS_NIVEL { get; set; }
    }

    /// <summary>
    /// FL_DIR, FL_NOVO and TP_ANEXO are plain ints with no range check here.
    /// </summary>
    public class RecordingMessage
    {
        public int ID_REC { get; set; }

        public int ID_MSG { get; set; }

        public string DS_DATA { get; set; }

        public int FL_DIR { get; set; }

        public string DS_TEXTO_PT { get; set; }

        public int FL_NOVO { get; set; }

        public int ID_SEQ { get; set; }

        public int TP_ANEXO { get; set; }

    }

    public class Exercise
    {
        public int ID_EXERCICIO { get; set; }

        public int ID_TIPO { get; set; }

        public int ID_TURMA { get; set; }

        public int ID_SITUACAO { get; set; }

        public string DS_TITULO_PT { get; set; }

        public string DS_TEXTO_PT { get; set; }

        public string DS_PATH { get; set; }

        public string DS_IMAGEM { get; set; }

        public string DS_AUDIO { get; set; }
        public string DS_VIDEO { get; set; }

        public int ID_SEQ { get; set; }

        public string DS_PACOTE { get; set; }

        public string DS_DATA { get; set; }
    }


    /// <summary>
    /// Belongs to an Exercise through an equal ID_EXERCICIO.
    /// </summary>
    public class ExerciseOpcao
    {

        public int ID_EXERCICIO { get; set; }

        public int ID_OPCAO { get; set; }
        public string DS_TEXTO { get; set; }

        public string DS_IMAGEM { get; set; }
        public string DS_TEXTO2 { get; set; }
    }

    /// <summary>
    /// Same properties and types as AudioMessageRequest.
    /// </summary>
    public class AudioDetails
    {
        public string iddevice { get; set; }

        public long? rec_id { get; set; }

        public long? aluno_id { get; set; }

        public long? anexo_tp { get; set; }

        public string message { get; set; }

        public long? dtref { get; set; }
    }

    public class ExercicioRequest
    {

        /// <summary>
        /// Sets the four numbers to 0, the values they would get anyway. A bound body overwrites
        /// only the fields it contains, so {"aluno_id":5} leaves turma_id, exercicio_id and
        /// fl_checkpoint at 0.
        /// </summary>
        public ExercicioRequest()
        {
            aluno_id = 0;
            turma_id = 0;
            exercicio_id = 0;
            fl_checkpoint = 0;
        }



        public string iddevice { get; set; }
        public long aluno_id { get; set; }
        public long turma_id { get; set; }
        public long exercicio_id { get; set; }
        public int fl_checkpoint { get; set; }
    }

    /// <summary>
    /// Same properties as APIScore, with every grade field kept as a string.
    /// </summary>
    public class Score
    {

        public int CGM { get; set; }

        public int unidade { get; set; }

        public int perfil { get; set; }

        public int bimestre { get; set; }

        public int nivel { get; set; }

        public int turma { get; set; }

        public string grupo { get; set; }

        public int flag2 { get; set; }

        public string TIPO { get; set; }

        public string CURSO { get; set; }

        public string DS_TURMA { get; set; }

        public string DS_DATA { get; set; }


        public string observacao { get; set; }


        public string mediaescrita1 { get; set; }


        public string mediaescrita2 { get; set; }


        public string mediaescritaf { get; set; }


        public string testeoral1 { get; set; }


        public string testeoral2 { get; set; }


        public string testeoralf { get; set; }


        public string testeescrito1 { get; set; }


        public string testeescrito2 { get; set; }


        public string testeescritof { get; set; }


        public string mediafinal1 { get; set; }


        public string mediafinal2 { get; set; }


        public string mediafinalf { get; set; }


        public string faltas1 { get; set; }


        public string faltas2 { get; set; }


        public string faltasf { get; set; }


        public string professor { get; set; }


        public string Titulo { get; set; }


        public string Descricao { get; set; }


        public string OBJETIVO { get; set; }


        public string DESCPROJETO { get; set; }


        public string ORALVOCABULARY1 { get; set; }


        public string ORALVOCABULARY2 { get; set; }


        public string ORALGRAMMAR1 { get; set; }


        public string ORALGRAMMAR2 { get; set; }


        public string ORALPRON1 { get; set; }


        public string ORALPRON2 { get; set; }


        public string ORALFLUENCY1 { get; set; }


        public string ORALFLUENCY2 { get; set; }


        public string ORALPART1 { get; set; }


        public string ORALPART2 { get; set; }


        public string NOTASPEAK { get; set; }


        public string ORALOBS1 { get; set; }


        public string ORALOBS2 { get; set; }


        public string FLAGORAL1 { get; set; }


        public string FLAGORAL2 { get; set; }


        public string DESCRICAOSPEECH { get; set; }


        public string NOTASPEECH { get; set; }


        public string NOTATOTALSPEAK { get; set; }


        public string NOTATOTALSPEECH { get; set; }


        public string NOTAFINALGRADE_SPEAK { get; set; }


        public string NOTAFINALGRADE_SPEECH { get; set; }


        public string NOTAFINALGRADE { get; set; }


        public string FREQONLINE { get; set; }


        public string Data { get; set; }


        public string PAPER { get; set; }


        public string RESULTPAPER { get; set; }


        public string YLE { get; set; }


        public string dt_ini { get; set; }


        public string dt_fin { get; set; }

    }

    /// <summary>
    /// Same shape as RecordingMessage, with ID_TEXTO in place of ID_REC.
    /// </summary>
    public class TextoMessage
    {
        public int ID_TEXTO { get; set; }

        public int ID_MSG { get; set; }

        public string DS_DATA { get; set; }

        public int FL_DIR { get; set; }

        public string DS_TEXTO_PT { get; set; }

        public int FL_NOVO { get; set; }

        public int ID_SEQ { get; set; }

        public int TP_ANEXO { get; set; }

    }

    /// <summary>
    /// String and Boolean are the same types as string and bool, and is_completely_viewed reads
    /// false when absent.
    /// </summary>
    public class VideoRequest
    {
        public String id_device { get; set; }

        public Boolean is_completely_viewed { get; set; }

        public long id_aluno { get; set; }
    }

    public class VideoPublishRequest
    {
        public long updated_by { get; set; }
        public bool is_publish { get; set; }
    }
    /// <summary>
    /// id_acao is a long here but an int in APINotifyMessage, so 3000000000 fits here but not
    /// there.
    /// </summary>
    public class NotificacaoMessageRequest
    {
        public String id_device { get; set; }

        public long id_aluno { get; set; }

        public long id_notificacao { get; set; }

        public long id_acao { get; set; }
        public string ds_message { get; set; }
    }

    /// <summary>
    /// All the ids are plain long, so omitted values bind as 0 rather than null.
    /// </summary>
    public class UploadAudioRequest
    {
        public string id_device { get; set; }

        public long id_aluno { get; set; }

        public long id_recording { get; set; }

        public long dt_ref { get; set; }
    }

    public class AudioMessageRequest
    {
        public string iddevice { get; set; }
        public long? rec_id { get; set; }
        public long? aluno_id { get; set; }

        public long? anexo_tp { get; set; }
        public string message { get; set; }
        public long? dtref { get; set; }
    }
    public class MemoTextRequest
    {

        public string id_device { get; set; }

        /// <summary>
        /// An int here, while QRCodeRequest, WebTextRequest and TextSalvarRequest take id_texto as
        /// long?. A body with 3000000000 binds there but fails to bind to this field.
        /// </summary>
        public int id_texto { get; set; }

        public long id_aluno { get; set; }
        public string ds_message { get; set; }
    }

    public class QRCodeRequest
    {

        public string id_device { get; set; }

        public long? id_texto { get; set; }

        public long? id_aluno { get; set; }

        public string ds_qrcode { get; set; }

        public string ds_texto { get; set; }

    }

    public class WebTextRequest
    {
        public String id_device { get; set; }
        public long? id_texto { get; set; }
        public long? id_aluno { get; set; }
    }

    public class WebText
    {
        public string ds_text_livre { get; set; }
    }

    public class TextSalvarRequest
    {
        public string id_device { get; set; }
        public long? id_texto { get; set; }
        public long? id_aluno { get; set; }
        public long? anexo_tp { get; set; }
        public string ds_message { get; set; }
    }

    /// <summary>
    /// id_aluno and dt_ref are nullable here, unlike the plain long fields of UploadAudioRequest.
    /// </summary>
    public class LogMessageRequest
    {

        public string id_device { get; set; }

        public string ds_message { get; set; }

        public long? id_aluno { get; set; }

        public long? dt_ref { get; set; }

    }

    public class UpdateLanguage
    {
        public string ds_lingua { get; set; }
    }

    public class AlunoDetailRequest
    {
        public long id_aluno { get; set; }

        public long dt_ref { get; set; }
    }

    public class AudioReq
    {
        public int id_nivel { get; set; }
    }

    /// <summary>
    /// All three fields are int, while AlunoDetailRequest.id_aluno is a long, so an id above
    /// 2147483647 cannot be sent in this request.
    /// </summary>
    public class MemoLastFetchReq
    {
        public int id_aluno { get; set; }
        public int id_turma { get; set; }
        public int tipo { get; set; }
    }
}
