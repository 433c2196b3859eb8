/*
 * Declares the row shape over ModelBase<tb_homework_turma>; FL_LIBERADO is int?, not bool.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework_turma : ModelBase<tb_homework_turma>
    {
        public string DS_TITULO { get; set; }
        public int? FL_LIBERADO { get; set; }
        public long? ID_MEMO_HOMEWORK { get; set; }
    }
}
