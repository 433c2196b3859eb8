using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class calendario : ServicoBase
    {
        public calendario(tb_seg_sessao sessao) : base(sessao) { }

        public tb_calendario listar(long ID_CALENDARIO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_calendario> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_calendario calendario)
        {
            throw new NotImplementedException();
        }

        public List<tb_calendario> listar(long ID_ALUNO, long mes, long ano)
        {
            throw new NotImplementedException();
        }

        public List<tb_calendario> listarFromSQL(long ID_ALUNO, long mes, long ano)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_calendario calendario)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistTipo()
        {
            throw new NotImplementedException();
        }
    }
}
