/*
 * Calendar day service. Each day is stored as separate NR_ANO, NR_MES and NR_DIA columns and shown
 * with its type text from the CALENDARIO_TIPO list. The paged listing turns the filter's text
 * dates into yyyymmdd integers and compares them with the same encoding of those columns. The app
 * reads a month of days through the per-student overload, and listarFromSQL reshapes the student's
 * event registrations into calendar rows of type 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class calendario : ServicoBase
    {
        public calendario(tb_seg_sessao sessao) : base(sessao) { }

        const string SELECT = "SELECT c.*, l.TEXTO AS DS_TIPO FROM tb_calendario c LEFT JOIN tb_lista l ON l.CD_LISTA = 'CALENDARIO_TIPO' AND l.VALOR = c.CD_TIPO";
        /// <summary>
        /// Encodes the stored day as one integer, year * 10000 + month * 100 + day. Month 3 day 9
        /// gives the year followed by 0309, so numeric order matches date order.
        /// </summary>
        const string DATA = "(c.NR_ANO * 10000 + c.NR_MES * 100 + c.NR_DIA)";

        public tb_calendario listar(long ID_CALENDARIO)
        {
            return Banco.consultar<tb_calendario>(SELECT + " WHERE c.ID_CALENDARIO = @ID_CALENDARIO", new { ID_CALENDARIO }).FirstOrDefault();
        }

        public WISELista<tb_calendario> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_calendario calendario)
        {
            calendario = calendario ?? new tb_calendario();
            // A null filter is replaced so that dt_ini and dt_fim can be read. Empty or
            // unparseable dates give null and leave that bound off.
            filtro = filtro ?? new WISEFiltro();
            DateTime? ini = data(filtro.dt_ini), fim = data(filtro.dt_fim);
            var where = new List<string> { "1 = 1" };
            // Zero and null both leave the situation and type filters off.
            if ((calendario.ID_SITUACAO ?? 0) != 0) where.Add("c.ID_SITUACAO = @ID_SITUACAO");
            if ((calendario.CD_TIPO ?? 0) != 0) where.Add("c.CD_TIPO = @CD_TIPO");
            if (calendario.ID_ALUNO != null) where.Add("c.ID_ALUNO = @ID_ALUNO");
            // Both bounds are inclusive.
            if (ini != null) where.Add(DATA + " >= @ini");
            if (fim != null) where.Add(DATA + " <= @fim");
            var ordens = new List<SelectValue> { new SelectValue { value = DATA, text = "Data" }, new SelectValue { value = "c.DS_EVENTO", text = "Descrição" } };
            var linhas = Banco.consultar<tb_calendario>(SELECT + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens), new
            {
                calendario.ID_SITUACAO, calendario.CD_TIPO, calendario.ID_ALUNO,
                ini = ini.HasValue ? ini.Value.Year * 10000 + ini.Value.Month * 100 + ini.Value.Day : 0,
                fim = fim.HasValue ? fim.Value.Year * 10000 + fim.Value.Month * 100 + fim.Value.Day : 0
            });
            return new WISELista<tb_calendario>(linhas, paginacao, ordens);
        }

        /// <summary>Os dias ativos do calendário no mês, de todos os alunos (ID_ALUNO 0) e do aluno.</summary>
        public List<tb_calendario> listar(long ID_ALUNO, long mes, long ano)
        {
            // Only situation 1 is returned, ordered by day and then by id.
            return Banco.consultar<tb_calendario>(SELECT + " WHERE c.NR_MES = @mes AND c.NR_ANO = @ano AND c.ID_ALUNO IN (0, @ID_ALUNO) AND c.ID_SITUACAO = 1 ORDER BY c.NR_DIA, c.ID_CALENDARIO",
                new { ID_ALUNO, mes, ano });
        }

        /// <summary>Os eventos do mês em que o aluno está inscrito, como dias do calendário do tipo 4 (Evento, de CALENDARIO_TIPO).</summary>
        public List<tb_calendario> listarFromSQL(long ID_ALUNO, long mes, long ano)
        {
            // Event ids are returned as ID_CALENDARIO, so they are tb_evento keys, not
            // tb_calendario keys. Only registrations with FL_SITUACAO 100 and events whose
            // FL_SITUACAO is not 3 are kept. CONCAT_WS skips a null hour, leaving just the title.
            return Banco.consultar<tb_calendario>(
                "SELECT e.ID_EVENTO AS ID_CALENDARIO, 4 AS CD_TIPO, ea.ID_ALUNO, DAY(e.DT_EVENTO) AS NR_DIA, MONTH(e.DT_EVENTO) AS NR_MES, YEAR(e.DT_EVENTO) AS NR_ANO, " +
                "CONCAT_WS(' ', e.HR_EVENTO, e.DS_TITULO) AS DS_EVENTO, 1 AS ID_SITUACAO FROM tb_evento_aluno ea JOIN tb_evento e ON e.ID_EVENTO = ea.ID_EVENTO " +
                "WHERE ea.ID_ALUNO = @ID_ALUNO AND ea.FL_SITUACAO = 100 AND e.FL_SITUACAO <> 3 AND MONTH(e.DT_EVENTO) = @mes AND YEAR(e.DT_EVENTO) = @ano " +
                "ORDER BY e.DT_EVENTO, e.HR_EVENTO", new { ID_ALUNO, mes, ano });
        }

        public long salvar(tb_calendario calendario)
        {
            // Inserts when ID_CALENDARIO is null, with situation 1 by default. An update
            // overwrites every field but keeps the situation when it is null.
            if (calendario.ID_CALENDARIO == null)
                return Banco.inserir("INSERT INTO tb_calendario (CD_TIPO, ID_ALUNO, NR_DIA, NR_MES, NR_ANO, DS_EVENTO, ID_SITUACAO) " +
                    "VALUES (@CD_TIPO, @ID_ALUNO, @NR_DIA, @NR_MES, @NR_ANO, @DS_EVENTO, COALESCE(@ID_SITUACAO, 1))", calendario);
            Banco.executar("UPDATE tb_calendario SET CD_TIPO = @CD_TIPO, ID_ALUNO = @ID_ALUNO, NR_DIA = @NR_DIA, NR_MES = @NR_MES, NR_ANO = @NR_ANO, " +
                "DS_EVENTO = @DS_EVENTO, ID_SITUACAO = COALESCE(@ID_SITUACAO, ID_SITUACAO) WHERE ID_CALENDARIO = @ID_CALENDARIO", calendario);
            return calendario.ID_CALENDARIO.Value;
        }

        public WISESelect selectlistSituacao()
        {
            return lista("SITUACAO");
        }

        public WISESelect selectlistTipo()
        {
            return lista("CALENDARIO_TIPO");
        }

        /// <summary>A data de um filtro (dd/MM/yyyy ou yyyy-MM-dd), ou null.</summary>
        internal static DateTime? data(string texto)
        {
            DateTime d;
            // DateTime.TryParse uses the current culture, so which text forms parse depends on it.
            // Null or unparseable text gives null.
            return DateTime.TryParse(texto, out d) ? d : (DateTime?)null;
        }
    }
}
