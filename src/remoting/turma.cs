using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class turma : ServicoBase
    {
        public turma(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<tb_turma> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_turma turma)
        {
            turma = turma ?? new tb_turma();
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(turma.STATUS)) where.Add("t.STATUS = @STATUS");
            if (!string.IsNullOrWhiteSpace(turma.DESCRICAO)) where.Add("t.DESCRICAO LIKE CONCAT('%', @DESCRICAO, '%')");
            if (turma.NIVEL_CODIGO != null) where.Add("t.NIVEL_CODIGO = @NIVEL_CODIGO");
            if (turma.ID_PROFESSOR != null) where.Add("t.ID_PROFESSOR = @ID_PROFESSOR");
            var ordens = new List<SelectValue> { new SelectValue { value = "DESCRICAO", text = "Descrição" }, new SelectValue { value = "CODIGO", text = "Código" } };
            var linhas = Banco.consultar<tb_turma>("SELECT t.*, n.NIVEL AS NIVEL_DESCRICAO, (SELECT COUNT(*) FROM tb_aluno a WHERE a.ACCESS_TURMA = t.CODIGO) AS QT_ALUNOS " +
                "FROM tb_turma t LEFT JOIN tb_access_niveis n ON n.CODIGO = t.NIVEL_CODIGO WHERE " + string.Join(" AND ", where) + " ORDER BY t." + ordem(filtro, ordens),
                new { turma.STATUS, turma.DESCRICAO, turma.NIVEL_CODIGO, turma.ID_PROFESSOR });
            return new WISELista<tb_turma>(linhas, paginacao, ordens);
        }

        public WISESelect selectlistSituacao()
        {
            return lista("TURMA_SITUACAO");
        }

        public WISELista<tb_turma> listarByProfessor(int ID_PROFESSOR)
        {
            throw new NotImplementedException();
        }

        public byte[] relatorio_turmas(long ID_PROFESSOR)
        {
            throw new NotImplementedException();
        }
    }
}
