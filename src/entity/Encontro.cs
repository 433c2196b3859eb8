/*
 * Holds one encontro in settable properties only, with no logic. id_encontro is the one long?
 * property, so it can stay null, while id_professor and nr_ocorrencias default to 0; dt_iniciar is
 * text rather than a DateTime.
 */
using System;

namespace fentera.entity
{
    public class Encontro
    {
        public long? id_encontro { get; set; }
        public long id_professor { get; set; }
        public string id_zoom { get; set; }
        public string ds_titulo { get; set; }
        public string dt_iniciar { get; set; }
        public string ds_professor { get; set; }
        public string ds_nivel { get; set; }
        public string ds_recorrencia { get; set; }
        public int nr_ocorrencias { get; set; }
        public string juntar_url { get; set; }
    }
}
