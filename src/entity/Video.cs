/*
 * Holds only settable properties. createdAt is the only nullable value, so an unknown date stays
 * null, while videoRecordingId and id_professor default to 0 and is_publish to false.
 */
using System;

namespace fentera.entity
{
    /// <summary>A video of the list, and the list's filter (id_professor) and order (orderBy).</summary>
    public class Video
    {
        public long videoRecordingId { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string mediaName { get; set; }
        public string thumbnail { get; set; }
        public string duration { get; set; }
        public string nivel { get; set; }
        public string turmas { get; set; }
        public string professor { get; set; }
        public DateTime? createdAt { get; set; }
        public long id_professor { get; set; }
        public bool is_publish { get; set; }
        public string orderBy { get; set; }
    }
}
