/*
 * Returns a student's report cards changed since DH_REF, linking cdb_boletim.CGM to the student's
 * CD_MATRICULA.
 */
using System;
using System.Collections.Generic;
using fentera.entity;

namespace fentera.remoting
{
    public class nota_aluno : ServicoBase
    {
        public nota_aluno(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>Os boletins do aluno (CGM: a sua matrícula) alterados desde DH_REF.</summary>
        public WISELista<cdb_boletim> listar(int ID_ALUNO, DateTime DH_REF)
        {
            // A student with no tb_aluno row gets an empty list. Results are ordered by bimester
            // and are not paged.
            return new WISELista<cdb_boletim>(Banco.consultar<cdb_boletim>(
                "SELECT b.* FROM cdb_boletim b JOIN tb_aluno a ON a.CD_MATRICULA = b.CGM WHERE a.ID_ALUNO = @ID_ALUNO AND b.DH_ALT > @DH_REF " +
                "ORDER BY b.BIMESTRE, b.ID_BOLETIM", new { ID_ALUNO, DH_REF }), null);
        }
    }
}
