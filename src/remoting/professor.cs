using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class professor : ServicoBase
    {
        public professor(tb_seg_sessao sessao) : base(sessao) { }

        public tb_professor listar(long ID_PROFESSOR)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_professor> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_professor professor)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_professor professor)
        {
            throw new NotImplementedException();
        }

        public void registrar(int ID_PROFESSOR)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
        }
    }
}
