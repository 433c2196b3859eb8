/*
 * Maintains teachers in tb_professor and gives each one a login. The filtered listar builds its
 * WHERE clause only from the fields that are filled in and takes its ORDER BY from the base ordem
 * helper, limited to the two columns offered. salvar inserts or updates depending on whether
 * ID_PROFESSOR is null. registrar reads the teacher, creates a tb_seg_usuario row with a password
 * from seg_usuario.novasenha, and then writes the new user id back onto the teacher, so the user
 * must be inserted before the link.
 */
using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class professor : ServicoBase
    {
        public professor(tb_seg_sessao sessao) : base(sessao) { }

        public tb_professor listar(long ID_PROFESSOR)
        {
            return new tb_professor { ID_PROFESSOR = ID_PROFESSOR }.getFirst();
        }

        public WISELista<tb_professor> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_professor professor)
        {
            professor = professor ?? new tb_professor();
            // The "1 = 1" seed keeps the WHERE clause valid when no filter is set, and lets every
            // real condition be joined with AND.
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(professor.DS_NOME)) where.Add("DS_NOME LIKE CONCAT('%', @DS_NOME, '%')");
            // A situation of null or 0 means any situation.
            if ((professor.ID_SITUACAO ?? 0) != 0) where.Add("ID_SITUACAO = @ID_SITUACAO");
            // The same list both limits what ordem may put after ORDER BY and is handed to
            // WISELista so the caller can show the choices.
            var ordens = new List<SelectValue> { new SelectValue { value = "DS_NOME", text = "Nome" }, new SelectValue { value = "ID_PROFESSOR", text = "Código" } };
            var linhas = Banco.consultar<tb_professor>("SELECT * FROM tb_professor WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens),
                new { professor.DS_NOME, professor.ID_SITUACAO });
            return new WISELista<tb_professor>(linhas, paginacao, ordens);
        }

        public long salvar(tb_professor professor)
        {
            var p = professor;
            // On insert a missing situation becomes 1; on update a null situation keeps the stored
            // value, while the name and e-mail are overwritten as given.
            if (p.ID_PROFESSOR == null)
                return Banco.inserir("INSERT INTO tb_professor (DS_NOME, DS_EMAIL, ID_SITUACAO) VALUES (@DS_NOME, @DS_EMAIL, COALESCE(@ID_SITUACAO, 1))",
                    new { p.DS_NOME, p.DS_EMAIL, p.ID_SITUACAO });
            Banco.executar("UPDATE tb_professor SET DS_NOME = @DS_NOME, DS_EMAIL = @DS_EMAIL, ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO) WHERE ID_PROFESSOR = @ID_PROFESSOR",
                new { p.ID_PROFESSOR, p.DS_NOME, p.DS_EMAIL, p.ID_SITUACAO });
            return p.ID_PROFESSOR.Value;
        }

        /// <summary>Dá ao professor um usuário do domínio 3 cujo login é o seu ID_PROFESSOR, com uma senha nova a trocar no primeiro acesso.</summary>
        public void registrar(int ID_PROFESSOR)
        {
            // If no teacher has this id, p is null and reading p.DS_NOME below throws before any
            // user row is inserted.
            tb_professor p = listar(ID_PROFESSOR);
            long ID_USUARIO = Banco.inserir("INSERT INTO tb_seg_usuario (ID_DOMINIO, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA, FL_TROCARSENHA) VALUES (3, @CD_LOGIN, @DS_NOME, @DS_EMAIL, @DS_SENHA, 1)",
                new { CD_LOGIN = ID_PROFESSOR.ToString(), p.DS_NOME, p.DS_EMAIL, DS_SENHA = seg_usuario.novasenha() });
            // The link uses the id returned by the insert above, which is why the two statements
            // run in this order.
            Banco.executar("UPDATE tb_professor SET ID_USUARIO = @ID_USUARIO WHERE ID_PROFESSOR = @ID_PROFESSOR", new { ID_USUARIO, ID_PROFESSOR });
        }

        public WISESelect selectlistSituacao()
        {
            return lista("SITUACAO");
        }
    }
}
