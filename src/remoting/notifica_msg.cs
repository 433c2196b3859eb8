using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class notifica_msg : ServicoBase
    {
        public notifica_msg(tb_seg_sessao sessao) : base(sessao) { }

        public tb_notifica_msg listar(long ID_MENSAGEM)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_notifica_msg> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notifica_msg notifica_msg)
        {
            throw new NotImplementedException();
        }

        public List<tb_notifica_msg> listar(long ID_ALUNO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_notifica_msg notifica_msg)
        {
            throw new NotImplementedException();
        }
    }
}
