/*
 * Menu item row of tb_seg_menu, filled by getMenu through its SELECT m.* query.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_seg_menu : ModelBase<tb_seg_menu>
    {
        public string DS_LINK { get; set; }
        public long? ID_MENU { get; set; }
        public string DS_MENU { get; set; }
    }
}
