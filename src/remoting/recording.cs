using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class recording : ServicoBase
    {
        public recording(tb_seg_sessao sessao) : base(sessao) { }

        public tb_recording listar(long ID_MEMO_RECORDING)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_recording> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_recording recording)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_recording recording)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistNivel()
        {
            throw new NotImplementedException();
        }
    }
}
