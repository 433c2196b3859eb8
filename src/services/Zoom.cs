/*
 * Shapes of a Zoom meeting as JSON gives them: id, start time, duration, start and join links and,
 * for a recurring meeting, its occurrences. The snake_case names match the JSON keys.
 */
using System;
using System.Collections.Generic;

namespace fentera.services
{
    public class Zoom
    {
        public int duration { get; set; }
        public string id { get; set; }
        public string join_url { get; set; }
        public List<ZoomOccurrence> occurrences { get; set; }
        public DateTime start_time { get; set; }
        public string start_url { get; set; }
    }

    /// <summary>Uma ocorrência de reunião recorrente.</summary>
    public class ZoomOccurrence
    {
        public string occurrence_id { get; set; }
        public DateTime start_time { get; set; }
        public int duration { get; set; }
    }
}
