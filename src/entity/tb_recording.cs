/*
 * Recording row of tb_recording with title, intro, audio and video names and a message count
 * QTD_MSG; filled column properties become equality filters in getList.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_recording : ModelBase<tb_recording>
    {
        public string DS_TITULO { get; set; }
        public long? ID_MEMO_RECORDING { get; set; }
        public long? QTD_MSG { get; set; }
        public string DS_INTRO { get; set; }
        public string DS_AUDIO { get; set; }
        public string DS_VIDEO { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_SITUACAO { get; set; }
        public string NIVEL { get; set; }
    }
}
