using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class chat : ServicoBase
    {
        public chat(tb_seg_sessao sessao) : base(sessao) { }

        public List<chatChannelViewList> listar_professor_chatChannel(long ID_PROFESSOR, long ID_DOMINIO)
        {
            throw new NotImplementedException();
        }

        public string criar_chat_channel(criarChatChannel channel)
        {
            throw new NotImplementedException();
        }

        public void atualizar_last_message(atualizarLastMsg mensagem)
        {
            throw new NotImplementedException();
        }
    }
}
