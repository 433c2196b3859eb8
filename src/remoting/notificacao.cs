using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class notificacao : ServicoBase
    {
        public notificacao(tb_seg_sessao sessao) : base(sessao) { }

        public tb_notificacao listar(long ID_NOTIFICACAO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_notificacao> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_notificacao notificacao)
        {
            throw new NotImplementedException();
        }

        public List<tb_notificacao> listar(long ID_ALUNO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_notificacao notificacao)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
        }

        public void enviar(long ID_NOTIFICACAO, string IDS_ALUNO, DateTime DH_ENVIO)
        {
            throw new NotImplementedException();
        }

        public void enviar_porturma(long ID_NOTIFICACAO, string IDS_TURMA, DateTime DH_ENVIO)
        {
            throw new NotImplementedException();
        }

        public long enviar_nadata()
        {
            throw new NotImplementedException();
        }

        public void lida(long ID_ALUNO, long ID_NOTIFICACAO)
        {
            throw new NotImplementedException();
        }
    }
}
