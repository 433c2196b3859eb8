/*
 * Carries one encontro to and from its Zoom scheduling: title and description, start and end,
 * duration, time zone, type and situation, recurrence settings, the Zoom meeting id with its start
 * and join links, and the ids of the level, professor and user. ut_encontro and ut_turma carry
 * sets of rows as DataTables.
 */
using System;

namespace fentera.services
{
    public class ZoomEncontro
    {
        public string ds_descr { get; set; }
        public string ds_titulo { get; set; }
        public DateTime dt_iniciar { get; set; }
        public DateTime dt_termino { get; set; }
        public int duracao { get; set; }
        public long id_criar { get; set; }
        public int id_dominio { get; set; }
        public long? id_encontro { get; set; }
        public long id_nivel { get; set; }
        public long? id_professor { get; set; }
        public long? id_usuario { get; set; }
        public string id_zoom_encontro { get; set; }
        public string iniciar_url { get; set; }
        public string juntar_url { get; set; }
        public int? recurrence_tipo { get; set; }
        public int situacao { get; set; }
        public string timezone { get; set; }
        public int tipo { get; set; }
        /// <summary>
        /// A DataTable can hold any columns; this class puts no shape on them.
        /// </summary>
        public System.Data.DataTable ut_encontro { get; set; }
        public System.Data.DataTable ut_turma { get; set; }
        public string weekly_recurrence { get; set; }
    }
}
