using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class vw_seg_usuario_permissao : ModelBase<vw_seg_usuario_permissao>
    {
        public long? ID_PERMISSAO { get; set; }
        public long? ID_USUARIO { get; set; }
        public long? NR_ACAO { get; set; }
    }
}
