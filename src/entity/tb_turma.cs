/*
 * Class row of tb_turma with code, description, level, student count QT_ALUNOS, status and
 * teacher; set properties that match columns filter getList.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_turma : ModelBase<tb_turma>
    {
        public long? CODIGO { get; set; }
        public string DESCRICAO { get; set; }
        public long? NIVEL_CODIGO { get; set; }
        public string NIVEL_DESCRICAO { get; set; }
        public long? QT_ALUNOS { get; set; }
        public string STATUS { get; set; }
        public long? ID_PROFESSOR { get; set; }
    }
}
