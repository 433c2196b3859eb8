using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class notifica_relatorio : ServicoBase
    {
        public notifica_relatorio(tb_seg_sessao sessao) : base(sessao) { }

        public List<tb_notifica_relatorio> listar()
        {
            throw new NotImplementedException();
        }

        public List<tb_notifica_relatorio> listarDetalhe(long ID_NOTIFICACAO)
        {
            throw new NotImplementedException();
        }
    }
}
