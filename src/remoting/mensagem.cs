using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class mensagem : ServicoBase
    {
        public mensagem(tb_seg_sessao sessao) : base(sessao) { }

        public List<tb_mensagens_professor> obtem_lista_mensagens_pendentes(long ID_PROFESSOR)
        {
            throw new NotImplementedException();
        }
    }
}
