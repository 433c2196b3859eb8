/*
 * Video row of tb_video_recordings with title, description, media name and access level.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_video_recordings : ModelBase<tb_video_recordings>
    {
        public long? ACCESS_LEVEL { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// ID_TURMA_LIST is one string, so getList can only match it whole.
        /// </summary>
        public string ID_TURMA_LIST { get; set; }
        public long? ID_VIDEO_RECORDING { get; set; }
        public string MEDIA_NAME { get; set; }
        public string TITLE { get; set; }
    }
}
