/*
 * Carries the detail of one encontro in settable properties, with start and end times as text and
 * a list of ZoomOccurrence items; the class has no logic and no constructor.
 */
using System;
using System.Collections.Generic;
using fentera.services;

namespace fentera.entity
{
    public class EncontroDetalhe
    {
        public string ds_descr { get; set; }
        public string ds_titulo { get; set; }
        public string dt_iniciar { get; set; }
        public string dt_termino { get; set; }
        /// <summary>
        /// hours and minutes are separate ints that default to 0, and nothing here combines them or
        /// checks their range.
        /// </summary>
        public int hours { get; set; }
        public long id_criar { get; set; }
        public int id_dominio { get; set; }
        public long? id_encontro { get; set; }
        public long id_nivel { get; set; }
        public long? id_professor { get; set; }
        public string id_turmas { get; set; }
        public long? id_usuario { get; set; }
        public string id_zoom { get; set; }
        public bool is_recurring { get; set; }
        public int minutes { get; set; }
        public int recurrence_tipo { get; set; }
        public string timezone { get; set; }
        public string weekly_day { get; set; }
        public string iniciar_url { get; set; }
        public string juntar_url { get; set; }
        /// <summary>
        /// No constructor sets ocorrencias, so it stays null until assigned and must be checked
        /// before it is enumerated.
        /// </summary>
        public List<ZoomOccurrence> ocorrencias { get; set; }
    }
}
