/*
 * User row of tb_seg_usuario that buscar looks up by CD_LOGIN and ID_DOMINIO.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_seg_usuario : ModelBase<tb_seg_usuario>
    {
        public string CD_LOGIN { get; set; }
        public DateTime? DH_ULT_ACESSO { get; set; }
        public string DS_NOME { get; set; }
        public string DS_EMAIL { get; set; }
        public string DS_SENHA { get; set; }
        /// <summary>
        /// buscar rejects only FL_ATIVO == false, so a user whose FL_ATIVO is null can still log
        /// in.
        /// </summary>
        public bool? FL_ATIVO { get; set; }
        public bool? FL_TROCARSENHA { get; set; }
        public long? ID_CLIENTE { get; set; }
        public long? ID_DOMINIO { get; set; }
        public long? ID_LOJA { get; set; }
        public long? ID_PAR { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_USUARIO { get; set; }
    }
}
