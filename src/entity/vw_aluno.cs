/*
 * Student view row of vw_aluno.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class vw_aluno : ModelBase<vw_aluno>
    {
        /// <summary>
        /// ACCESS_TURMA and NIVEL are non-nullable, so getList never filters on them, not even when
        /// they are nonzero.
        /// </summary>
        public long ACCESS_TURMA { get; set; }
        public string DESCRICAO_NIVEL { get; set; }
        public string DESCRICAO_TURMA { get; set; }
        public long? ID_ALUNO { get; set; }
        public long NIVEL { get; set; }
    }
}
