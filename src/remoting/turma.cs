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
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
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
