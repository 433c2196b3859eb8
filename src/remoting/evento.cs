/*
 * Reads and writes events (tb_evento) and student enrollments in them (tb_evento_aluno) through
 * parameterized SQL run by Banco. The event reads share SELECT, which adds the date as dd/mm/yyyy
 * text, and the enrollment reads share SELECT_ALUNO. salvar inserts when ID_EVENTO is null and
 * updates otherwise. Enrollment is a status on one row per event and student: inscrever sets
 * FL_SITUACAO 100, and cancelar sets it to 0 without deleting the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class evento : ServicoBase
    {
        public evento(tb_seg_sessao sessao) : base(sessao) { }

        const string SELECT = "SELECT e.*, DATE_FORMAT(e.DT_EVENTO, '%d/%m/%Y') AS DT_EVENTO_TEXT FROM tb_evento e";
        /// <summary>
        /// The LEFT JOIN keeps enrollments whose student row is missing; DS_NOME then comes back
        /// null.
        /// </summary>
        const string SELECT_ALUNO = "SELECT ea.*, a.DS_NOME, DATE_FORMAT(ea.DH_ALT, '%d/%m/%Y %H:%i') AS DH_ALT_TEXT FROM tb_evento_aluno ea LEFT JOIN tb_aluno a ON a.ID_ALUNO = ea.ID_ALUNO";

        public tb_evento listar(long ID_EVENTO)
        {
            // Returns null when no event has the id.
            return Banco.consultar<tb_evento>(SELECT + " WHERE e.ID_EVENTO = @ID_EVENTO", new { ID_EVENTO }).FirstOrDefault();
        }

        public WISELista<tb_evento> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_evento evento)
        {
            // Null arguments become empty objects so the property reads below don't throw; an
            // empty filter adds no conditions.
            evento = evento ?? new tb_evento();
            filtro = filtro ?? new WISEFiltro();
            DateTime? ini = calendario.data(filtro.dt_ini), fim = calendario.data(filtro.dt_fim);
            // "1 = 1" keeps the WHERE valid with no filters. With only title "abc" the SQL becomes
            // "1 = 1 AND e.DS_TITULO LIKE ...".
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(evento.DS_TITULO)) where.Add("e.DS_TITULO LIKE CONCAT('%', @DS_TITULO, '%')");
            // A null or 0 situation means any situation.
            if ((evento.FL_SITUACAO ?? 0) != 0) where.Add("e.FL_SITUACAO = @FL_SITUACAO");
            // Both date bounds are inclusive, and each is added only when calendario.data gives a
            // value.
            if (ini != null) where.Add("e.DT_EVENTO >= @ini");
            if (fim != null) where.Add("e.DT_EVENTO <= @fim");
            // Each value is raw ORDER BY text that gets concatenated into the SQL, so a new entry
            // must be valid SQL.
            var ordens = new List<SelectValue> { new SelectValue { value = "e.DT_EVENTO DESC, e.HR_EVENTO", text = "Data" }, new SelectValue { value = "e.DS_TITULO", text = "Título" } };
            // All four parameters are always passed; only the conditions added above refer to
            // them.
            var linhas = Banco.consultar<tb_evento>(SELECT + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens),
                new { evento.DS_TITULO, evento.FL_SITUACAO, ini, fim });
            return new WISELista<tb_evento>(linhas, paginacao, ordens);
        }

        /// <summary>O evento (0: todos) se criado ou alterado desde DH_REF.</summary>
        public List<tb_evento> listar(long ID_EVENTO, DateTime DH_REF)
        {
            // ID_EVENTO 0 turns the id test off. The comparison is strict, so a row changed
            // exactly at DH_REF is not returned.
            return Banco.consultar<tb_evento>(SELECT + " WHERE (@ID_EVENTO = 0 OR e.ID_EVENTO = @ID_EVENTO) AND e.DH_ALT > @DH_REF ORDER BY e.DT_EVENTO, e.ID_EVENTO",
                new { ID_EVENTO, DH_REF });
        }

        /// <summary>Os alunos inscritos no evento, e os que cancelaram a inscrição.</summary>
        public WISELista<tb_evento_aluno> listarAlunos(long ID_EVENTO)
        {
            // No paging is passed, so the list carries every enrollment, cancelled ones included.
            return new WISELista<tb_evento_aluno>(Banco.consultar<tb_evento_aluno>(SELECT_ALUNO + " WHERE ea.ID_EVENTO = @ID_EVENTO ORDER BY a.DS_NOME", new { ID_EVENTO }), null);
        }

        /// <summary>As inscrições do aluno feitas ou canceladas desde DH_REF.</summary>
        public List<tb_evento_aluno> listarEventosInscritos(long ID_ALUNO, DateTime DH_REF)
        {
            return Banco.consultar<tb_evento_aluno>(SELECT_ALUNO + " WHERE ea.ID_ALUNO = @ID_ALUNO AND ea.DH_ALT > @DH_REF ORDER BY ea.ID_EVENTO", new { ID_ALUNO, DH_REF });
        }

        public long salvar(tb_evento evento)
        {
            // In an insert, a null ID_NIVEL is stored as 0 and a null FL_SITUACAO as 1.
            if (evento.ID_EVENTO == null)
                return Banco.inserir("INSERT INTO tb_evento (DS_TITULO, DS_EVENTO, DT_EVENTO, HR_EVENTO, ID_NIVEL, FL_SITUACAO) " +
                    "VALUES (@DS_TITULO, @DS_EVENTO, @DT_EVENTO, @HR_EVENTO, COALESCE(@ID_NIVEL, 0), COALESCE(@FL_SITUACAO, 1))", evento);
            // A null ID_NIVEL or FL_SITUACAO keeps the stored value, but title, text, date and
            // hour are overwritten even with null.
            Banco.executar("UPDATE tb_evento SET DS_TITULO = @DS_TITULO, DS_EVENTO = @DS_EVENTO, DT_EVENTO = @DT_EVENTO, HR_EVENTO = @HR_EVENTO, " +
                "ID_NIVEL = COALESCE(@ID_NIVEL, ID_NIVEL), FL_SITUACAO = COALESCE(@FL_SITUACAO, FL_SITUACAO) WHERE ID_EVENTO = @ID_EVENTO", evento);
            // The given id is returned even when no row matched it and nothing was updated.
            return evento.ID_EVENTO.Value;
        }

        public WISESelect selectlistSituacao()
        {
            return lista("EVENTO_SITUACAO");
        }

        /// <summary>Inscreve o aluno no evento (FL_SITUACAO 100), ou refaz a inscrição cancelada.</summary>
        public void inscrever(long ID_EVENTO, long ID_ALUNO)
        {
            Banco.executar("INSERT INTO tb_evento_aluno (ID_EVENTO, ID_ALUNO, FL_SITUACAO) VALUES (@ID_EVENTO, @ID_ALUNO, 100) " +
                "ON DUPLICATE KEY UPDATE FL_SITUACAO = 100", new { ID_EVENTO, ID_ALUNO });
        }

        /// <summary>Cancela a inscrição do aluno no evento (FL_SITUACAO 0).</summary>
        public void cancelar(long ID_EVENTO, long ID_ALUNO)
        {
            // If the student has no enrollment row, nothing changes and no error is raised.
            Banco.executar("UPDATE tb_evento_aluno SET FL_SITUACAO = 0 WHERE ID_EVENTO = @ID_EVENTO AND ID_ALUNO = @ID_ALUNO", new { ID_EVENTO, ID_ALUNO });
        }
    }
}
