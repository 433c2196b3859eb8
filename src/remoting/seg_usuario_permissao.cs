using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class seg_usuario_permissao : ServicoBase
    {
        public seg_usuario_permissao(tb_seg_sessao sessao) : base(sessao) { }

        public vw_seg_usuario_permissao listar(long ID_USUARIO, long ID_PERMISSAO)
        {
            throw new NotImplementedException();
        }

        public WISELista<vw_seg_usuario_permissao> listar(long ID_USUARIO)
        {
            throw new NotImplementedException();
        }

        public void salvar(vw_seg_usuario_permissao seg_usuario_permissao)
        {
            throw new NotImplementedException();
        }
    }
}
