/*
 * Exercise type row of tb_tipo_exercicio: an id and its description.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_tipo_exercicio : ModelBase<tb_tipo_exercicio>
    {
        public long? ID_TIPO { get; set; }
        public string DS_TIPO { get; set; }
    }
}
