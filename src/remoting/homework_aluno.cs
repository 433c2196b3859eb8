using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class homework_aluno : ServicoBase
    {
        public homework_aluno(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<tb_homework_turma> listar_liberacao(int CODIGO_TURMA, string filtro = "")
        {
            throw new NotImplementedException();
        }

        public tb_homework_aluno obtem_homework_corrigir(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public long? obtem_homework_nota_corrigir(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public tb_memoclass_aluno_resumo buscar_resumo_aluno(long ID_ALUNO, long CODIGO_TURMA)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_homework_pacote_exercicio> listar_exercicio_pacote(long ID_MEMO_HOMEWORK)
        {
            throw new NotImplementedException();
        }

        public WISELista<tb_homework> listar_homework_correcao(long ID_ALUNO, long ID_TURMA, string filtro)
        {
            throw new NotImplementedException();
        }

        public void liberar_homework_turma(int ID_MEMO_HOMEWORK, int CODIGO_TURMA)
        {
            throw new NotImplementedException();
        }

        public void liberar_homework_aluno(tb_homework_aluno homework_aluno)
        {
            throw new NotImplementedException();
        }

        public void liberar_homework_aluno_exercicio(long ID_PACOTE, long ID_EXERCICIO, long ID_ALUNO)
        {
            throw new NotImplementedException();
        }

        public List<tb_homework_mensagem> obtem_lista_mensagens_homework(long ID_ALUNO, long ID_MEMO_HOMEWORK, long ID_TURMA)
        {
            throw new NotImplementedException();
        }

        public void enviar_mensagem(tb_homework_mensagem mensagem)
        {
            throw new NotImplementedException();
        }
    }
}
