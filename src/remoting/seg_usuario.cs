using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class seg_usuario : ServicoBase
    {
        public seg_usuario(tb_seg_sessao sessao) : base(sessao) { }

        public tb_seg_usuario listar(long ID_USUARIO)
        {
            return new tb_seg_usuario { ID_USUARIO = ID_USUARIO }.getFirst();
        }

        public WISELista<tb_seg_usuario> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_seg_usuario seg_usuario)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_seg_usuario seg_usuario)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistUsuarioSituacao()
        {
            throw new NotImplementedException();
        }

        public void trocarsenha(long ID_USUARIO, string DS_ATUAL, string DS_NOVA)
        {
            throw new NotImplementedException();
        }

        public void resetarsenha(long ID_USUARIO)
        {
            throw new NotImplementedException();
        }

        public void enviarsenha(long ID_USUARIO, int tipo)
        {
            throw new NotImplementedException();
        }
    }
}
