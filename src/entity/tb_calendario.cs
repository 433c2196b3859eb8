/*
 * Declares the row shape over ModelBase<tb_calendario>; the date is split into NR_ANO, NR_MES and
 * NR_DIA as separate long? numbers, so nothing in this class checks that they form a valid date.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_calendario : ModelBase<tb_calendario>
    {
        public long? CD_TIPO { get; set; }
        public string DS_EVENTO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_CALENDARIO { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? NR_ANO { get; set; }
        public long? NR_DIA { get; set; }
        public long? NR_MES { get; set; }
        public string DS_TIPO { get; set; }
    }
}
