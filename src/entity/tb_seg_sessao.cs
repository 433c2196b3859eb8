/*
 * Session returned by login and login2 and kept in the ASP.NET session by BaseController.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_seg_sessao : ModelBase<tb_seg_sessao>
    {
        public string CD_LOGIN { get; set; }
        public string DH_ULT_ACESSO_TEXT { get; set; }
        /// <summary>
        /// FL_TROCARSENHA is a plain bool, so getList never filters on it, whatever its value.
        /// </summary>
        public bool FL_TROCARSENHA { get; set; }
        public long? ID_CLIENTE { get; set; }
        public long? ID_DOMINIO { get; set; }
        public long? ID_PAR { get; set; }
        public string ID_PASSAPORTE { get; set; }
        public long? ID_SESSAO { get; set; }
        public long? ID_USUARIO { get; set; }
    }
}
