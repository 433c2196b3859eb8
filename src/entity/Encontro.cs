using System;

namespace fentera.entity
{
    public class Encontro
    {
        public long? id_encontro { get; set; }
        public long id_professor { get; set; }
        public string id_zoom { get; set; }
    }
}
