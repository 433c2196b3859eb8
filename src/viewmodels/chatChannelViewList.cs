using System;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class chatChannelViewList : BaseViewModel
    {
        //Atributos utilizados no Viewmodel
        public long ID { get; set; }
        /// <summary>
        /// One chat channel; IS_GROUP tells a group channel from a direct one with ID_RECEPTOR.
        /// </summary>
        public string CHANNEL_NAME { get; set; }
        public string DISPLAY_NAME { get; set; }
        public long ID_RECEPTOR { get; set; }
        public Boolean IS_GROUP { get; set; }
        public string LAST_MESSAGE { get; set; }
    }
    public class messageDetail
    {
        //Atributos utilizados no Viewmodel
        public string CHANNEL_NAME { get; set; }
        public string SENDER_NOME { get; set; }
        public string MESSAGE { get; set; }
        /// <summary>
        /// Start time is a number rather than a DateTime, so sender and reader must agree on its
        /// unit.
        /// </summary>
        public long START_TIME { get; set; }
        public long LOGIN_ID { get; set; }
        public long ID_DOMINIO { get; set; }
    }
    public class chatChannelReq
    {
        //Atributos utilizados no Viewmodel
        public long idAluno { get; set; }
        public long idReceptor { get; set; }
        public Boolean isGroup { get; set; }
    }
}
