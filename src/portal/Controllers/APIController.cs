/*
 * Declares plain data classes whose public properties carry API records: blog posts, notifications
 * with their buttons and messages, calendar entries, events, class groups, score sheets and
 * memo-class texts. They hold no logic, so values set by one piece of code are read back unchanged
 * through the getters, which is also how a JSON serializer sees them. Several of them repeat a
 * type in the ViewModels.api namespace field for field, so a change to one shape usually has to be
 * made to its twin as well.
 */
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using RestSharp;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Web.Configuration;
using System.Web.Http;
using fentera.JWT;
using fentera.portal.ViewModels.api;
using fentera.services;


using System.Web.Http.Description;
using Newtonsoft.Json.Linq;
using QRCoder;
using fentera.portal.ViewModels;

namespace fentera.portal.Controllers
{
    /// <summary>
    /// Each text field comes as a _pt and an _en variant, so one object carries both languages.
    /// date is a string, so any formatting is done before it is set.
    /// </summary>
    public class APIBlog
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
    /// pos, type_ret and situacao are plain ints with no range check, so any int value round-trips.
    /// nivel and prx_nivel are strings, not numbers.
    /// </summary>
    public class APINotifyButtons
    {
        public int id { get; set; }
        public int notify_id { get; set; }
        public string label_pt { get; set; }
        public string label_en { get; set; }
        public string icon { get; set; }
        public int type_ret { get; set; }
        public int pos { get; set; }
        public string nivel { get; set; }
        public string prx_nivel { get; set; }
        public int situacao { get; set; }
    }

    /// <summary>
    /// id_acao is a plain int, so a message that never had it set reads 0 rather than null.
    /// </summary>
    public class  APINotifyMessage
    {
        public int id { get; set; }
        public int notify_id { get; set; }
        public string dir { get; set; }
        public string date { get; set; }
        public string text_pt { get; set; }
        public string text_en { get; set; }
        public int situacao { get; set; }
        public int id_acao { get; set; }
    }

    /// <summary>
    /// lido is a string rather than a bool, so which values it holds depends entirely on the code
    /// that fills it.
    /// </summary>
    public class APINotify
    {
        public int id { get; set; }
        public string date { get; set; }
        public string title_pt { get; set; }
        public string title_en { get; set; }
        public string content_pt { get; set; }
        public string content_en { get; set; }
        public string nivel { get; set; }
        public string lido { get; set; }
        public int situacao { get; set; }

    }

    /// <summary>
    /// The date parts are three separate ints rather than a DateTime, so no calendar check applies.
    /// Any combination can be stored, and an unset object reads 0 for all three.
    /// </summary>
    public class APICALENDAR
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
    /// Holds the event time twice, as the long l_data and as the strings s_data and s_hora, and
    /// nothing here keeps them in step. It has the same fields as Event in ViewModels.api, without
    /// inscrito.
    /// </summary>
    public class APIEvent
    {
        public int id { get; set; }
        public long l_data { get; set; }
        public string s_data { get; set; }
        public string s_hora { get; set; }
        public string titulo { get; set; }
        public string descr { get; set; }
        public int situacao { get; set; }
    }

    /// <summary>
    /// With no access modifier this class is internal, so it is usable only inside this assembly
    /// and cannot appear in the signature of a public action. Its fields match Turma in
    /// ViewModels.api.
    /// </summary>
    class APITurma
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
    /// Every grade, absence and note field is a string, so blank or non-numeric values pass through
    /// untouched, and any arithmetic must parse them first. Many fields come in sets ending 1, 2
    /// and f. The properties are the same as Score in ViewModels.api.
    /// </summary>
    public class APIScore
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
    /// Also internal by default. It has Recording's fields except DS_PATH, DS_AUDIO and DS_VIDEO,
    /// with ID_TEXTO in place of ID_REC, plus string NT_ fields.
    /// </summary>
    class APIMemoClassTexto
    {
        public int ID_NIVEL { get; set; }

        public int ID_TEXTO { get; set; }

        public int ID_TURMA { get; set; }

        public string DS_DATA { get; set; }

        public int ID_SITUACAO { get; set; }

        public string DS_INTRO_PT { get; set; }

        public string DS_TITULO_PT { get; set; }

        public int FL_NOVO { get; set; }

        public int ID_SEQ { get; set; }

        public string DS_NIVEL { get; set; }

        public string NT_S { get; set; }

        public string NT_CC { get; set; }

        public string NT_V { get; set; }

        public string NT_TC { get; set; }

        public string NT_TT { get; set; }
    }
}
