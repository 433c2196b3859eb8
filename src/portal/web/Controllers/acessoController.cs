/*
 * Serves the portal's back-office screens: login and logout, impersonating a teacher, and create,
 * list and edit screens for users and their permissions, teachers, classes, students,
 * notifications and their messages, calendar entries, blog posts and events, plus a postal-code
 * lookup. Every action first checks the session, through ValidaSessao with a permission and an
 * action, or through _sessaovalida. It then builds a view model, fills it from WISEObjetos, and
 * renders a view or partial view. List actions copy paginacao and listOrdenacao back from the
 * returned list so the view can page and sort. Save actions call salvar and then render the
 * matching detail action for the saved id. Several list screens store their filters in cookies:
 * the first listing reads them and each filtered refresh writes them.
 */
using fentera.comum;
using fentera.entity;
using fentera.remoting;
using fentera.viewmodels;
using System;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using fentera.interfaces;

namespace fentera.portal.web.Controllers
{
    /// <summary>
    /// Most actions pass ValidaSessao their own name and an anonymous object or model holding their
    /// arguments. They read the logged-in user's ids from the inherited seg_sessao.
    /// </summary>
    public class acessoController : BaseController
    {

        [HttpGet]
        public ActionResult index()
        {
            // Sends the root of the controller to entrar, which chooses between the login page and
            // the main page.
            return RedirectToAction("entrar");
        }

        [HttpGet]
        public ActionResult acesso()
        {
            // acesso and entrar behave the same way. An invalid session gets the login form and a
            // valid one gets the main page with its menu.
            if (!_sessaovalida(false, "acesso"))
                return login();
            else
                return principal();
        }

        [HttpGet]
        public ActionResult entrar()
        {
            if (!_sessaovalida(false, "acesso"))
                return login();
            else
                return principal();
        }

        [AllowAnonymous]
        public ActionResult sessaoinvalida()
        {
            // Always throws, so this action never returns a view. What the user sees depends on
            // how SessaoInvalidaException is handled further up.
            throw new SessaoInvalidaException();
        }

        [AllowAnonymous]
        public ActionResult logout()
        {
            // The session is dropped before the redirect, so entrar finds it invalid and shows the
            // login form.
            invalida_sessao();
            return RedirectToAction("entrar");
        }

        [HttpGet]
        [AllowAnonymous]
        public ActionResult login(string msg = "")
        {
            // Showing the login form also ends any current session, so a user who opens it while
            // logged in is logged out first.
            _logout();
            LoginViewModel model = new LoginViewModel();
            // Lets a caller, such as acesso or entrar with no argument, show a message above the
            // form; the default is an empty string.
            model.DS_MENSAGEM = msg;
            return View("login", model);
        }

        /// <summary>
        /// Efetua o login e redireciona para o sistema caso tudo esteja ok
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult login(fentera.viewmodels.LoginViewModel model)
        {
           
            // The login name sent to _login is the domain and the login joined by a dot, so domain
            // "3" and login "user01" become "3.user01". The reply is JSON with a single msg field
            // carrying whatever _login returns, and the client script decides from that field what
            // to do next.
            return Json(new { msg = _login(model.FL_DOMINIO + "." + model.DS_LOGIN, model.DS_SENHA) }, JsonRequestBehavior.AllowGet);
        }

        private ActionResult principal()
        {
            // Checks the session again with the first argument true; the returned value is not
            // used here.
            _sessaovalida(true, "principal");

            PrincipalViewModel principal = new PrincipalViewModel();
            // The session helper from Create supplies the menu that fits the current session.
            iseg_sessao ic = Create.seg_sessao();

            // The login name, last access text and must-change-password flag come straight from
            // the session object and not from the database.
            principal.DS_LOGIN = seg_sessao.CD_LOGIN;
            principal.DH_ULT_ACESSO_TEXT = seg_sessao.DH_ULT_ACESSO_TEXT;
            principal.FL_TROCASENHA = seg_sessao.FL_TROCARSENHA;

            // The full user record is loaded because its ID_DOMINIO is needed for the menu link
            // below.
            principal.seg_usuario = WISEObjetos.seg_usuario.listar(seg_sessao.ID_USUARIO.Value);
            principal.list_menu = ic.getMenu(seg_sessao);
            // Scans the menu for the entry with ID_MENU 4004 and appends the user's domain to its
            // link as a query string. With DS_LINK "/painel" and domain 7 the link becomes
            // "/painel?idDominio=7". The break stops after the first match, so at most one entry
            // is changed.
            foreach (tb_seg_menu item in principal.list_menu)
            {
                if (item.ID_MENU == 4004)
                {
                    item.DS_LINK +="?idDominio="+principal.seg_usuario.ID_DOMINIO;
                    break;
                }
            }

            return View("principal", principal);
        }


        //IMPERSONATE
        [HttpPost]
        public ActionResult usuario_impersonate()
        {
            // Lists the impersonation candidates: teachers whose ID_SITUACAO is 1.
            ValidaSessao(PERMISSAO.Impersonate, ACAO.Consultar);

            professorViewModel model = new professorViewModel();
            model.listprofessor = WISEObjetos.professor.listar(model.paginacao, model.filtro, new tb_professor() { ID_SITUACAO = 1 });
            // The list returned by listar carries its own paging and ordering state, which
            // replaces the model's so the view pages from what the query actually used.
            model.paginacao = model.listprofessor.paginacao;
            model.listOrdenacao = model.listprofessor.listOrdenacao;
            return View("usuario_impersonate", model);
        }

        [HttpPost]
        public ActionResult usuario_impersonate_listarpartial(professorViewModel model)
        {
            ValidaSessao(PERMISSAO.Impersonate, ACAO.Consultar, "usuario_impersonate", null);
            // The situation filter is forced to 1 after binding, so a refreshed list keeps to the
            // same teachers whatever the form posted.
            model.professor.ID_SITUACAO = 1;

            model.listprofessor = WISEObjetos.professor.listar(model.paginacao, model.filtro, model.professor);
            model.paginacao = model.listprofessor.paginacao;
            model.listOrdenacao = model.listprofessor.listOrdenacao;


            return View("usuario_impersonate_listarpartial", model);
        }

        [HttpPost]
        public ActionResult usuario_impersonate_ir(string ID_USUARIO)
        {
            ValidaSessao(PERMISSAO.Impersonate, ACAO.Consultar);

            // Whatever _impersonate returns goes to the view under "erro", and the view decides
            // what to show from it.
            ViewData["erro"] = _impersonate(ID_USUARIO);
            return View("usuario_impersonate_ir");

        }
        //FIM IMPERSONATE

