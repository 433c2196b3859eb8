/*
 * Declares settable properties over ModelBase<tb_blog>; DH_ALT_TEXT holds a date as text, and
 * FL_ATIVO is an int?, so it can be null as well as a number.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_blog : ModelBase<tb_blog>
    {
        public string DH_ALT_TEXT { get; set; }
        public string DS_CONTENT { get; set; }
        public string DS_DESCR { get; set; }
        public string DS_FULLIMAGE { get; set; }
        public string DS_THUMBNAIL { get; set; }
        public string DS_TITULO { get; set; }
        public int? FL_ATIVO { get; set; }
        public long? ID_BLOG { get; set; }
    }
}
