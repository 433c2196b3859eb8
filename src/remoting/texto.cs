using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class texto : ServicoBase
    {
        public texto(tb_seg_sessao sessao) : base(sessao) { }

        public tb_mytext listar(long ID_MEMO_TEXTO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_mytext> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_mytext texto)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_mytext texto)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistNivel()
        {
            throw new NotImplementedException();
        }
    }
}
