/*
 * Declares the row shape over ModelBase<tb_aluno>, which takes the class itself as its type
 * argument, with settable properties only. Most ids and counters are long?, so an unset value
 * stays null rather than 0.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_aluno : ModelBase<tb_aluno>
    {
        public long? ACCESS_TURMA { get; set; }
        public string CD_MATRICULA { get; set; }
        public string DESCRICAO_NIVEL { get; set; }
        public string DESCRICAO_TURMA { get; set; }
        public string DS_EMAIL { get; set; }
        public string DS_NOME { get; set; }
        public long? EX_FEITO { get; set; }
        public long? EX_TOTAL { get; set; }
        /// <summary>
        /// FL_TIPOMATRICULA is int?, unlike the long? ids around it.
        /// </summary>
        public int? FL_TIPOMATRICULA { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_PROFESSOR { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_USUARIO { get; set; }
        public string PEC { get; set; }
        /// <summary>
        /// dia1, dia2, mes1 and mes2 are non-nullable uint, so they can be neither null nor
        /// negative and start at 0; nothing here checks that they form a valid day or month.
        /// </summary>
        public uint dia1 { get; set; }
        public uint dia2 { get; set; }
        public uint mes1 { get; set; }
        public uint mes2 { get; set; }
        public DateTime? DT_NASCIMENTO { get; set; }
        public long? ID_CURSO { get; set; }
    }
}
