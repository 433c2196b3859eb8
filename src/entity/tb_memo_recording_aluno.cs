/*
 * Row shape of tb_memo_recording_aluno as ModelBase reads it, with a date filter added to getList.
 */
using System;
using System.Collections.Generic;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memo_recording_aluno : ModelBase<tb_memo_recording_aluno>
    {
        public DateTime? DH_REF { get; set; }
        public string DH_REF_TEXT { get; set; }
        public string DS_AUDIO { get; set; }
        public string DS_INTRO { get; set; }
        public string DS_TITULO { get; set; }
        public string DS_VIDEO { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_RECORDING { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_SEQ { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_TURMA { get; set; }
        public string NIVEL { get; set; }
        /// <summary>DH_REF: os recordings alterados desde essa data.</summary>
        protected override void filtrar(List<string> where, Dictionary<string, object> parametros)
        {
            // getList adds equality tests only for properties named like columns of the table;
            // DH_REF instead sets a lower bound on DH_ALT, so only rows changed at or after it
            // come back, and a null DH_REF applies no date bound.
            if (DH_REF != null)
            {
                where.Add("DH_ALT >= @DH_REF");
                parametros["DH_REF"] = DH_REF;
            }
        }
    }
}
