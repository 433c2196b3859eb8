/*
 * Teacher row of tb_professor, linked to a login through ID_USUARIO; getList filters on whichever
 * of its properties are set.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_professor : ModelBase<tb_professor>
    {
        public long? ID_PROFESSOR { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_USUARIO { get; set; }
        public string DS_NOME { get; set; }
        public string DS_EMAIL { get; set; }
    }
}
