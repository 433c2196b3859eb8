using System;

namespace fentera.entity
{
    public class Video
    {
        public long id_professor { get; set; }
        public bool is_publish { get; set; }
        public string orderBy { get; set; }
        public long videoRecordingId { get; set; }
    }
}
