using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class texto_aluno : ServicoBase
    {
        public texto_aluno(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<tb_mytext_turma> listar_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            throw new NotImplementedException();
        }

        public tb_mytext_mensagem obtem_texto_corrigir(long ID_MSG)
        {
            throw new NotImplementedException();
        }

        public List<tb_mytext_mensagem> obtem_lista_mensagens_texto(long ID_ALUNO, long ID_MEMO_TEXTO, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public void liberar_turma(int ID_MEMO_TEXTO, int CODIGO_TURMA)
        {
            throw new NotImplementedException();
        }

        public void liberar_aluno(tb_mytext_aluno texto_aluno)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_mytext> listar_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            throw new NotImplementedException();
        }

        public long salvar_texto_corrigido(tb_mytext_mensagem texto)
        {
            throw new NotImplementedException();
        }

        public void enviar_texto_corrigido(tb_mytext_mensagem texto)
        {
            throw new NotImplementedException();
        }

        public void enviar_mensagem(tb_mytext_mensagem texto)
        {
            throw new NotImplementedException();
        }

        public void finalizar_texto_mensagem(tb_mytext_mensagem texto)
        {
            throw new NotImplementedException();
        }

        public void capturar(long ID_ALUNO, long ID_MEMO_TEXTO)
        {
            throw new NotImplementedException();
        }
    }
}
