/*
 * Student service for the back office and the mobile app, reading through the vw_aluno view and
 * writing to tb_aluno. The paged listing builds its WHERE clause from whichever filter fields are
 * set and binds every value as a parameter, while salvar inserts or updates depending on whether
 * ID_ALUNO is set. The select lists feed form dropdowns from tb_access_niveis, tb_turma and the
 * shared lists. login and register_aluno tie a student to a domain-2 user and, when a device id is
 * given, hand that device to the student through the dispositivo service with the same session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class aluno : ServicoBase
    {
        public aluno(tb_seg_sessao sessao) : base(sessao) { }

        public tb_aluno listar(long ID_ALUNO)
        {
            // Returns null when no row of vw_aluno has this id, because FirstOrDefault is applied
            // to the result.
            return Banco.consultar<tb_aluno>("SELECT * FROM vw_aluno WHERE ID_ALUNO = @ID_ALUNO", new { ID_ALUNO }).FirstOrDefault();
        }

        public WISELista<tb_aluno> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_aluno aluno)
        {
            // A null filter object is replaced by an empty one, so the call then lists every
            // student.
            aluno = aluno ?? new tb_aluno();
            // "1 = 1" seeds the list so that joining with AND always gives a valid clause, even
            // when no filter is set.
            var where = new List<string> { "1 = 1" };
            if (aluno.ID_ALUNO != null) where.Add("ID_ALUNO = @ID_ALUNO");
            if (aluno.ID_USUARIO != null) where.Add("ID_USUARIO = @ID_USUARIO");
            if (!string.IsNullOrWhiteSpace(aluno.DS_NOME)) where.Add("DS_NOME LIKE CONCAT('%', @DS_NOME, '%')");
            if (!string.IsNullOrWhiteSpace(aluno.CD_MATRICULA)) where.Add("CD_MATRICULA = @CD_MATRICULA");
            if (!string.IsNullOrWhiteSpace(aluno.DESCRICAO_TURMA)) where.Add("DESCRICAO_TURMA LIKE CONCAT('%', @DESCRICAO_TURMA, '%')");
            // Zero counts as unset for the situation, as does null. FL_TIPOMATRICULA on the next
            // line is likewise skipped when it is 99.
            if ((aluno.ID_SITUACAO ?? 0) != 0) where.Add("ID_SITUACAO = @ID_SITUACAO");
            if (aluno.FL_TIPOMATRICULA != null && aluno.FL_TIPOMATRICULA != 99) where.Add("FL_TIPOMATRICULA = @FL_TIPOMATRICULA");
            if ((aluno.ACCESS_TURMA ?? 0) != 0) where.Add("ACCESS_TURMA = @ACCESS_TURMA");
            // The birthday filter applies only when dia1 is positive. Each day is encoded as month
            // * 100 + day, so month 3 day 15 to month 4 day 20 becomes 315..420 and a plain
            // BETWEEN works. When the start is after the end, the range wraps over the year end:
            // month 12 day 20 to month 1 day 10 gives 1220 and 110, and the OR keeps birthdays
            // from 1220 up or up to 110.
            if (aluno.dia1 > 0)
                where.Add(aluno.mes1 * 100 + aluno.dia1 <= aluno.mes2 * 100 + aluno.dia2
                    ? "MONTH(DT_NASCIMENTO) * 100 + DAY(DT_NASCIMENTO) BETWEEN @ini AND @fim"
                    : "(MONTH(DT_NASCIMENTO) * 100 + DAY(DT_NASCIMENTO) >= @ini OR MONTH(DT_NASCIMENTO) * 100 + DAY(DT_NASCIMENTO) <= @fim)");
            // These are the two orders offered to the caller. ordem(filtro, ordens) supplies the
            // ORDER BY text from them.
            var ordens = new List<SelectValue> { new SelectValue { value = "DS_NOME", text = "Nome" }, new SelectValue { value = "CD_MATRICULA", text = "Matrícula" } };
            // Every filter value is passed as a parameter even when its condition was not added.
            // ini and fim carry the encoded birthday bounds.
            var linhas = Banco.consultar<tb_aluno>("SELECT * FROM vw_aluno WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens), new
            {
                aluno.ID_ALUNO, aluno.ID_USUARIO, aluno.DS_NOME, aluno.CD_MATRICULA, aluno.DESCRICAO_TURMA, aluno.ID_SITUACAO,
                aluno.FL_TIPOMATRICULA, aluno.ACCESS_TURMA, ini = aluno.mes1 * 100 + aluno.dia1, fim = aluno.mes2 * 100 + aluno.dia2
            });
            return new WISELista<tb_aluno>(linhas, paginacao, ordens);
        }

        public long salvar(tb_aluno aluno)
        {
            var a = aluno;
            // Only these fields are written, so other columns of the student, such as ID_USUARIO,
            // are never changed by salvar.
            var campos = new
            {
                a.ID_ALUNO, a.CD_MATRICULA, a.DS_NOME, a.DS_EMAIL, a.DT_NASCIMENTO, a.ACCESS_TURMA, a.ID_SITUACAO, a.FL_TIPOMATRICULA, a.ID_CURSO, a.PEC
            };
            // Without ID_ALUNO the row is inserted and the result of Banco.inserir is returned. A
            // null situation or enrolment type is stored as 1.
            if (a.ID_ALUNO == null)
                return Banco.inserir("INSERT INTO tb_aluno (CD_MATRICULA, DS_NOME, DS_EMAIL, DT_NASCIMENTO, ACCESS_TURMA, ID_SITUACAO, FL_TIPOMATRICULA, ID_CURSO, PEC) " +
                    "VALUES (@CD_MATRICULA, @DS_NOME, @DS_EMAIL, @DT_NASCIMENTO, @ACCESS_TURMA, COALESCE(@ID_SITUACAO, 1), COALESCE(@FL_TIPOMATRICULA, 1), @ID_CURSO, @PEC)", campos);
            // On update, a null matricula, name, situation or enrolment type keeps the stored
            // value. E-mail, birth date, class, course and PEC are overwritten even with null.
            Banco.executar("UPDATE tb_aluno SET CD_MATRICULA = COALESCE(@CD_MATRICULA, CD_MATRICULA), DS_NOME = COALESCE(@DS_NOME, DS_NOME), DS_EMAIL = @DS_EMAIL, " +
                "DT_NASCIMENTO = @DT_NASCIMENTO, ACCESS_TURMA = @ACCESS_TURMA, ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO), " +
                "FL_TIPOMATRICULA = COALESCE(@FL_TIPOMATRICULA, FL_TIPOMATRICULA), ID_CURSO = @ID_CURSO, PEC = @PEC WHERE ID_ALUNO = @ID_ALUNO", campos);
            // An update returns the id it was given.
            return a.ID_ALUNO.Value;
        }

        public WISESelect selectlistAccess(string tipo)
        {
            // An unknown or null tipo falls to default and yields an empty select list.
            switch (tipo)
            {
                // DISTINCT is used because one language can appear on several level rows.
                case "IDIOMA": return selecionar("SELECT DISTINCT DS_IDIOMA AS value, DS_IDIOMA AS text FROM tb_access_niveis ORDER BY DS_IDIOMA");
                case "NIVEL": return selecionar("SELECT CODIGO AS value, NIVEL AS text FROM tb_access_niveis ORDER BY NIVEL");
                // NIVEL2 keeps only active levels and orders them by code rather than by name.
                case "NIVEL2": return selecionar("SELECT CODIGO AS value, NIVEL AS text FROM tb_access_niveis WHERE FL_ATIVO = 1 ORDER BY CODIGO");
                case "TURMA": return selectlistTurma();
                default: return new WISESelect();
            }
        }

        public WISESelect selectlistCurso()
        {
            return lista("CURSO");
        }

        public WISESelect selectlistSituacao()
        {
            return lista("SITUACAO");
        }

        public WISESelect selectlistTipoMatricula()
        {
            return lista("TIPO_MATRICULA");
        }

        public WISESelect selectlistTurma()
        {
            // Only classes with STATUS 'N' are offered, here and in turmaListNivelwise.
            return selecionar("SELECT CODIGO AS value, DESCRICAO AS text FROM tb_turma WHERE STATUS = 'N' ORDER BY DESCRICAO");
        }

        public WISESelect turmaListNivelwise(long ID_NIVEL)
        {
            return selecionar("SELECT CODIGO AS value, DESCRICAO AS text FROM tb_turma WHERE NIVEL_CODIGO = @ID_NIVEL AND STATUS = 'N' ORDER BY DESCRICAO", new { ID_NIVEL });
        }

        /// <summary>
        /// O aluno do usuário (domínio 2), com os seus exercícios (EX_TOTAL) e os respondidos (EX_FEITO); o celular passa a ser
        /// dele. Sem aluno, um vazio.
        /// </summary>
        public tb_aluno login(long ID_USUARIO, long ID_DISPOSITIVO, DateTime DH_REF)
        {
            // The two correlated counts fill EX_TOTAL and EX_FEITO. The join with tb_seg_usuario
            // restricts the result to domain 2. A missing row becomes an empty tb_aluno whose
            // ID_ALUNO is null, so callers never get null.
            tb_aluno a = Banco.consultar<tb_aluno>("SELECT a.*, (SELECT COUNT(*) FROM tb_memo_exercicio_aluno e WHERE e.ID_ALUNO = a.ID_ALUNO) AS EX_TOTAL, " +
                "(SELECT COUNT(*) FROM tb_memo_exercicio_aluno e WHERE e.ID_ALUNO = a.ID_ALUNO AND e.ID_SITUACAO = 2) AS EX_FEITO " +
                "FROM vw_aluno a JOIN tb_seg_usuario u ON u.ID_USUARIO = a.ID_USUARIO WHERE a.ID_USUARIO = @ID_USUARIO AND u.ID_DOMINIO = 2",
                new { ID_USUARIO }).FirstOrDefault() ?? new tb_aluno();
            // The device is reassigned only for a student that was found and a positive device id.
            if (a.ID_ALUNO != null && ID_DISPOSITIVO > 0)
                new dispositivo(sessao).salvar(new tb_dispositivo { ID_DISPOSITIVO = ID_DISPOSITIVO, ID_ALUNO = a.ID_ALUNO });
            return a;
        }

        /// <summary>
        /// Liga a matrícula (CGM) com a sua senha a um e-mail e senha: o usuário do aluno no domínio 2, de login CGM, é criado
        /// ou alterado, e o celular passa a ser do aluno. Sem matrícula com essa senha, um aluno vazio.
        /// </summary>
        public tb_aluno register_aluno(int CGM, string DS_SENHA_CGM, string DS_EMAIL, string DS_SENHA, long ID_DISPOSITIVO)
        {
            // CGM is turned into text to compare with CD_MATRICULA. The stored password is
            // upper-cased before the comparison.
            tb_aluno a = Banco.consultar<tb_aluno>("SELECT * FROM tb_aluno WHERE CD_MATRICULA = @CGM AND UPPER(DS_SENHA_MATRICULA) = @DS_SENHA_CGM",
                new { CGM = CGM.ToString(), DS_SENHA_CGM }).FirstOrDefault();
            if (a == null)
                return new tb_aluno();
            // This upserts the student's login. A new domain-2 user takes the student's name and
            // the matricula as its login. An existing one, reached through a duplicate key, gets
            // only the new e-mail and password.
            Banco.executar("INSERT INTO tb_seg_usuario (ID_DOMINIO, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA) VALUES (2, @CD_LOGIN, @DS_NOME, @DS_EMAIL, @DS_SENHA) " +
                "ON DUPLICATE KEY UPDATE DS_EMAIL = VALUES(DS_EMAIL), DS_SENHA = VALUES(DS_SENHA)", new { CD_LOGIN = a.CD_MATRICULA, a.DS_NOME, DS_EMAIL, DS_SENHA });
            // The id is read back by domain and login because the upsert may have updated an
            // existing user instead of inserting one.
            a.ID_USUARIO = Convert.ToInt64(Banco.escalar("SELECT ID_USUARIO FROM tb_seg_usuario WHERE ID_DOMINIO = 2 AND CD_LOGIN = @CD_MATRICULA", new { a.CD_MATRICULA }));
            a.DS_EMAIL = DS_EMAIL;
            // Links the student row to the user and copies the e-mail onto it, matching the values
            // set on a before it is returned.
            Banco.executar("UPDATE tb_aluno SET ID_USUARIO = @ID_USUARIO, DS_EMAIL = @DS_EMAIL WHERE ID_ALUNO = @ID_ALUNO", new { a.ID_USUARIO, a.DS_EMAIL, a.ID_ALUNO });
            if (ID_DISPOSITIVO > 0)
                new dispositivo(sessao).salvar(new tb_dispositivo { ID_DISPOSITIVO = ID_DISPOSITIVO, ID_ALUNO = a.ID_ALUNO });
            return a;
        }
    }
}
