/*
 * Row of tb_mensagens_professor holding a message with its title, student, class and time; getList
 * filters only on properties that are non-null and are columns of that table.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_mensagens_professor : ModelBase<tb_mensagens_professor>
    {
        public long? ID_MSG { get; set; }
        public long? TP_ORIGEM { get; set; }
        public long? ID_ORIGEM { get; set; }
        public string DS_TITULO { get; set; }
        public long? ID_ALUNO { get; set; }
        public string NM_ALUNO { get; set; }
        public long? CODIGO_TURMA { get; set; }
        public string DS_TURMA { get; set; }
        public string DS_MSG { get; set; }
        public DateTime? DH_MSG { get; set; }
    }
}