        // PERMISSAO - USUARIO
        //USUARIO

        #region usuario
        [HttpPost]
        public PartialViewResult usuario_listar()
        {
            // Clearing ModelState makes the helpers render the values set below instead of any
            // values posted with the request.
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Consultar);

            usuarioViewModel model = new usuarioViewModel();

            // The search is limited to the session's domain, ID_PAR and client, so a list starts
            // with the users the logged-in user belongs with.
            model.seg_usuario = new tb_seg_usuario() { 
                ID_DOMINIO = seg_sessao.ID_DOMINIO,
                ID_PAR = seg_sessao.ID_PAR, 
                ID_CLIENTE = seg_sessao.ID_CLIENTE
            };
            // A name typed in an earlier search is restored from its cookie.
            if (Request.Cookies["usuario_listar.DS_NOME"] != null)
                model.seg_usuario.DS_NOME = Request.Cookies["usuario_listar.DS_NOME"].Value;

            model.listseg_usuario = WISEObjetos.seg_usuario.listar(model.paginacao, model.filtro, model.seg_usuario);
            model.paginacao = model.listseg_usuario.paginacao;
            model.listOrdenacao = model.listseg_usuario.listOrdenacao;
            model.listSituacao = WISEObjetos.seg_usuario.selectlistUsuarioSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });
            model.seg_usuario.ID_SITUACAO = 0;

            return PartialView("usuario_listar", model);
        }
        [HttpPost]
        public PartialViewResult usuario_listarpartial(usuarioViewModel model)
        {
            // Besides the permission check, this call receives the posted model under the action's
            // name.
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Consultar, "usuario_listarpartial", model);


            // Keeps the name cookie in step with the posted filter, using the same rules as
            // atualizaCookie. A new non-blank name creates the cookie. A blank name expires an
            // existing cookie by dating it yesterday. Any other name overwrites the cookie's
            // value.
            if (Request.Cookies["usuario_listar.DS_NOME"] == null)
            {
                if (!String.IsNullOrWhiteSpace(model.seg_usuario.DS_NOME))
                    Response.Cookies.Add(new HttpCookie("usuario_listar.DS_NOME", model.seg_usuario.DS_NOME));
            }
            else
            {
                if (string.IsNullOrWhiteSpace(model.seg_usuario.DS_NOME))
                    Response.Cookies["usuario_listar.DS_NOME"].Expires = DateTime.Now.AddDays(-1d);
                else
                    Response.Cookies["usuario_listar.DS_NOME"].Value = model.seg_usuario.DS_NOME;
            }

            // The scope ids are overwritten from the session after binding, so the list stays
            // within the session's domain, ID_PAR and client whatever the form posted.
            model.seg_usuario.ID_DOMINIO = seg_sessao.ID_DOMINIO;
            model.seg_usuario.ID_PAR = seg_sessao.ID_PAR;
            model.seg_usuario.ID_CLIENTE = seg_sessao.ID_CLIENTE;

            model.listseg_usuario = WISEObjetos.seg_usuario.listar(model.paginacao, model.filtro, model.seg_usuario);
            model.paginacao = model.listseg_usuario.paginacao;
            model.listOrdenacao = model.listseg_usuario.listOrdenacao;
            return PartialView("usuario_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult usuario_detalhe(long? ID_USUARIO, long? ID_PAR = null, long? ID_CLIENTE = null, long? ID_LOJA = null)
        {
            ModelState.Clear();
            // The permission needed depends on the id: with no ID_USUARIO the screen opens a new
            // user and needs Incluir, otherwise it shows an existing one and needs Consultar.
            ValidaSessao(PERMISSAO.Controle_Usuario, (!ID_USUARIO.HasValue ? ACAO.Incluir : ACAO.Consultar), "usuario_detalhe", new { ID_USUARIO, ID_PAR, ID_CLIENTE, ID_LOJA});

            usuarioViewModel model = new usuarioViewModel();
            if (!ID_USUARIO.HasValue)
            {
                // Both flags are true for a new record so the view opens in edit mode. The new
                // user is tied to the ID_PAR, client and store passed in and starts active.
                model.FL_INC = model.FL_ALT = true;
                model.seg_usuario = new tb_seg_usuario();
                model.seg_usuario.ID_PAR = ID_PAR;
                model.seg_usuario.ID_CLIENTE = ID_CLIENTE;
                model.seg_usuario.ID_LOJA = ID_LOJA;
                model.seg_usuario.FL_ATIVO = true;

            }
            else
            {
                // An existing user is shown with the permission rows loaded for that user.
                model.seg_usuario =  WISEObjetos.seg_usuario.listar(ID_USUARIO.Value);
                model.listseg_usuario_permissao = WISEObjetos.seg_usuario_permissao.listar(ID_USUARIO.Value);
            }
            // The domain always comes from the session, for new and existing users alike.
            model.seg_usuario.ID_DOMINIO = seg_sessao.ID_DOMINIO;

            model.listSituacao = WISEObjetos.seg_usuario.selectlistUsuarioSituacao();
            return PartialView("usuario_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult usuario_salvar(fentera.entity.tb_seg_usuario seg_usuario)
        {
            // GetCurrentMethod().Name gives "usuario_salvar" here, the same string the other
            // actions write out by hand. A user without ID_USUARIO is checked against Incluir and
            // one with it against Alterar.
            ValidaSessao(PERMISSAO.Controle_Usuario, (!seg_usuario.ID_USUARIO.HasValue ? ACAO.Incluir : ACAO.Alterar), System.Reflection.MethodBase.GetCurrentMethod().Name, seg_usuario);

            // For a new user the id comes from what salvar returns. For an existing one the posted
            // id wins, so updating user 8 redisplays user 8 whatever salvar returns.
            long res = WISEObjetos.seg_usuario.salvar(seg_usuario);
            if (seg_usuario.ID_USUARIO.HasValue)
                res = seg_usuario.ID_USUARIO.Value;

            return usuario_detalhe(res);
        }

        [HttpPost]
        public PartialViewResult usuariopermissao_detalhe(long ID_USUARIO, long ID_PERMISSAO)
        {
            ModelState.Clear();

            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Consultar, "usuariopermissao_detalhe", new { ID_USUARIO, ID_PERMISSAO });

            usuarioViewModel model = new usuarioViewModel();
            // Loads the single permission row for this user and permission pair.
            model.seg_usuario_permissao = WISEObjetos.seg_usuario_permissao.listar(ID_USUARIO, ID_PERMISSAO);
            return PartialView("usuariopermissao_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult usuariopermissao_salvar(fentera.entity.vw_seg_usuario_permissao seg_usuario_permissao)
        {
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Alterar, "usuariopermissao_salvar", seg_usuario_permissao);

            // After the save the user's detail screen is shown again, with its refreshed
            // permission list.
            WISEObjetos.seg_usuario_permissao.salvar(seg_usuario_permissao);
            return usuario_detalhe(seg_usuario_permissao.ID_USUARIO.Value);
        }

        [HttpPost]
        public PartialViewResult usuario_trocarsenha()
        {
            ModelState.Clear();
            // Only a valid session is needed here, not Controle_Usuario, because the record shown
            // is always the logged-in user's own.
            _sessaovalida(true);
            usuarioViewModel model = new usuarioViewModel();
            model.seg_usuario = WISEObjetos.seg_usuario.listar(seg_sessao.ID_USUARIO.Value);
            return PartialView("usuario_trocarsenha", model);
        }

        [HttpPost]
        public PartialViewResult usuario_trocarsenhasalvar(usuarioViewModel model)
        {
            ModelState.Clear();
            _sessaovalida(true, "usuario_trocarsenhasalvar", model);
            // The user id comes from the session and not from the form, so this call only changes
            // the logged-in user's password. It needs the current and new passwords from the
            // model.
            WISEObjetos.seg_usuario.trocarsenha(seg_sessao.ID_USUARIO.Value, model.DS_ATUAL, model.DS_NOVA);
            // Returns the blank view from the acesso folder once the change has gone through.
            return PartialView("../acesso/branco", model);
        }

        [HttpPost]
        public PartialViewResult usuario_resetarsenha(long ID_USUARIO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Alterar, "usuario_resetarsenha", new { ID_USUARIO });

            // Resets the password and redisplays the same user's detail.
            WISEObjetos.seg_usuario.resetarsenha(ID_USUARIO);
            return usuario_detalhe(ID_USUARIO);

        }

        [HttpPost]
        public PartialViewResult usuario_enviarsenha(uint ID_USUARIO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Alterar, "usuario_enviarsenha", new { ID_USUARIO });

            // The second argument, 1, is passed to enviarsenha as it stands. The uint id widens to
            // long when it is passed to usuario_detalhe.
            WISEObjetos.seg_usuario.enviarsenha(ID_USUARIO, 1);
            
            return usuario_detalhe(ID_USUARIO);

        }

        #endregion

        #region Professor
        [HttpPost]
        public PartialViewResult professor_listar()
        {
            ModelState.Clear();
            // Teacher screens use the Cadastro permission; their permission sub-screens below use
            // Controle_Usuario.
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            professorViewModel model = new professorViewModel();
            model.professor = new tb_professor() ;

            model.professor.ID_SITUACAO = 0;
            model.listprofessor = WISEObjetos.professor.listar(model.paginacao, model.filtro, model.professor);
            model.paginacao = model.listprofessor.paginacao;
            model.listOrdenacao = model.listprofessor.listOrdenacao;
            model.listSituacao = WISEObjetos.professor.selectlistSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });

            return PartialView("professor_listar", model);
        }

        [HttpPost]
        public PartialViewResult professor_listarpartial(professorViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "professor_listarpartial", model);

            // Filters with the posted teacher fields as they are, with no cookies and no scope
            // from the session.
            model.listprofessor = WISEObjetos.professor.listar(model.paginacao, model.filtro, model.professor);
            model.paginacao = model.listprofessor.paginacao;
            model.listOrdenacao = model.listprofessor.listOrdenacao;
            return PartialView("professor_listarpartial", model);
        }
        
        [HttpPost]
        public PartialViewResult professor_detalhe(long? ID_PROFESSOR)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "professor_detalhe", new { ID_PROFESSOR });

            professorViewModel model = new professorViewModel();
            if (!ID_PROFESSOR.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                model.professor = new tb_professor();
            }
            else
            {
                model.professor = WISEObjetos.professor.listar(ID_PROFESSOR.Value);
                // Permissions are only loaded when the teacher has a linked user, since they
                // belong to that user's id.
                if (model.professor.ID_USUARIO.HasValue)
                    model.listseg_usuario_permissao = WISEObjetos.seg_usuario_permissao.listar(model.professor.ID_USUARIO.Value);
            }

            model.listSituacao = WISEObjetos.professor.selectlistSituacao();
            return PartialView("professor_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult professor_salvar(fentera.entity.tb_professor professor)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!professor.ID_PROFESSOR.HasValue ? ACAO.Incluir : ACAO.Alterar), "professor_salvar", professor);

            // The id of the new or existing teacher is picked the same way as in usuario_salvar.
            long res = WISEObjetos.professor.salvar(professor);
            if (professor.ID_PROFESSOR.HasValue)
                res = professor.ID_PROFESSOR.Value;
            return professor_detalhe(res);
        }

        [HttpPost]
        public PartialViewResult professor_registrar(long? ID_PROFESSOR)
        {

            ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "professor_registrar", new { ID_PROFESSOR });
            
            // registrar takes an int, so the id is narrowed from long before the call; the detail
            // is then shown for the same id.
            WISEObjetos.professor.registrar((int)ID_PROFESSOR);
            return professor_detalhe(ID_PROFESSOR);
        }

        [HttpPost]
        public PartialViewResult professorpermissao_detalhe(long? ID_PROFESSOR, long ID_USUARIO, long ID_PERMISSAO)
        {
            ModelState.Clear();

            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Consultar, "professorpermissao_detalhe", new { ID_PROFESSOR, ID_USUARIO, ID_PERMISSAO });

            professorViewModel model = new professorViewModel();
            // Loads both the permission row of the teacher's linked user and the teacher, so the
            // partial can show and post both.
            model.seg_usuario_permissao = WISEObjetos.seg_usuario_permissao.listar(ID_USUARIO, ID_PERMISSAO);
            model.professor = WISEObjetos.professor.listar((int)ID_PROFESSOR);
            return PartialView("professorpermissao_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult professorpermissao_salvar(professorViewModel model)
        {
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Alterar, "professorpermissao_salvar", model);

            // Saves the permission row and returns to the teacher's detail, using the teacher id
            // posted with the model.
            WISEObjetos.seg_usuario_permissao.salvar(model.seg_usuario_permissao);
            return professor_detalhe(model.professor.ID_PROFESSOR.Value);
        }
       
        [HttpPost]
        public PartialViewResult professor_resetarsenha(long ID_PROFESSOR, long ID_USUARIO)
        {
            ModelState.Clear();
            // Only the user id is passed to the check. The teacher id is used only to pick which
            // detail screen to show afterwards.
            ValidaSessao(PERMISSAO.Controle_Usuario, ACAO.Alterar, "professor_resetarsenha", new { ID_USUARIO });

            // Resets the password of the teacher's linked user.
            WISEObjetos.seg_usuario.resetarsenha(ID_USUARIO);
            return professor_detalhe(ID_PROFESSOR);

        }

        #endregion

        #region Turma

        [HttpPost]
        public PartialViewResult turma_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            turmaViewModel model = new turmaViewModel();
            model.turma = new tb_turma();
            // The first class listing filters on STATUS "N".
            model.turma.STATUS = "N";

            model.listturma = WISEObjetos.turma.listar(model.paginacao, model.filtro, model.turma);
            model.paginacao = model.listturma.paginacao;
            model.listOrdenacao = model.listturma.listOrdenacao;
            model.listSituacao = WISEObjetos.turma.selectlistSituacao();

            return PartialView("turma_listar", model);
        }

        [HttpPost]
        public PartialViewResult turma_listarpartial(turmaViewModel model)
        {
            ModelState.Clear();
            // Unlike the other refreshes, this one clears ModelState so the partial renders the
            // model values.
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "turma_listarpartial", model);


            model.listturma = WISEObjetos.turma.listar(model.paginacao, model.filtro, model.turma);
            model.paginacao = model.listturma.paginacao;
            model.listOrdenacao = model.listturma.listOrdenacao;
            return PartialView("turma_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult turma_alunos_listar(long ACCESS_TURMA)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);

            turmaViewModel model = new turmaViewModel();
            model.turma = new tb_turma() { STATUS = "N" };

            // Lists the students of one class by ACCESS_TURMA, with null paging and filter. The
            // class model is set to STATUS "N" so the view has a class object to read.
            model.listaluno = WISEObjetos.aluno.listar(null, null, new tb_aluno() { ACCESS_TURMA= ACCESS_TURMA});
            model.paginacao = model.listaluno.paginacao;
            model.listOrdenacao = model.listaluno.listOrdenacao;

            return PartialView("turma_alunos_listar", model);
        }

        #endregion

        #region Aluno

        [HttpPost]
        public PartialViewResult aluno_listar()
        {
            ModelState.Clear();

            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);

            alunoViewModel model = new alunoViewModel();
            model.aluno = new tb_aluno();

            // Restores the student filters from their cookies. The empty catch means a failure,
            // such as an ID_SITUACAO cookie getInt64 cannot read, stops restoring at that field
            // and the listing still runs with the fields set so far.
            try
            {
                if (Request.Cookies["aluno_listar.DS_NOME"] != null)
                    model.aluno.DS_NOME = Request.Cookies["aluno_listar.DS_NOME"].Value;
                if (Request.Cookies["aluno_listar.CD_MATRICULA"] != null)
                    model.aluno.CD_MATRICULA = Request.Cookies["aluno_listar.CD_MATRICULA"].Value;
                if (Request.Cookies["aluno_listar.DESCRICAO_TURMA"] != null)
                    model.aluno.DESCRICAO_TURMA = Request.Cookies["aluno_listar.DESCRICAO_TURMA"].Value;
                else
                    model.aluno.DESCRICAO_TURMA = "";
                if (Request.Cookies["aluno_listar.ID_SITUACAO"] != null)
                    model.aluno.ID_SITUACAO = FormataDados.getInt64(Request.Cookies["aluno_listar.ID_SITUACAO"].Value);
                else
                    model.aluno.ID_SITUACAO = 0;
            }
            catch { }

            model.listaluno = WISEObjetos.aluno.listar(model.paginacao, model.filtro, model.aluno);
            model.paginacao = model.listaluno.paginacao;
            model.listOrdenacao = model.listaluno.listOrdenacao;

            model.listSituacao = WISEObjetos.aluno.selectlistSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });

            return PartialView("aluno_listar", model);
        }

        /// <summary>
        /// Creates, updates or expires a filter cookie from any value, using the value's ToString
        /// text. A null argument, including an empty nullable boxed as null, counts as blank. For
        /// example, ID_SITUACAO 3 stores "3" and a null ID_SITUACAO expires an existing cookie.
        /// With no cookie and a blank value nothing is written, and an expired cookie is dated
        /// yesterday so the browser drops it.
        /// </summary>
        protected void atualizaCookie(string nome, object objvalor)
        {
            string valor = (objvalor == null ? null : objvalor.ToString());
            if (Request.Cookies[nome] == null)
            {
                if (!String.IsNullOrWhiteSpace(valor))
                    Response.Cookies.Add(new HttpCookie(nome, valor));
            }
            else
            {
                if (string.IsNullOrWhiteSpace(valor))
                    Response.Cookies[nome].Expires = DateTime.Now.AddDays(-1d);
                else
                    Response.Cookies[nome].Value = valor;
            }
    
    }

        [HttpPost]
        public PartialViewResult aluno_listarpartial(alunoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "aluno_listarpartial", model);

            // Each filter field is saved so the next aluno_listar reopens with the same search.
            atualizaCookie("aluno_listar.DS_NOME", model.aluno.DS_NOME);
            atualizaCookie("aluno_listar.CD_MATRICULA", model.aluno.CD_MATRICULA);
            atualizaCookie("aluno_listar.DESCRICAO_TURMA", model.aluno.DESCRICAO_TURMA);
            atualizaCookie("aluno_listar.ID_SITUACAO", model.aluno.ID_SITUACAO);

            model.listaluno = WISEObjetos.aluno.listar(model.paginacao, model.filtro, model.aluno);
            model.paginacao = model.listaluno.paginacao;
            model.listOrdenacao = model.listaluno.listOrdenacao;
            return PartialView("aluno_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult aluno_detalhe(long? ID_ALUNO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "aluno_detalhe", new { ID_ALUNO });

            alunoViewModel model = new alunoViewModel();
            if (!ID_ALUNO.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                model.aluno = new tb_aluno();
            }
            else
            {
                model.aluno = WISEObjetos.aluno.listar(ID_ALUNO.Value);
            }

            model.listSituacao = WISEObjetos.aluno.selectlistSituacao();
            // Both the situation and the course lists are filled for the form, for new and
            // existing students alike.
            model.listCurso = WISEObjetos.aluno.selectlistCurso();
            return PartialView("aluno_detalhe", model);
        }

        #endregion
        [HttpPost]
        public PartialViewResult aluno_salvar(fentera.entity.tb_aluno aluno)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!aluno.ID_ALUNO.HasValue ? ACAO.Incluir : ACAO.Alterar), "aluno_salvar", aluno);

            // The id of the new or existing student is chosen as in the other save actions, then
            // its detail is shown.
            long res = WISEObjetos.aluno.salvar(aluno);
            if (aluno.ID_ALUNO.HasValue)
                res = aluno.ID_ALUNO.Value;
            return aluno_detalhe(res);
        }

        #region Notificação

        [HttpPost]
        public PartialViewResult notificacao_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            notificacaoViewModel model = new notificacaoViewModel();
            model.notificacao = new tb_notificacao();

            model.listnotificacao = WISEObjetos.notificacao.listar(null, null, null);
            model.paginacao = model.listnotificacao.paginacao;
            model.listOrdenacao = model.listnotificacao.listOrdenacao;
            model.listSituacao = WISEObjetos.notificacao.selectlistSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });
            model.notificacao.ID_SITUACAO = 0;

            return PartialView("notificacao_listar", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_listarpartial(notificacaoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_listarpartial", model);

            // Filters with the posted notification fields.
            model.listnotificacao = WISEObjetos.notificacao.listar(model.paginacao, model.filtro, model.notificacao);
            model.paginacao = model.listnotificacao.paginacao;
            model.listOrdenacao = model.listnotificacao.listOrdenacao;
            return PartialView("notificacao_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_relatorio()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);

            notificacaoViewModel model = new notificacaoViewModel();

            // The report screen takes its rows from notifica_relatorio.listar with no arguments.
            model.listnotifica_relatorio = WISEObjetos.notifica_relatorio.listar();

            return PartialView("notificacao_relatorio", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_relatoriopartial(notificacaoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_relatoriopartial", model);

            // Refreshes listnotificacao from the posted filter and paging.
            model.listnotificacao = WISEObjetos.notificacao.listar(model.paginacao, model.filtro, model.notificacao);
            model.paginacao = model.listnotificacao.paginacao;
            model.listOrdenacao = model.listnotificacao.listOrdenacao;
            return PartialView("notificacao_relatoriopartial", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_relatorio_detalhe(long id)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);

            notificacaoViewModel model = new notificacaoViewModel();

            // Loads the detail rows for one report entry by the id posted.
            model.listnotifica_relatorio = WISEObjetos.notifica_relatorio.listarDetalhe(id);

            return PartialView("notificacao_relatorio_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_detalhe(long? ID_NOTIFICACAO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_detalhe", new { ID_NOTIFICACAO });

            notificacaoViewModel model = new notificacaoViewModel();
            if (!ID_NOTIFICACAO.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                model.notificacao = new tb_notificacao();
            }
            else
            {
                model.notificacao = WISEObjetos.notificacao.listar(ID_NOTIFICACAO.Value);
                // An existing notification is shown with its actions, found by filtering on its id
                // with no paging.
                model.listnotificacao_acao = WISEObjetos.notificacao_acao.listar(null,null, new tb_notificacao_acao() { ID_NOTIFICACAO = ID_NOTIFICACAO});
            }

            return PartialView("notificacao_detalhe", model);
        }

        /// <summary>
        /// ValidateInput(false) lets ASP.NET accept markup in the posted fields instead of
        /// rejecting the request. The save result picks the id as in the other save actions.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult notificacao_salvar(fentera.entity.tb_notificacao notificacao)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!notificacao.ID_NOTIFICACAO.HasValue ? ACAO.Incluir : ACAO.Alterar), "notificacao_salvar", notificacao);

            long res = WISEObjetos.notificacao.salvar(notificacao);
            if (notificacao.ID_NOTIFICACAO.HasValue)
                res = notificacao.ID_NOTIFICACAO.Value;
            return notificacao_detalhe(res);
        }

        [HttpPost]
        public PartialViewResult notificacao_acao_detalhe(long ID_NOTIFICACAO, long? ID_ACAO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_acao_detalhe", new { ID_NOTIFICACAO, ID_ACAO });

            notificacaoViewModel model = new notificacaoViewModel();
            if (!ID_ACAO.HasValue)
            {
                // A new action is tied to its notification from the start, so saving it attaches
                // it to that notification.
                model.notificacao_acao = new tb_notificacao_acao() { ID_NOTIFICACAO = ID_NOTIFICACAO };
            }
            else
            {
                model.notificacao_acao = WISEObjetos.notificacao_acao.listar(ID_ACAO.Value);
            }

            // Action types and icons are loaded for the form's dropdowns in both branches.
            model.listTipoAcao = WISEObjetos.notificacao_acao.selectlistTipoAcao();
            model.listIcone = WISEObjetos.notificacao_acao.selectlistIcone();
            return PartialView("notificacao_acao_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_acao_salvar(fentera.entity.tb_notificacao_acao notificacao_acao)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!notificacao_acao.ID_ACAO.HasValue ? ACAO.Incluir : ACAO.Alterar), "notificacao_acao_salvar", notificacao_acao);

            // After the save the parent notification's detail is shown again, with its refreshed
            // action list.
            WISEObjetos.notificacao_acao.salvar(notificacao_acao);
            return notificacao_detalhe(notificacao_acao.ID_NOTIFICACAO);
        }

        [HttpPost]
        public PartialViewResult notificacao_enviar(long ID_NOTIFICACAO, long TIPO)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_enviar", new { ID_NOTIFICACAO, TIPO });

            notificacaoViewModel model = new notificacaoViewModel();
            model.notificacao = new tb_notificacao() { ID_NOTIFICACAO = ID_NOTIFICACAO };
            model.aluno = new tb_aluno() {
                ID_SITUACAO = 0,
                FL_TIPOMATRICULA = 99,
                ACCESS_TURMA = 0,
                DESCRICAO_NIVEL = ""
            };

            // TIPO 1 opens the per-student form with class and enrollment type lists. Any other
            // TIPO opens the per-class form, whose idiom, level and class lists come from
            // selectlistAccess.
            if (TIPO == 1)
            {
                model.listTurma = WISEObjetos.aluno.selectlistTurma();
                model.listTurma.Add(new SelectValue { value = "0", text = "(todos)" });
                model.listTipoMatricula = WISEObjetos.aluno.selectlistTipoMatricula();
                model.listTipoMatricula.Add(new SelectValue { value = "99", text = "(todos)" });
                return PartialView("notificacao_enviar", model);
            }
            else {
                model.listIdioma = WISEObjetos.aluno.selectlistAccess("IDIOMA");
                model.listNivel = WISEObjetos.aluno.selectlistAccess("NIVEL");
                model.listTurma = WISEObjetos.aluno.selectlistAccess("TURMA");
                return PartialView("notificacao_enviarporturma", model);
  
            }
        }

        [HttpPost]
        public PartialViewResult notificacao_enviar_listarpartial(notificacaoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notificacao_enviar_listarpartial", model);

            // The birthday-style day and month range is only read when dia1 is not blank, and the
            // raw values come straight from the request rather than the bound model.
            // Convert.ToUInt32 turns a missing value into 0 and throws on text or a negative
            // number, which becomes the "inválida" message. For example, dia1 "5" with no mes1
            // parses to 0 and then fails the month range check.
            if (!string.IsNullOrWhiteSpace(Request["dia1"]))
            {
                try
                {
                    model.aluno.dia1 = Convert.ToUInt32(Request["dia1"]);
                    model.aluno.mes1 = Convert.ToUInt32(Request["mes1"]);
                }
                catch
                {
                    throw new Exception("Data inicial [" + Request["dia1"] + " / " + Request["mes1"] + "] inválida.");
                }
                // Each part is checked only against its own range, 1 to 31 for days and 1 to 12
                // for months, and the error quotes the raw text that was sent.
                if ((model.aluno.dia1 < 1) || (model.aluno.dia1 > 31))
                    throw new Exception("Dia inicial [" + Request["dia1"] + "] inválido.");
                if ((model.aluno.mes1 < 1) || (model.aluno.mes1 > 12))
                    throw new Exception("Mes inicial [" + Request["mes1"] + "] inválido.");
                try
                {
                    model.aluno.dia2 = Convert.ToUInt32(Request["dia2"]);
                    model.aluno.mes2 = Convert.ToUInt32(Request["mes2"]);
                }
                catch
                {
                    throw new Exception("Data final [" + Request["dia2"] + " / " + Request["mes2"] + "] inválida.");
                }
                if ((model.aluno.dia2 < 1) || (model.aluno.dia2 > 31))
                    throw new Exception("Dia final [" + Request["dia2"] + "] inválido.");
                if ((model.aluno.mes2 < 1) || (model.aluno.mes2 > 12))
                    throw new Exception("Mes final [" + Request["mes2"] + "] inválido.");

            }
            // Only students with ID_SITUACAO 1 are listed as recipients, whatever the form sent,
            // and without paging so every match appears.
            model.aluno.ID_SITUACAO = 1;
            model.listaluno = WISEObjetos.aluno.listar(null, null, model.aluno);
            

            return PartialView("notificacao_enviar_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult notificacao_enviar_salvar(long ID_NOTIFICACAO, string IDS_ALUNO, DateTime DH_ENVIO)
        {
            // Sending needs the Encaminhar action. IDS_ALUNO and DH_ENVIO are passed to enviar as
            // they are, and the notification's detail is shown afterwards.
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Encaminhar, "notificacao_enviar_salvar", new { ID_NOTIFICACAO, IDS_ALUNO, DH_ENVIO });

            WISEObjetos.notificacao.enviar(ID_NOTIFICACAO, IDS_ALUNO, DH_ENVIO);

            return notificacao_detalhe(ID_NOTIFICACAO);
        }

        [HttpPost]
        public PartialViewResult notificacao_enviarporturma_salvar(long ID_NOTIFICACAO, string IDS_TURMA, DateTime DH_ENVIO)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Encaminhar, "notificacao_enviarporturma_salvar", new { ID_NOTIFICACAO, IDS_TURMA, DH_ENVIO });

            // Same as sending per student, but with class ids going to enviar_porturma.
            WISEObjetos.notificacao.enviar_porturma(ID_NOTIFICACAO, IDS_TURMA, DH_ENVIO);

            return notificacao_detalhe(ID_NOTIFICACAO);
        }
        

        #endregion

        #region Notificação Msg

        [HttpPost]
        public PartialViewResult notifica_msg_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            notificacaoViewModel model = new notificacaoViewModel();
            model.notifica_msg = new tb_notifica_msg();

            // Restores the name and notification filters from their cookies before the first
            // listing.
            if (Request.Cookies["notifica_msg_listar.DS_NOME"] != null)
                model.notifica_msg.DS_NOME = Request.Cookies["notifica_msg_listar.DS_NOME"].Value;
            if (Request.Cookies["notifica_msg_listar.ID_NOTIFICACAO"] != null)
                model.notifica_msg.ID_NOTIFICACAO = FormataDados.getInt64(Request.Cookies["notifica_msg_listar.ID_NOTIFICACAO"].Value);


            model.listnotifica_msg = WISEObjetos.notifica_msg.listar(model.paginacao, model.filtro, model.notifica_msg);
            model.paginacao = model.listnotifica_msg.paginacao;
            model.listOrdenacao = model.listnotifica_msg.listOrdenacao;
            model.selectlistNotificacao= new WISESelect();
            model.selectlistNotificacao.Add(new SelectValue { value = "0", text = "(todos)" });

            return PartialView("notifica_msg_listar", model);
        }

        [HttpPost]
        public PartialViewResult notifica_msg_listarpartial(notificacaoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notifica_msg_listarpartial", model);

            // Only the DS_NOME cookie is updated here, with the same create, expire or overwrite
            // rules as atualizaCookie.
            if (Request.Cookies["notifica_msg_listar.DS_NOME"] == null)
            {
                if (!String.IsNullOrWhiteSpace(model.notifica_msg.DS_NOME))
                    Response.Cookies.Add(new HttpCookie("notifica_msg_listar.DS_NOME", model.notifica_msg.DS_NOME));
            }
            else
            {
                if (string.IsNullOrWhiteSpace(model.notifica_msg.DS_NOME))
                    Response.Cookies["notifica_msg_listar.DS_NOME"].Expires = DateTime.Now.AddDays(-1d);
                else
                    Response.Cookies["notifica_msg_listar.DS_NOME"].Value = model.notifica_msg.DS_NOME;
            }

            model.listnotifica_msg = WISEObjetos.notifica_msg.listar(model.paginacao, model.filtro, model.notifica_msg);
            model.paginacao = model.listnotifica_msg.paginacao;
            model.listOrdenacao = model.listnotifica_msg.listOrdenacao;
            return PartialView("notifica_msg_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult notifica_msg_detalhe(long ID_ALUNO, long ID_NOTIFICACAO, long? ID_MENSAGEM)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "notifica_msg_detalhe", new { ID_ALUNO, ID_NOTIFICACAO, ID_MENSAGEM });

            notificacaoViewModel model = new notificacaoViewModel();
            if (!ID_MENSAGEM.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                // A new message is tied to the student and notification passed in.
                model.notifica_msg = new tb_notifica_msg() { ID_ALUNO = ID_ALUNO, ID_NOTIFICACAO = ID_NOTIFICACAO};
            }
            else
            {
                model.notifica_msg = WISEObjetos.notifica_msg.listar(ID_MENSAGEM.Value);
            }

            return PartialView("notifica_msg_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult notifica_msg_salvar(fentera.entity.tb_notifica_msg notifica_msg)
        {
            // The permission needed depends on the id: a message with no ID_MENSAGEM needs Incluir
            // and one with it needs Alterar.
            ValidaSessao(PERMISSAO.Cadastro, (!notifica_msg.ID_MENSAGEM.HasValue ? ACAO.Incluir : ACAO.Alterar), "notifica_msg_salvar", notifica_msg);
            notifica_msg.FL_USUARIO = 0; //master
            long res = WISEObjetos.notifica_msg.salvar(notifica_msg);
            if (notifica_msg.ID_MENSAGEM.HasValue)
                res = notifica_msg.ID_MENSAGEM.Value;
            // Redisplays the message using the student and notification ids posted with it, so
            // both must be present in the form.
            return notifica_msg_detalhe(notifica_msg.ID_ALUNO.Value, notifica_msg.ID_NOTIFICACAO.Value, res);
        }

        #endregion

        #region calendario

        [HttpPost]
        public PartialViewResult calendario_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            calendarioViewModel model = new calendarioViewModel();
            model.calendario = new tb_calendario();
            // The filter is created here before the cookies are read, so the date range restored
            // below has somewhere to go.
            model.filtro = new WISEFiltro();

            // Five cookies are restored: the start and end dates, situation, type and student.
            if (Request.Cookies["calendario_listar.dt_ini"] != null)
                model.filtro.dt_ini = Request.Cookies["calendario_listar.dt_ini"].Value;
            if (Request.Cookies["calendario_listar.dt_fim"] != null)
                model.filtro.dt_fim = Request.Cookies["calendario_listar.dt_fim"].Value;
            if (Request.Cookies["calendario_listar.ID_SITUACAO"] != null)
                model.calendario.ID_SITUACAO = FormataDados.getInt64(Request.Cookies["calendario_listar.ID_SITUACAO"].Value);
            if (Request.Cookies["calendario_listar.CD_TIPO"] != null)
                model.calendario.CD_TIPO = FormataDados.getInt64(Request.Cookies["calendario_listar.CD_TIPO"].Value);
            if (Request.Cookies["calendario_listar.ID_ALUNO"] != null)
                model.calendario.ID_ALUNO = FormataDados.getInt64(Request.Cookies["calendario_listar.ID_ALUNO"].Value);

            model.listcalendario = WISEObjetos.calendario.listar(model.paginacao, model.filtro, model.calendario);
            model.paginacao = model.listcalendario.paginacao;
            model.listOrdenacao = model.listcalendario.listOrdenacao;
            model.listSituacao = WISEObjetos.calendario.selectlistSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });
            model.calendario.ID_SITUACAO = model.calendario.ID_SITUACAO ?? 0;
            model.listTipo = WISEObjetos.calendario.selectlistTipo();
            model.listTipo.Add(new SelectValue { value = "0", text = "(todos)" });
            model.calendario.CD_TIPO = model.calendario.CD_TIPO ?? 0;


            return PartialView("calendario_listar", model);
        }

        [HttpPost]
        public PartialViewResult calendario_listarpartial(calendarioViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "calendario_listarpartial", model);

            // All five filter fields are written back through atualizaCookie, so blank ones expire
            // their cookies.
            atualizaCookie("calendario_listar.dt_ini", model.filtro.dt_ini);
            atualizaCookie("calendario_listar.dt_fim", model.filtro.dt_fim);
            atualizaCookie("calendario_listar.ID_SITUACAO", model.calendario.ID_SITUACAO);
            atualizaCookie("calendario_listar.CD_TIPO", model.calendario.CD_TIPO);
            atualizaCookie("calendario_listar.ID_ALUNO", model.calendario.ID_ALUNO);

            model.listcalendario = WISEObjetos.calendario.listar(model.paginacao, model.filtro, model.calendario);
            model.paginacao = model.listcalendario.paginacao;
            model.listOrdenacao = model.listcalendario.listOrdenacao;
            return PartialView("calendario_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult calendario_detalhe(long? ID_CALENDARIO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "calendario_detalhe", new { ID_CALENDARIO });

            calendarioViewModel model = new calendarioViewModel();
            if (!ID_CALENDARIO.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                model.calendario = new tb_calendario();
                // A new calendar entry starts with type 1.
                model.calendario.CD_TIPO = 1;
            }
            else
            {
                model.calendario = WISEObjetos.calendario.listar(ID_CALENDARIO.Value);
            }

            model.listSituacao = WISEObjetos.calendario.selectlistSituacao();
            model.listTipo = WISEObjetos.calendario.selectlistTipo();

            return PartialView("calendario_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult calendario_salvar(fentera.entity.tb_calendario calendario)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!calendario.ID_CALENDARIO.HasValue ? ACAO.Incluir : ACAO.Alterar), "calendario_salvar", calendario);

            // Missing values get defaults before saving: type 1 and student 0.
            if (!calendario.CD_TIPO.HasValue)
                calendario.CD_TIPO = 1;

            if (!calendario.ID_ALUNO.HasValue)
                calendario.ID_ALUNO = 0;
            long res = WISEObjetos.calendario.salvar(calendario);
            if (calendario.ID_CALENDARIO.HasValue)
                res = calendario.ID_CALENDARIO.Value;
            return calendario_detalhe(res);
        }

        #endregion calendario

        #region Blog

        [HttpPost]
        public PartialViewResult blog_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            blogViewModel model = new blogViewModel();
            model.blog = new tb_blog();

            // The first blog listing passes null paging, filter and entity, like
            // notificacao_listar.
            model.listblog = WISEObjetos.blog.listar(null, null, null);
            model.paginacao = model.listblog.paginacao;
            model.listOrdenacao = model.listblog.listOrdenacao;

            return PartialView("blog_listar", model);
        }

        [HttpPost]
        public PartialViewResult blog_listarpartial(blogViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "blog_listarpartial", model);

            model.listblog = WISEObjetos.blog.listar(model.paginacao, model.filtro, model.blog);
            model.paginacao = model.listblog.paginacao;
            model.listOrdenacao = model.listblog.listOrdenacao;
            return PartialView("blog_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult blog_detalhe(long? ID_BLOG)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "blog_detalhe", new { ID_BLOG });

            blogViewModel model = new blogViewModel();
            if (!ID_BLOG.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                // A new post starts with FL_ATIVO 1, which matches the "Ativo" option built below.
                model.blog = new tb_blog() { FL_ATIVO = 1 };
            }
            else
            {
                model.blog = WISEObjetos.blog.listar(ID_BLOG.Value);
            }

            // The active list is built here rather than loaded: 0 means disabled and 1 means
            // active.
            model.listAtivo = new WISESelect();
            model.listAtivo.Add(new SelectValue() { value = "0", text = "Desabilitado" });
            model.listAtivo.Add(new SelectValue() { value = "1", text = "Ativo" });

            return PartialView("blog_detalhe", model);
        }

        /// <summary>
        /// Like notificacao_salvar, markup in the posted post is accepted. The id passed on to
        /// blog_detalhe is chosen the same way.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult blog_salvar(fentera.entity.tb_blog blog)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!blog.ID_BLOG.HasValue ? ACAO.Incluir : ACAO.Alterar), "blog_salvar", blog);

            long res = WISEObjetos.blog.salvar(blog);
            if (blog.ID_BLOG.HasValue)
                res = blog.ID_BLOG.Value;
            return blog_detalhe(res);
        }

        #endregion

        #region evento

        [HttpPost]
        public PartialViewResult evento_listar()
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar);


            eventoViewModel model = new eventoViewModel();
            model.evento = new tb_evento();
            // Restores the event filters from their cookies. FL_SITUACAO is read with
            // Convert.ToInt32 outside any try, so a cookie holding anything but an integer throws
            // here.
            if (Request.Cookies["evento_listar.dt_ini"] != null)
                model.filtro.dt_ini = Request.Cookies["evento_listar.dt_ini"].Value;
            if (Request.Cookies["evento_listar.dt_fim"] != null)
                model.filtro.dt_fim = Request.Cookies["evento_listar.dt_fim"].Value;
            if (Request.Cookies["evento_listar.DS_TITULO"] != null)
                model.evento.DS_TITULO = Request.Cookies["evento_listar.DS_TITULO"].Value;
            if (Request.Cookies["evento_listar.FL_SITUACAO"] != null)
                model.evento.FL_SITUACAO = Convert.ToInt32(Request.Cookies["evento_listar.FL_SITUACAO"].Value);

            model.listevento = WISEObjetos.evento.listar(model.paginacao, model.filtro, model.evento);
            model.paginacao = model.listevento.paginacao;
            model.listOrdenacao = model.listevento.listOrdenacao;
            model.listSituacao = WISEObjetos.evento.selectlistSituacao();
            model.listSituacao.Add(new SelectValue { value = "0", text = "(todos)" });
            model.evento.FL_SITUACAO = model.evento.FL_SITUACAO ?? 0;


            return PartialView("evento_listar", model);
        }

        [HttpPost]
        public PartialViewResult evento_listarpartial(eventoViewModel model)
        {
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "evento_listarpartial", model);

            // Writes the four event filters back to their cookies for the next evento_listar.
            atualizaCookie("evento_listar.dt_ini", model.filtro.dt_ini);
            atualizaCookie("evento_listar.dt_fim", model.filtro.dt_fim);
            atualizaCookie("evento_listar.DS_TITULO", model.evento.DS_TITULO);
            atualizaCookie("evento_listar.FL_SITUACAO", model.evento.FL_SITUACAO);

            model.listevento = WISEObjetos.evento.listar(model.paginacao, model.filtro, model.evento);
            model.paginacao = model.listevento.paginacao;
            model.listOrdenacao = model.listevento.listOrdenacao;
            return PartialView("evento_listarpartial", model);
        }

        [HttpPost]
        public PartialViewResult evento_detalhe(long? ID_EVENTO)
        {
            ModelState.Clear();
            ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "evento_detalhe", new { ID_EVENTO });

            eventoViewModel model = new eventoViewModel();
            if (!ID_EVENTO.HasValue)
            {
                model.FL_INC = model.FL_ALT = true;
                model.evento = new tb_evento();
            }
            else
            {
                model.evento = WISEObjetos.evento.listar(ID_EVENTO.Value);
                // An existing event is shown with its list of students.
                model.listevento_aluno = WISEObjetos.evento.listarAlunos(ID_EVENTO.Value);
            }

            model.listNivel = WISEObjetos.aluno.selectlistAccess("NIVEL2");
            model.listNivel.Insert(0, new SelectValue() { text = "(TODOS)", value = "0" });
            
            model.listSituacao = WISEObjetos.evento.selectlistSituacao();

            return PartialView("evento_detalhe", model);
        }

        [HttpPost]
        public PartialViewResult evento_salvar(fentera.entity.tb_evento evento)
        {
            ValidaSessao(PERMISSAO.Cadastro, (!evento.ID_EVENTO.HasValue ? ACAO.Incluir : ACAO.Alterar), "evento_salvar", evento);

            // The id of the new or existing event is chosen as in the other save actions.
            long res = WISEObjetos.evento.salvar(evento);
            if (evento.ID_EVENTO.HasValue)
                res = evento.ID_EVENTO.Value;
            return evento_detalhe(res);
        }

        #endregion evento

        [HttpPost]
        public JsonResult getCep(string cd_cep)
        {
            object obj=null;
            // The lookup runs only when the session is valid. It is checked with the first
            // argument false, as in acesso, and the code and action name are passed along.
            if (_sessaovalida(false, "getCep", new { cd_cep }))
                obj = WISEObjetos.geral.getCEP(cd_cep);

            // An invalid session or a lookup that returns null both give an object with an empty
            // DS_LOGRADOURO, so the client always gets JSON that has that field.
            if (obj == null)
                obj= new
                {
                    DS_LOGRADOURO = ""
                };

            return Json(obj, JsonRequestBehavior.AllowGet);
        }

    }
}
