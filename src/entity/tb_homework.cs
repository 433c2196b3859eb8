/*
 * Declares the row shape over ModelBase<tb_homework> with a title and a long? id.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework : ModelBase<tb_homework>
    {
        public string DS_TITULO { get; set; }
        public long? ID_MEMO_HOMEWORK { get; set; }
    }
}
