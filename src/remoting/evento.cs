using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class evento : ServicoBase
    {
        public evento(tb_seg_sessao sessao) : base(sessao) { }

        public tb_evento listar(long ID_EVENTO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_evento> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_evento evento)
        {
            throw new NotImplementedException();
        }

        public List<tb_evento> listar(long ID_EVENTO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_evento_aluno> listarAlunos(long ID_EVENTO)
        {
            throw new NotImplementedException();
        }

        public List<tb_evento_aluno> listarEventosInscritos(long ID_ALUNO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_evento evento)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
        }

        public void inscrever(long ID_EVENTO, long ID_ALUNO)
        {
            throw new NotImplementedException();
        }

        public void cancelar(long ID_EVENTO, long ID_ALUNO)
        {
            throw new NotImplementedException();
        }
    }
}
