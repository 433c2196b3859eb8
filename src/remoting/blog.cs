using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class blog : ServicoBase
    {
        public blog(tb_seg_sessao sessao) : base(sessao) { }

        public tb_blog listar(long ID_BLOG)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_blog> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_blog blog)
        {
            throw new NotImplementedException();
        }

        public List<tb_blog> listar(DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_blog blog)
        {
            throw new NotImplementedException();
        }
    }
}
