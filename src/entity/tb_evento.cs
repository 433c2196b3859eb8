/*
 * Declares the row shape over ModelBase<tb_evento>; DT_EVENTO is a nullable DateTime kept next to
 * the DT_EVENTO_TEXT and HR_EVENTO strings, and this class does not derive one from the other.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_evento : ModelBase<tb_evento>
    {
        public string DS_EVENTO { get; set; }
        public string DS_TITULO { get; set; }
        public DateTime? DT_EVENTO { get; set; }
        public string DT_EVENTO_TEXT { get; set; }
        public int? FL_SITUACAO { get; set; }
        public string HR_EVENTO { get; set; }
        public long? ID_EVENTO { get; set; }
        public long? ID_NIVEL { get; set; }
    }
}
