/*
 * Meeting service for meetings held through an external meeting service. Meetings are stored in
 * tb_encontro, their classes in tb_encontro_turma and their occurrences in tb_encontro_detalhe.
 * The listing and the detail query read those tables directly, shaping values for the list and the
 * form. salvar passes the whole meeting to the stored procedure proc_encontro_salvar, with its
 * classes and occurrences serialized as JSON, and returns the id the procedure answers. Teacher
 * lookups and select lists fill the form's dropdowns, keyed by user id where they feed the teacher
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;
using Newtonsoft.Json;

namespace fentera.remoting
{
    public class encontro : ServicoBase
    {
        public encontro(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// The meetings, newest first, with their title like ds_titulo when given; only a teacher's own when id_professor
        /// (the teacher's user, as the controller sets it) is not 0.
        /// </summary>
        public WISELista<Encontro> listar(Encontro encontro, int quantidade)
        {
            // An id_professor of 0 disables the teacher filter. A blank title is sent as null, so
            // the IS NULL branch disables the title filter. nr_ocorrencias counts the stored
            // occurrences.
            var linhas = Banco.consultar<Encontro>(
                "SELECT e.ID_ENCONTRO AS id_encontro, e.ID_ZOOM_ENCONTRO AS id_zoom, e.DS_TITULO AS ds_titulo, e.DT_INICIAR AS dt_iniciar, " +
                "u.DS_NOME AS ds_professor, n.NIVEL AS ds_nivel, r.TEXTO AS ds_recorrencia, e.JUNTAR_URL AS juntar_url, " +
                "(SELECT COUNT(*) FROM tb_encontro_detalhe d WHERE d.ID_ENCONTRO = e.ID_ENCONTRO) AS nr_ocorrencias " +
                "FROM tb_encontro e LEFT JOIN tb_seg_usuario u ON u.ID_USUARIO = e.ID_USUARIO LEFT JOIN tb_access_niveis n ON n.CODIGO = e.ID_NIVEL " +
                "LEFT JOIN tb_lista r ON r.CD_LISTA = 'RECURRENCE' AND r.VALOR = e.RECURRENCE_TIPO " +
                "WHERE (@id_professor = 0 OR e.ID_USUARIO = @id_professor) AND (@ds_titulo IS NULL OR e.DS_TITULO LIKE CONCAT('%', @ds_titulo, '%')) " +
                "ORDER BY e.DT_INICIAR DESC, e.ID_ENCONTRO DESC",
                new { encontro.id_professor, ds_titulo = string.IsNullOrWhiteSpace(encontro.ds_titulo) ? null : encontro.ds_titulo });
            // All matching rows are fetched. The paging object only starts at 1 with the requested
            // quantity.
            return new WISELista<Encontro>(linhas, new WISEPaginacao { primeiro = 1, quantidade = quantidade });
        }

        /// <summary>Deletes the meeting with its classes, occurrences and answers.</summary>
        public void delete_encontro(long? id_encontro)
        {
            Banco.executar("DELETE FROM tb_encontro WHERE ID_ENCONTRO = @id_encontro", new { id_encontro });
        }

        /// <summary>The meeting as its form shows it (start as dd/MM/yyyy hh:mm AM, end date as yyyy-MM-dd), with its occurrences.</summary>
        public EncontroDetalhe encontro_detalhe(long id_encontro)
        {
            // The start is formatted in 12-hour time with AM/PM. DURACAO minutes are split, so 90
            // gives hours 1 and minutes 30. id_turmas is the class ids joined by commas in
            // ascending order, and is_recurring is the result of TIPO = 8.
            EncontroDetalhe e = Banco.consultar<EncontroDetalhe>(
                "SELECT e.ID_ENCONTRO AS id_encontro, e.DS_TITULO AS ds_titulo, e.DS_DESCR AS ds_descr, DATE_FORMAT(e.DT_INICIAR, '%d/%m/%Y %h:%i %p') AS dt_iniciar, " +
                "DATE_FORMAT(e.DT_TERMINO, '%Y-%m-%d') AS dt_termino, e.DURACAO DIV 60 AS hours, e.DURACAO MOD 60 AS minutes, e.ID_CRIAR AS id_criar, " +
                "e.ID_DOMINIO AS id_dominio, e.ID_NIVEL AS id_nivel, e.ID_PROFESSOR AS id_professor, e.ID_USUARIO AS id_usuario, " +
                "(SELECT GROUP_CONCAT(t.ID_TURMA ORDER BY t.ID_TURMA) FROM tb_encontro_turma t WHERE t.ID_ENCONTRO = e.ID_ENCONTRO) AS id_turmas, " +
                "e.ID_ZOOM_ENCONTRO AS id_zoom, e.TIPO = 8 AS is_recurring, COALESCE(e.RECURRENCE_TIPO, 0) AS recurrence_tipo, e.TIMEZONE AS timezone, " +
                "e.WEEKLY_RECURRENCE AS weekly_day, e.INICIAR_URL AS iniciar_url, e.JUNTAR_URL AS juntar_url FROM tb_encontro e WHERE e.ID_ENCONTRO = @id_encontro",
                new { id_encontro }).FirstOrDefault();
            // Occurrences are loaded only when the meeting exists. Otherwise null is returned.
            if (e != null)
                e.ocorrencias = Banco.consultar<ZoomOccurrence>("SELECT ID_OCORRENCIA AS occurrence_id, DT_INICIAR AS start_time, DURACAO AS duration " +
                    "FROM tb_encontro_detalhe WHERE ID_ENCONTRO = @id_encontro ORDER BY DT_INICIAR", new { id_encontro });
            return e;
        }

        /// <summary>Saves the meeting with its classes (ut_turma) and occurrences (ut_encontro); answers its id.</summary>
        public long salvar(ZoomEncontro encontro)
        {
            var z = encontro;
            // Class ids are trimmed and blanks dropped. Each becomes an object with one ID_TURMA
            // property, so the JSON sent is an array of such objects.
            var turmas = z.ut_turma.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["ID_TURMA"]).Trim()).Where(t => t != "")
                .Select(t => new { ID_TURMA = t });
            // Convert.ToDateTime and Convert.ToInt32 throw on DBNull, so every occurrence row
            // needs DT_INICIAR and DURACAO. A missing ID_OCORRENCIA becomes an empty string.
            var ocorrencias = z.ut_encontro.Rows.Cast<DataRow>().Select(r => new
            {
                DT_INICIAR = Convert.ToDateTime(r["DT_INICIAR"]).ToString("yyyy-MM-dd HH:mm:ss"),
                DURACAO = Convert.ToInt32(r["DURACAO"]),
                ID_OCORRENCIA = Convert.ToString(r["ID_OCORRENCIA"])
            });
            // The procedure's single scalar result is taken as the meeting id.
            return Convert.ToInt64(Banco.escalar("CALL proc_encontro_salvar(@id_encontro, @ds_titulo, @ds_descr, @dt_iniciar, @dt_termino, @duracao, " +
                "@tipo, @recurrence_tipo, @weekly_recurrence, @timezone, @id_nivel, @id_dominio, @id_usuario, @id_professor, @id_criar, @situacao, " +
                "@id_zoom_encontro, @iniciar_url, @juntar_url, @turmas, @ocorrencias)", new
                {
                    z.id_encontro, z.ds_titulo, z.ds_descr, z.dt_iniciar, z.dt_termino, z.duracao, z.tipo, z.recurrence_tipo, z.weekly_recurrence,
                    z.timezone, z.id_nivel, z.id_dominio, z.id_usuario, z.id_professor, z.id_criar, z.situacao, z.id_zoom_encontro, z.iniciar_url,
                    z.juntar_url, turmas = JsonConvert.SerializeObject(turmas), ocorrencias = JsonConvert.SerializeObject(ocorrencias)
                }));
        }

        /// <summary>The students of the meeting's classes with their answers to its invitation.</summary>
        public List<EncontroInvitarRespond> listar_aluno(long id_encontro)
        {
            // Students reach the meeting when their ACCESS_TURMA matches one of its classes. The
            // left joins keep students without an answer, with null answer fields.
            return Banco.consultar<EncontroInvitarRespond>(
                "SELECT a.ID_ALUNO AS id_aluno, a.DS_NOME AS ds_nome, a.DESCRICAO_TURMA AS ds_turma, r.FL_RESPOSTA AS fl_resposta, " +
                "l.TEXTO AS ds_resposta, r.DH_RESPOSTA AS dh_resposta FROM tb_encontro_turma t JOIN vw_aluno a ON a.ACCESS_TURMA = t.ID_TURMA " +
                "LEFT JOIN tb_encontro_aluno r ON r.ID_ENCONTRO = t.ID_ENCONTRO AND r.ID_ALUNO = a.ID_ALUNO " +
                "LEFT JOIN tb_lista l ON l.CD_LISTA = 'ENCONTRO_RESPOSTA' AND l.VALOR = r.FL_RESPOSTA " +
                "WHERE t.ID_ENCONTRO = @id_encontro ORDER BY a.DS_NOME", new { id_encontro });
        }

        /// <summary>The teacher of the user: its id and the e-mail the meeting service knows it by (empty when the user is no teacher).</summary>
        public User professor_detalhe(long? id_usuario)
        {
            // When the user has no teacher row, a User with default values is returned instead of
            // null.
            return Banco.consultar<User>("SELECT ID_PROFESSOR AS id_professor, DS_EMAIL AS ds_email FROM tb_professor WHERE ID_USUARIO = @id_usuario",
                new { id_usuario }).FirstOrDefault() ?? new User();
        }

        public WISESelect selectlist_recurrence()
        {
            return lista("RECURRENCE");
        }

        public WISESelect selectlist_timezone()
        {
            return lista("TIMEZONE");
        }

        /// <summary>The active teachers with a user, by the user's id.</summary>
        public WISESelect selectlist_professor()
        {
            // The value is the teacher's user id, the same id that listar compares with
            // e.ID_USUARIO.
            return selecionar("SELECT ID_USUARIO AS value, DS_NOME AS text FROM tb_professor WHERE ID_USUARIO IS NOT NULL AND ID_SITUACAO = 1 ORDER BY DS_NOME");
        }
    }
}
