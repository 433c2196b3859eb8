using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class vw_seg_usuario_permissao : ModelBase<vw_seg_usuario_permissao>
    {
        public long? ID_PERMISSAO { get; set; }
        public long? ID_USUARIO { get; set; }
        public long? NR_ACAO { get; set; }
        public string DS_PERMISSAO { get; set; }
        /// <summary>As ações marcadas na tela (bits de NR_ACAO), somadas ao salvar.</summary>
        public long[] ACAO { get; set; }

        protected override string ordem { get { return "ID_PERMISSAO"; } }
    }
}
