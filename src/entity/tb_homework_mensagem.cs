/*
 * Declares the row shape over ModelBase<tb_homework_mensagem>; DH_MSG is a nullable DateTime,
 * FL_DIR is int?, and the ids are long?, so every unset value stays null. NM_ALUNO and
 * NM_PROFESSOR are plain strings kept beside their ids.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_homework_mensagem : ModelBase<tb_homework_mensagem>
    {
        public long? CODIGO_TURMA { get; set; }
        public DateTime? DH_MSG { get; set; }
        public string DS_ANEXO { get; set; }
        public string DS_MSG { get; set; }
        public int? FL_DIR { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_MEMO_HOMEWORK { get; set; }
        public long? ID_MSG { get; set; }
        public long? ID_PROFESSOR { get; set; }
        public string NM_ALUNO { get; set; }
        public string NM_PROFESSOR { get; set; }
    }
}
