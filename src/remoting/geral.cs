using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class geral : ServicoBase
    {
        public geral(tb_seg_sessao sessao) : base(sessao) { }

        public object getCEP(string cd_cep)
        {
            throw new NotImplementedException();
        }
    }
}
