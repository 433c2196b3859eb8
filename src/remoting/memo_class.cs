using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    /// <summary>
    /// O texto do aluno na página web: a página mostra um código (tb_seg_sessao_aluno), o celular o lê e
    /// manda o texto, a página o edita e salva, e o celular busca o texto salvo.
    /// ID_SITUACAO: 1 esperando o celular, 2 enviado pelo celular, 3 em edição na página, 4 salvo, 5 cancelado.
    /// </summary>
    public class memo_class : ServicoBase
    {
        public memo_class(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>O código do login atual que ainda espera o celular; sem ele, um novo.</summary>
        public string getUUIDCode(string ip)
        {
            var idcode = (string)Banco.escalar(
                "SELECT DS_IDCODE FROM tb_seg_sessao_aluno WHERE ID_PASSAPORTE = @ID_PASSAPORTE AND ID_SITUACAO IN (1, 2) ORDER BY ID_SESSAO_ALUNO DESC LIMIT 1",
                new { sessao.ID_PASSAPORTE });
            if (idcode != null)
                return idcode;
            idcode = Guid.NewGuid().ToString("N");
            Banco.executar("INSERT INTO tb_seg_sessao_aluno (DS_IDCODE, ID_PASSAPORTE, DS_IP, ID_SITUACAO) VALUES (@idcode, @ID_PASSAPORTE, @ip, 1)",
                new { idcode, sessao.ID_PASSAPORTE, ip });
            return idcode;
        }

        /// <summary>A sessão do código; a que o celular enviou (2) passa a estar em edição (3).</summary>
        public tb_seg_sessao_aluno seg_sessao_aluno(string ip, string idcode)
        {
            tb_seg_sessao_aluno s = Banco.consultar<tb_seg_sessao_aluno>("SELECT * FROM tb_seg_sessao_aluno WHERE DS_IDCODE = @idcode", new { idcode }).FirstOrDefault();
            if (s != null && s.ID_SITUACAO == 2)
                Banco.executar("UPDATE tb_seg_sessao_aluno SET ID_SITUACAO = 3, DS_IP = @ip, DH_ALT = NOW() WHERE DS_IDCODE = @idcode AND ID_SITUACAO = 2", new { idcode, ip });
            return s;
        }

        public void keepalive(string idcode)
        {
            Banco.executar("UPDATE tb_seg_sessao_aluno SET DH_ALT = NOW() WHERE DS_IDCODE = @idcode AND ID_SITUACAO = 3", new { idcode });
        }

        public void cancelaSessaoAluno(string idcode)
        {
            Banco.executar("UPDATE tb_seg_sessao_aluno SET ID_SITUACAO = 5, DH_ALT = NOW() WHERE DS_IDCODE = @idcode AND ID_SITUACAO IN (1, 2, 3)", new { idcode });
        }

        public void salvaTextoAluno(string idcode, string texto)
        {
            Banco.executar("UPDATE tb_seg_sessao_aluno SET DS_TEXTO = @texto, ID_SITUACAO = 4, DH_ALT = NOW() WHERE DS_IDCODE = @idcode AND ID_SITUACAO = 3", new { idcode, texto });
        }

        /// <summary>O celular manda o texto ao código que espera por ele.</summary>
        public void enviaSessaoAluno(string idcode, long ID_DISPOSITIVO, long ID_ALUNO, int tipo, long ID_MEMO_TEXTO, string texto)
        {
            int n = Banco.executar(
                "UPDATE tb_seg_sessao_aluno SET ID_SITUACAO = 2, ID_DISPOSITIVO = @ID_DISPOSITIVO, ID_ALUNO = @ID_ALUNO, TP_ORIGEM = @tipo, " +
                "ID_ORIGEM = @ID_MEMO_TEXTO, DS_TEXTO = @texto, DH_ALT = NOW() WHERE DS_IDCODE = @idcode AND ID_SITUACAO = 1",
                new { idcode, ID_DISPOSITIVO, ID_ALUNO, tipo, ID_MEMO_TEXTO, texto });
            if (n == 0)
                throw new Exception("Código inválido ou já usado!");
        }

        /// <summary>O texto salvo na página na última sessão deste texto do aluno neste celular; vazio se não foi salvo.</summary>
        public string buscaTextoAluno(long ID_DISPOSITIVO, long ID_ALUNO, int tipo, long ID_MEMO_TEXTO)
        {
            return (string)Banco.escalar(
                "SELECT CASE WHEN ID_SITUACAO = 4 THEN DS_TEXTO ELSE '' END FROM tb_seg_sessao_aluno WHERE ID_DISPOSITIVO = @ID_DISPOSITIVO " +
                "AND ID_ALUNO = @ID_ALUNO AND TP_ORIGEM = @tipo AND ID_ORIGEM = @ID_MEMO_TEXTO ORDER BY DH_ALT DESC, ID_SESSAO_ALUNO DESC LIMIT 1",
                new { ID_DISPOSITIVO, ID_ALUNO, tipo, ID_MEMO_TEXTO }) ?? "";
        }
    }
}
