using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class memo_class : ServicoBase
    {
        public memo_class(tb_seg_sessao sessao) : base(sessao) { }

        public string getUUIDCode(string ip)
        {
            throw new NotImplementedException();
        }

        public tb_seg_sessao_aluno seg_sessao_aluno(string ip, string idcode)
        {
            throw new NotImplementedException();
        }

        public void keepalive(string idcode)
        {
            throw new NotImplementedException();
        }

        public void cancelaSessaoAluno(string idcode)
        {
            throw new NotImplementedException();
        }

        public void salvaTextoAluno(string idcode, string texto)
        {
            throw new NotImplementedException();
        }

        public void enviaSessaoAluno(string idcode, long ID_DISPOSITIVO, long ID_ALUNO, int tipo, long ID_MEMO_TEXTO, string texto)
        {
            throw new NotImplementedException();
        }

        public string buscaTextoAluno(long ID_DISPOSITIVO, long ID_ALUNO, int tipo, long ID_MEMO_TEXTO)
        {
            throw new NotImplementedException();
        }
    }
}
