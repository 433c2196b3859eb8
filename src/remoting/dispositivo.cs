using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class dispositivo : ServicoBase
    {
        public dispositivo(tb_seg_sessao sessao) : base(sessao) { }

        public long? salvar(tb_dispositivo dispositivo)
        {
            throw new NotImplementedException();
        }
    }
}
