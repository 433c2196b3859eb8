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

        /// <summary>O endereço do CEP (só os dígitos), ou null se não está no banco.</summary>
        public object getCEP(string cd_cep)
        {
            return new tb_cep { CD_CEP = (cd_cep ?? "").Replace("-", "").Trim() }.getFirst();
        }
    }
}
