using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class dbsite : ServicoBase
    {
        public dbsite(tb_seg_sessao sessao) : base(sessao) { }

        public long sync_triggered()
        {
            throw new NotImplementedException();
        }
    }
}
