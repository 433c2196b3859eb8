using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class nota_aluno : ServicoBase
    {
        public nota_aluno(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<cdb_boletim> listar(int ID_ALUNO, DateTime DH_REF)
        {
            throw new NotImplementedException();
        }
    }
}
