using System;

using System.Web.Mvc;
using System.Web.Routing;
using fentera.entity;
using fentera.interfaces;
using fentera.remoting;

namespace fentera.portal.web.Controllers
{
    /// <summary>
    /// Base das telas: a sessão do usuário guardada na sessão ASP.NET, os serviços dessa sessão e a
    /// validação das permissões (ACAO em bits por PERMISSAO, de vw_seg_usuario_permissao).
    /// </summary>
    public class BaseController : Controller
    {
        const string SESSAO = "seg_sessao";
        const string __ANONYMOUS__ = "BFNDFDKJECHDHBMA";
        Objetos objetos;

        protected tb_seg_sessao seg_sessao
        {
            get { return Session == null ? null : Session[SESSAO] as tb_seg_sessao; }
        }

        protected Objetos WISEObjetos
        {
            get
            {
                if (objetos == null || !ReferenceEquals(objetos.sessao, seg_sessao))
                    objetos = new Objetos(seg_sessao);
                return objetos;
            }
        }

        /// <summary>Recusa, com SessaoInvalidaException, quem não tem sessão ou não tem a ação na permissão.</summary>
        protected void ValidaSessao(PERMISSAO permissao, ACAO acao, string metodo = null, object parametros = null)
        {
            _sessaovalida(true, metodo, parametros);
            var p = new vw_seg_usuario_permissao { ID_USUARIO = seg_sessao.ID_USUARIO, ID_PERMISSAO = (long)permissao }.getFirst();
            if (p == null || ((p.NR_ACAO ?? 0) & (long)acao) == 0)
                throw new SessaoInvalidaException("Acesso negado: " + permissao + " / " + acao);
        }

        /// <summary>Diz se há sessão; sem sessão e com lancar, lança SessaoInvalidaException.</summary>
        protected bool _sessaovalida(bool lancar, string metodo = null, object parametros = null)
        {
            if (seg_sessao != null && seg_sessao.CD_LOGIN != __ANONYMOUS__)
                return true;
            if (lancar)
                throw new SessaoInvalidaException();
            return false;
        }

        /// <summary>Abre a sessão do usuário; devolve vazio, ou o motivo de não poder.</summary>
        protected string _login(string usuario, string senha)
        {
            try
            {
                Session[SESSAO] = Create.seg_sessao().login(usuario, senha, Request.UserHostAddress, 0, 0, 0);
                return "";
            }
            catch (Exception ex)
            {
                _logout();
                return ex.Message;
            }
        }

        protected void _logout()
        {
            Session.Remove(SESSAO);
        }

        /// <summary>Encerra a sessão no banco e na sessão ASP.NET.</summary>
        protected void invalida_sessao()
        {
            if (seg_sessao != null)
                Banco.executar("UPDATE tb_seg_sessao SET DH_FIM = NOW() WHERE ID_PASSAPORTE = @ID_PASSAPORTE", new { seg_sessao.ID_PASSAPORTE });
            Session.Abandon();
            _logout();
        }

        /// <summary>Troca a sessão pela do usuário escolhido; devolve vazio, ou o motivo de não poder.</summary>
        protected string _impersonate(string ID_USUARIO)
        {
            try
            {
                tb_seg_usuario u = WISEObjetos.seg_usuario.listar(Convert.ToInt64(ID_USUARIO));
                if (u == null)
                    return "Usuário não encontrado";
                Session[SESSAO] = Create.seg_sessao().login2(u.ID_DOMINIO + "." + u.CD_LOGIN, Request.UserHostAddress, 0, 0, "");
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Sem sessão, entra como o usuário anônimo das páginas do aluno.</summary>
        protected void _login_anonymous()
        {
            if (seg_sessao == null)
                Session[SESSAO] = Create.seg_sessao().login(__ANONYMOUS__, "1", Request.UserHostAddress, 0, 0, 0);
        }

        /// <summary>
        /// Uma ação assíncrona termina numa thread sem o HttpContext da requisição (o ASP.NET do Mono
        /// não o leva adiante): o resultado é executado com ele de volta.
        /// </summary>
        protected override IAsyncResult BeginExecute(RequestContext requestContext, AsyncCallback callback, object state)
        {
            var contexto = System.Web.HttpContext.Current;
            return base.BeginExecute(requestContext, resultado =>
            {
                System.Web.HttpContext.Current = contexto;
                if (callback != null)
                    callback(resultado);
            }, state);
        }

        /// <summary>Sessão inválida volta à entrada com o motivo.</summary>
        protected override void OnException(ExceptionContext filterContext)
        {
            if (filterContext.Exception is SessaoInvalidaException)
            {
                filterContext.Result = RedirectToAction("login", "acesso", new { msg = filterContext.Exception.Message });
                filterContext.ExceptionHandled = true;
            }
        }
    }
}
