/*
 * Declares the row shape over ModelBase<tb_homework_pacote_exercicio> with two long? ids.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework_pacote_exercicio : ModelBase<tb_homework_pacote_exercicio>
    {
        public long? ID_EXERCICIO { get; set; }
        public long? ID_PACOTE { get; set; }
    }
}
