using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class recording_aluno : ServicoBase
    {
        public recording_aluno(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<tb_recording_turma> listar_recording_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            throw new NotImplementedException();
        }

        public tb_recording_aluno obtem_recording_corrigir(long ID_ALUNO, long ID_MEMO_RECORDING, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public List<tb_recording_mensagem> obtem_lista_mensagens_recording(long ID_ALUNO, long ID_MEMO_RECORDING, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public void liberar_recording_turma(int ID_MEMO_RECORDING, int CODIGO_TURMA)
        {
            throw new NotImplementedException();
        }

        public void liberar_recording_aluno(tb_recording_aluno recording_aluno)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_recording> listar_recording_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            throw new NotImplementedException();
        }

        public void enviar_mensagem(tb_recording_mensagem mensagem)
        {
            throw new NotImplementedException();
        }
    }
}
