using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class aluno : ServicoBase
    {
        public aluno(tb_seg_sessao sessao) : base(sessao) { }

        public tb_aluno listar(long ID_ALUNO)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_aluno> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_aluno aluno)
        {
            throw new NotImplementedException();
        }

        public long salvar(tb_aluno aluno)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistAccess(string tipo)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistCurso()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistSituacao()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistTipoMatricula()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlistTurma()
        {
            throw new NotImplementedException();
        }

        public WISESelect turmaListNivalwise(long ID_NIVEL)
        {
            throw new NotImplementedException();
        }

        public tb_aluno login(long ID_USUARIO, long ID_DISPOSITIVO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }

        public tb_aluno register_aluno(int CGM, string DS_SENHA_CGM, string DS_EMAIL, string DS_SENHA, long ID_DISPOSITIVO)
        {
            throw new NotImplementedException();
        }
    }
}
