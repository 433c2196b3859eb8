/*
 * Plain data classes exchanged with API clients. They cover a base error pair (code and text) that
 * response types inherit, plus shapes for notifications, blog posts, calendar entries, user
 * details and per-category counters of new items. None of them hold logic. List members such as
 * buttons, chat, ITEMS and Calendar stay null until a caller assigns them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


using fentera.entity;

namespace fentera.viewmodels
{
    public class processo
    {
        public long ret { get; set; }
    }

    #region Basic Models
    //############## Basic Models
    public class Resposta
    {
        /// <summary>
        /// Error code and text carried by every response type that derives from this class. They
        /// stay 0 and null until set.
        /// </summary>
        public int ID_ERRO { get; set; }
        public string DS_ERRO { get; set; }
    }

    //############## Notify Models
    public class YANotifyAnswer
    {
        public string ID { get; set; }
        /// <summary>
        /// Dates are plain strings throughout these models, so their format is whatever the
        /// producing side writes.
        /// </summary>
        public string DATE { get; set; }
        public string TEXT { get; set; }
    }    
    public class YABlog
    {
        public string id { get; set; }
        public string date { get; set; }
        public string expired { get; set; }
        public int likes { get; set; }
        public int comments { get; set; }
        public string title { get; set; }
        public string thumbnail { get; set; }
        public string shortdescr { get; set; }
        public string fullimage { get; set; }
        public string content { get; set; }
    }
    public class YANotifyButtons
    {
        public string label { get; set; }
        public string icon { get; set; }
        public string type { get; set; }

        /// <summary>
        /// nivel and prx_nivel are strings, so any comparison between levels happens on text.
        /// </summary>
        public string nivel { get; set; }
        public string prx_nivel { get; set; }
    }
    public class YANotifyMessage
    {
        public string id { get; set; }
        public string dir { get; set; }
        public string date { get; set; }
        public string text { get; set; }
    }
    public class YANotify
    {
        public string id { get; set; }
        public string date { get; set; }
        public string expired { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public List<YANotifyButtons> buttons { get; set; }
        public List<YANotifyMessage> chat { get; set; }
    }
    public class YACalendar
    {
        /// <summary>
        /// The date is split into separate integer day, month and year fields. Nothing here checks
        /// that they form a real date.
        /// </summary>
        public int id { get; set; }
        public int dia { get; set; }
        public int mes { get; set; }
        public int ano { get; set; }

        public string descr { get; set; }


        public int situacao { get; set; }
    }
    //############## FenteRa-BLOG
    public class YAModel : Resposta
    {
        /// <summary>
        /// The class inherits ID_ERRO and DS_ERRO, so one object can carry both user data and an
        /// error outcome.
        /// </summary>
        public string UUID { get; set; }
        public string CD_PASSPORT { get; set; }
        public long ID_USUARIO { get; set; }
        public long ID_ALUNO { get; set; }
        public string DS_USUARIO { get; set; }
        public string DS_EMAIL { get; set; }
        public string DS_LEVEL { get; set; }
        public List<string> ITEMS { get; set; }
        public List<YANotifyAnswer> NOTIFY_ANSWER { get; set; }

        public YABlog BLOG { get; set; }
        public YANotify NOTIFY { get; set; }
        public List<YACalendar> Calendar { get; set; }
    }
    public class Acesso : Resposta
    {
        public string UUID { get; set; }
        /// <summary>
        /// ID_USUARIO is an int here but a long in YAModel, so the same id fits both types only
        /// while it stays within int range.
        /// </summary>
        public int ID_USUARIO { get; set; }
        public string DS_USUARIO { get; set; }
        public string DS_LEVEL { get; set; }
        /// <summary>
        /// Each NR_*_NOVO counter starts at 0 until the producer sets it.
        /// </summary>
        public int NR_BLOG_NOVO { get; set; }
        public int NR_NOTIFY_NOVO { get; set; }
        public int NR_VOCAB_NOVO { get; set; }
        public int NR_EVENT_NOVO { get; set; }
        public int NR_REPORT_NOVO { get; set; }
    }        
    #endregion 
}
