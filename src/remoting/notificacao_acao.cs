using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class notificacao_acao : ServicoBase
    {
        public notificacao_acao(tb_seg_sessao sessao) : base(sessao) { }

        public tb_notificacao_acao listar(long ID_ACAO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_notificacao_acao> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notificacao_acao notificacao_acao)
        {
            throw new NotImplementedException();
        }

        public List<tb_notificacao_acao> listar(long ID_ALUNO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_notificacao_acao notificacao_acao)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistTipoAcao()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistIcone()
        {
            throw new NotImplementedException();
        }
    }
}
