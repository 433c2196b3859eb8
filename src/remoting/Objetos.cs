/*
 * Bundles every service of the system around one tb_seg_sessao, so each works on behalf of the
 * same user. BaseController.WISEObjetos keeps one Objetos and rebuilds it when the stored session
 * object changes, which creates the full set of services again. ServicoBase gives each service the
 * session plus shared helpers that turn SQL results into WISESelect dropdowns and pick a sort
 * order from a filter.
 */
using System.Collections.Generic;
using fentera.entity;

namespace fentera.remoting
{
    /// <summary>
    /// Os serviços do sistema, todos com a sessão de quem os usa.
    /// </summary>
    public class Objetos
    {
        /// <summary>
        /// WISEObjetos compares this by reference with the current session to decide when to
        /// rebuild, so a new session object with equal fields still forces a rebuild.
        /// </summary>
        internal readonly tb_seg_sessao sessao;

        /// <summary>
        /// All services are built up front with the same session, which can be null when nobody is
        /// logged in; the services then hold null.
        /// </summary>
        public Objetos(tb_seg_sessao sessao)
        {
            this.sessao = sessao;
            aluno = new aluno(sessao);
            blog = new blog(sessao);
            calendario = new calendario(sessao);
            chat = new chat(sessao);
            dbsite = new dbsite(sessao);
            dispositivo = new dispositivo(sessao);
            encontro = new encontro(sessao);
            evento = new evento(sessao);
            geral = new geral(sessao);
            homework_aluno = new homework_aluno(sessao);
            memo_class = new memo_class(sessao);
            mensagem = new mensagem(sessao);
            nota_aluno = new nota_aluno(sessao);
            notifica_msg = new notifica_msg(sessao);
            notifica_relatorio = new notifica_relatorio(sessao);
            notificacao = new notificacao(sessao);
            notificacao_acao = new notificacao_acao(sessao);
            professor = new professor(sessao);
            recording = new recording(sessao);
            recording_aluno = new recording_aluno(sessao);
            seg_usuario = new seg_usuario(sessao);
            seg_usuario_permissao = new seg_usuario_permissao(sessao);
            texto = new texto(sessao);
            texto_aluno = new texto_aluno(sessao);
            turma = new turma(sessao);
            video = new video(sessao);
        }

        /// <summary>
        /// Setters are private, so only the constructor assigns the services, and they stay tied to
        /// the session it received.
        /// </summary>
        public aluno aluno { get; private set; }
        public blog blog { get; private set; }
        public calendario calendario { get; private set; }
        public chat chat { get; private set; }
        public dbsite dbsite { get; private set; }
        public dispositivo dispositivo { get; private set; }
        public encontro encontro { get; private set; }
        public evento evento { get; private set; }
        public geral geral { get; private set; }
        public homework_aluno homework_aluno { get; private set; }
        public memo_class memo_class { get; private set; }
        public mensagem mensagem { get; private set; }
        public nota_aluno nota_aluno { get; private set; }
        public notifica_msg notifica_msg { get; private set; }
        public notifica_relatorio notifica_relatorio { get; private set; }
        public notificacao notificacao { get; private set; }
        public notificacao_acao notificacao_acao { get; private set; }
        public professor professor { get; private set; }
        public recording recording { get; private set; }
        public recording_aluno recording_aluno { get; private set; }
        public seg_usuario seg_usuario { get; private set; }
        public seg_usuario_permissao seg_usuario_permissao { get; private set; }
        public texto texto { get; private set; }
        public texto_aluno texto_aluno { get; private set; }
        public turma turma { get; private set; }
        public video video { get; private set; }
    }

    /// <summary>Base dos serviços: guarda a sessão de quem os usa.</summary>
    public abstract class ServicoBase
    {
        internal readonly tb_seg_sessao sessao;

        protected ServicoBase(tb_seg_sessao sessao)
        {
            this.sessao = sessao;
        }

        /// <summary>Dropdown das linhas (colunas value e text) que a consulta devolve.</summary>
        protected static WISESelect selecionar(string sql, object parametros = null)
        {
            // The query must name its columns value and text, as lista does with AS, so the rows
            // map onto SelectValue.
            var s = new WISESelect();
            s.AddRange(Banco.consultar<SelectValue>(sql, parametros));
            return s;
        }

        /// <summary>Dropdown de uma lista de tb_lista.</summary>
        protected static WISESelect lista(string CD_LISTA)
        {
            // Rows of the given CD_LISTA, ordered by NR_ORDEM and then by VALOR for ties.
            return selecionar("SELECT VALOR AS value, TEXTO AS text FROM tb_lista WHERE CD_LISTA = @CD_LISTA ORDER BY NR_ORDEM, VALOR", new { CD_LISTA });
        }

        /// <summary>A ordem pedida no filtro, se é uma das opções; senão a primeira.</summary>
        protected static string ordem(WISEFiltro filtro, List<SelectValue> opcoes)
        {
            // A null filter, or an ordenacao that is not among the option values, falls back to
            // the first option: with options nome and data, data stays data and x gives nome. An
            // empty list throws ArgumentOutOfRangeException.
            return filtro != null && opcoes.Exists(o => o.value == filtro.ordenacao) ? filtro.ordenacao : opcoes[0].value;
        }
    }
}
