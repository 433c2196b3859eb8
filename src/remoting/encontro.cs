using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class encontro : ServicoBase
    {
        public encontro(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<Encontro> listar(Encontro encontro, int quantidade)
        {
            throw new NotImplementedException();
        }

        public void delete_encontro(long? id_encontro)
        {
            throw new NotImplementedException();
        }

        public EncontroDetalhe encotro_detalhe(long id_encontro)
        {
            throw new NotImplementedException();
        }

        public long salvar(ZoomEncontro encontro)
        {
            throw new NotImplementedException();
        }

        public List<EncontroInvitarRespond> listar_aluno(long id_encontro)
        {
            throw new NotImplementedException();
        }

        public User professor_detalhe(long? id_usuario)
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlist_recurrence()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlist_timezone()
        {
            throw new NotImplementedException();
        }

        public WISESelect selectlist_professor()
        {
            throw new NotImplementedException();
        }
    }
}
