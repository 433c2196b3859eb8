/*
 * Serves the partial views behind a back office for texts, recordings, homework and exercise
 * packages, along with turma and aluno dashboards, per-aluno correction message threads, exercise
 * editing by level and two batch procedures. Each action calls base.ValidaSessao with a
 * permission, an action kind and a name. It then builds a view model from WISEObjetos queries or
 * proc_ command objects and returns a PartialView. Write actions end by calling the matching read
 * action, so the response reflects state reloaded after the change. Cookies carry list filters
 * between requests, and many actions catch exceptions, send them to the telemetry field and still
 * render what was filled in.
 */
using Microsoft.ApplicationInsights;
using fentera.entity;
using fentera.viewmodels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using fentera.portal.web.Controllers;
using fentera.remoting;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fentera.portal.Controllers
{
    public class memoclassController : BaseController
    {

        /// <summary>
        /// Created per controller instance and used only to report exceptions caught inside
        /// actions; nothing else is sent through it.
        /// </summary>
        private Microsoft.ApplicationInsights.TelemetryClient telemetry;

        public memoclassController()
        {
            // ASP.NET MVC builds a controller per request, so each request gets its own client
            // instance.
            telemetry = new TelemetryClient();
        }

        public ActionResult Index()
        {
            return View();
        }

        #region texto

        /// <summary>
        /// Opens the text list. It seeds the search entity from a title cookie, runs the first
        /// paged query with the view model's default paging and filter, and renders the list
        /// partial. A failing query is logged, and the view renders without listatexto.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_listar()
        {
            // Clearing ModelState makes the HTML helpers render the values set on the model below
            // instead of any posted values with the same names.
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "mytext_listar", null);
            myTextViewModel tela = new myTextViewModel();
            tela.texto = new tb_mytext();

            try
            {
                // The cookie's value becomes the title filter; any failure while reading it is
                // swallowed, so the list still opens without that filter.
                if (Request.Cookies["mytext_listar.DS_TITULO"] != null)
                {
                    tela.texto.DS_TITULO = Request.Cookies["mytext_listar.DS_TITULO"].Value;
                }
            }
            catch
            { }

            try
            {
                // listar returns a list object that also carries paging and ordering; copying them
                // back keeps the pager and sort controls in the view in step with the rows shown.
                tela.listatexto = WISEObjetos.texto.listar(tela.paginacao, tela.filtro, tela.texto);
                tela.paginacao = tela.listatexto.paginacao;
                tela.listOrdenacao = tela.listatexto.listOrdenacao;
                // ID_DOMINIO comes from the session and is set only when the query succeeds, since
                // it sits inside the same try block.
                tela.ID_DOMINIO = seg_sessao.ID_DOMINIO;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("mytext_listar", tela);
        }
        /// <summary>
        /// Refreshes the list fragment from the posted model, so paging, filter and title search
        /// come from the client rather than from defaults or cookies. On error the posted model is
        /// rendered with whatever was assigned before the failure.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_listarpartial(myTextViewModel model)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_listarpartial", model);
            try
            {
                model.listatexto = WISEObjetos.texto.listar(model.paginacao, model.filtro, model.texto);
                model.paginacao = model.listatexto.paginacao;
                model.listOrdenacao = model.listatexto.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("mytext_listarpartial", model);
        }

        /// <summary>
        /// Shows one text for viewing or editing. A null ID_MEMO_TEXTO means a new record: an empty
        /// entity with FL_INC and FL_ALT both true. Otherwise the stored text is loaded by id.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_detalhe(long? ID_MEMO_TEXTO)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_detalhe", ID_MEMO_TEXTO);
            myTextViewModel tela = new myTextViewModel();
            try
            {
                if (ID_MEMO_TEXTO == null)
                {
                    tela.FL_INC = tela.FL_ALT = true;
                    tela.texto = new tb_mytext();
                }
                else
                    tela.texto = WISEObjetos.texto.listar(ID_MEMO_TEXTO.Value);

                // The level select list is loaded for both new and existing texts; if the text
                // lookup throws, this line is skipped and the view gets no level list.
                tela.listanivel = WISEObjetos.texto.selectlistNivel();
                tela.ID_DOMINIO = seg_sessao.ID_DOMINIO;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("mytext_detalhe", tela);
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// fields may contain HTML markup.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult mytext_salvar(tb_mytext texto)
        {
            // The action kind passed to the session check depends on the posted id: a null
            // ID_MEMO_TEXTO is checked as Incluir, any id as Alterar.
            base.ValidaSessao(PERMISSAO.Cadastro, texto.ID_MEMO_TEXTO == null ? ACAO.Incluir : ACAO.Alterar, "mytext_salvar", texto);

            // For a new text the id returned by salvar is shown next; for an existing one the
            // posted id wins. Example: a new text saved as 57 reloads detail 57, while editing id
            // 12 reloads 12 whatever salvar returns.
            long ret = WISEObjetos.texto.salvar(texto);
            if (texto.ID_MEMO_TEXTO != null)
                ret = texto.ID_MEMO_TEXTO.Value;

            // Re-rendering through mytext_detalhe reloads the saved record, so the form shows
            // stored values rather than the posted ones.
            return mytext_detalhe(ret);
        }


        #endregion

        #region turmas

        /// <summary>
        /// Lists a professor's turmas as item view models. Each item calls CarregaAlunosTurma
        /// before it is added to TurmasList.
        /// </summary>
        [HttpPost]
        public PartialViewResult turmas_listar(string ProfessorId)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "turma_listar", null);
            // This query and its int.Parse run before the try, so a missing or non-numeric
            // ProfessorId throws out of the action instead of being logged.
            WISELista<tb_turma> turmas_views = WISEObjetos.turma.listarByProfessor(int.Parse(ProfessorId));

            turmasViewModels tela = new turmasViewModels();

            try
            {

                tela.ProfessorId = int.Parse(ProfessorId);
                tela.TurmasList = new List<turmaItemViewModel>();

                // An exception while mapping stops the loop; turmas mapped before it stay in
                // TurmasList and are rendered.
                foreach (tb_turma item in turmas_views.list)
                {
                    // A null QT_ALUNOS makes this item throw during the ToString and int.Parse
                    // conversion, and the catch below logs it.
                    turmaItemViewModel myTurma = new turmaItemViewModel
                    {
                        IdTurma = (int)item.CODIGO,
                        TituloTurma = item.DESCRICAO,
                        NivelTurma = item.NIVEL_CODIGO.ToString(),
                        DescricaoTurma = item.NIVEL_DESCRICAO,
                        QtdAlunos = int.Parse(item.QT_ALUNOS.ToString())
                    };

                    myTurma.CarregaAlunosTurma();
                    tela.TurmasList.Add(myTurma);
                }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("turmas_listar", tela);
        }

        /// <summary>
        /// GET action that sends the report bytes as a download named relatorio_ plus the id, for
        /// example relatorio_42.pdf for ID_PROFESSOR 42. Passing a file name makes MVC send it as
        /// an attachment.
        /// </summary>
        [HttpGet]
        public FileResult imprimir_turmas(long ID_PROFESSOR)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "imprimirTurmas", ID_PROFESSOR);
            string filename = "relatorio_" + ID_PROFESSOR.ToString() + ".pdf";

            byte[] file_relatorio = WISEObjetos.turma.relatorio_turmas(ID_PROFESSOR);
            // When no report bytes come back the action returns null, which MVC turns into an
            // empty response.
            if (file_relatorio == null)
                return null;

            return File(file_relatorio, "application/octet-stream", filename);
        }

        /// <summary>
        /// Builds the pending-message view. The outgoing message prototype takes the professor id
        /// from the session login, while the pending list is read for the posted ProfessorId, and
        /// mensagens starts empty. There is no try block, so a non-numeric CD_LOGIN or ProfessorId
        /// throws out of the action.
        /// </summary>
        [HttpPost]
        public PartialViewResult mensagens_professor(string ProfessorId)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mensagens_professor", null);

            myTextMensagensCorrecaoViewModel tela = new myTextMensagensCorrecaoViewModel();
            tela.texto = new tb_mytext_mensagem();
            tela.texto.ID_PROFESSOR = long.Parse(this.seg_sessao.CD_LOGIN);
            tela.mensagensProfessor = WISEObjetos.mensagem.obtem_lista_mensagens_pendentes(long.Parse(ProfessorId));
            tela.mensagens = new List<mensagemUsuario>();

            return PartialView("mensagens_professor", tela);
        }

        #endregion

        #region dashboard

        /// <summary>
        /// Builds a turma dashboard: one summary row per aluno, then the text, recording and
        /// homework activities with their release state. FiltroMyText filters both texts and
        /// homework; FiltroRecording filters recordings. Nothing here is caught, so any failing
        /// query, parse or null count ends the request with the exception.
        /// </summary>
        [HttpPost]
        public PartialViewResult turmas_dashboard(string CodigoTurma, string FiltroMyText, string FiltroRecording)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "turma_listar", null);
            turmadashboardViewModels tela = new turmadashboardViewModels();
            tela.CodigoTurma = CodigoTurma;
            // Alunos are found by passing a query entity whose only set field is ACCESS_TURMA,
            // with null paging and filter.
            WISELista<tb_aluno> alunos_views = WISEObjetos.aluno.listar(null, null, new tb_aluno
            {
                ACCESS_TURMA = long.Parse(CodigoTurma)
            });

            tela.AlunoList = new List<alunoItemViewModel>();
            foreach (tb_aluno item in alunos_views.list)
            {
                // One summary query runs per aluno, so a turma of 30 alunos costs 30 calls on top
                // of the list query.
                tb_memoclass_aluno_resumo myResumo = WISEObjetos.homework_aluno.buscar_resumo_aluno(item.ID_ALUNO.Value, long.Parse(CodigoTurma));
                // ProfessorId is overwritten by each aluno that has a professor, so the last such
                // aluno in list order decides it; if none has one, it keeps its default.
                if (item.ID_PROFESSOR != null)
                    tela.ProfessorId = (int)item.ID_PROFESSOR.Value;

                // Each count is read with .Value, so a summary with any null count throws
                // InvalidOperationException and the dashboard fails.
                tela.AlunoList.Add(
                    new alunoItemViewModel
                    {
                        IdAluno = long.Parse(item.ID_ALUNO.ToString()),
                        NomeAluno = item.DS_NOME,
                        QtdHomework = (int)myResumo.QTD_EXERCICIO_TOTAL.Value,
                        QtdHomeworkFeito = (int)myResumo.QTD_EXERCICIO_FEITO.Value,
                        QtdListening = (int)myResumo.QTD_RECORD_TOTAL.Value,
                        QtdListeningFeito = (int)myResumo.QTD_RECORD_FEITO.Value,
                        QtdMyText = (int)myResumo.QTD_TEXTO_TOTAL.Value,
                        QtdMyTextFeito = (int)myResumo.QTD_TEXTO_FEITO.Value,
                        QtdMyTextCorrigido = (int)myResumo.QTD_TEXTO_CORRIGIDO.Value,
                    }
                );

            }

            WISELista<tb_mytext_turma> mytext_views;

            // Only the exact empty string selects the unfiltered overload; a null filter differs
            // from "" and goes to the filtered overload.
            if (FiltroMyText != "")
            {
                mytext_views = WISEObjetos.texto_aluno.listar_liberacao(int.Parse(CodigoTurma), FiltroMyText);
            }
            else
            {
                mytext_views = WISEObjetos.texto_aluno.listar_liberacao(int.Parse(CodigoTurma));
            }

            tela.MyTextList = new List<atividadesViewModel>();
            foreach (tb_mytext_turma item in mytext_views.list)
            {
                // IsRemovedCheck is true only when FL_LIBERADO equals 1; any other value leaves it
                // false.
                tela.MyTextList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_TEXTO.ToString()),
                    Descricao = item.DS_TITULO,
                    IsRemovedCheck = item.FL_LIBERADO == 1 ? true : false,
                    IdTurma = long.Parse(CodigoTurma)
                });
            }

            WISELista<tb_recording_turma> recording_views;

            if (FiltroRecording != "")
            {
                recording_views = WISEObjetos.recording_aluno.listar_recording_liberacao(int.Parse(CodigoTurma), FiltroRecording);
            }
            else
            {
                recording_views = WISEObjetos.recording_aluno.listar_recording_liberacao(int.Parse(CodigoTurma));
            }

            tela.ListeningsList = new List<atividadesViewModel>();
            foreach (tb_recording_turma item in recording_views.list)
            {
                tela.ListeningsList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_RECORDING.ToString()),
                    Descricao = item.DS_TITULO,
                    IsRemovedCheck = item.FL_LIBERADO == 1 ? true : false,
                    IdTurma = long.Parse(CodigoTurma)
                });
            }
            WISELista<tb_homework_turma> homework_views;

            // The homework list is filtered by FiltroMyText too, so the same text filter narrows
            // both lists; there is no separate homework filter parameter.
            if (FiltroMyText != "")
            {
                homework_views = WISEObjetos.homework_aluno.listar_liberacao(int.Parse(CodigoTurma), FiltroMyText);
            }
            else
            {
                homework_views = WISEObjetos.homework_aluno.listar_liberacao(int.Parse(CodigoTurma));
            }

 
            tela.HomeworkList = new List<atividadesViewModel>();
            foreach (tb_homework_turma item in homework_views.list)
            {
                tela.HomeworkList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_HOMEWORK.ToString()),
                    Descricao = item.DS_TITULO,
                    IsRemovedCheck = item.FL_LIBERADO == 1 ? true : false,
                    IdTurma = long.Parse(CodigoTurma)
                });
            }

            // Renders turma_dashboard_detalhe; the liberar_ actions also end here by calling this
            // method with empty filters.
            return PartialView("turma_dashboard_detalhe", tela);
        }

        /// <summary>
        /// Builds one aluno's dashboard for one turma: the aluno header, the text, recording and
        /// homework lists with their counts, and a running total in QtdMensagens. Only the text
        /// list takes FiltroMyText; recordings and homework are read with an empty filter. There is
        /// no try block, so any failing lookup ends the request.
        /// </summary>
        [HttpPost]
        public PartialViewResult aluno_dashboard(long id_aluno, long id_turma,string FiltroMyText)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_listar", null);
            alunodashboardViewModel tela = new alunodashboardViewModel();

            tela.Aluno = new alunoItemViewModel();
            tela.HomeworkList = new List<atividadesViewModel>();
            tela.ListeningsList = new List<atividadesViewModel>();
            tela.MyTextList = new List<atividadesViewModel>();
            tela.MensagensList = new List<MensagemItem>();
            tela.QtdMensagens = 0;

            tb_aluno aluno = WISEObjetos.aluno.listar(id_aluno);
            tela.Aluno.NomeAluno = aluno.DS_NOME;
            tela.Aluno.Matricula = aluno.CD_MATRICULA;
            tela.Aluno.IdAluno = long.Parse(aluno.ID_ALUNO.ToString());
            tela.Aluno.IdTurma = id_turma;
            WISELista<tb_mytext> mytext_views = WISEObjetos.texto_aluno.listar_correcao(id_aluno, id_turma,FiltroMyText);
            foreach (tb_mytext item in mytext_views.list)
            {
                // A text in situation 2 with no open messages is counted as having one, so it is
                // still flagged through IsContent and adds to QtdMensagens. Example: texts with
                // open counts 0 (situation 2), 2, and 0 (situation 1) give IsContent 1, 2, 0 and a
                // total of 3. Only the in-memory item changes.
                if (item.ID_SITUACAO == 2 & item.NR_MSG_ABERTAS == 0)
                {
                    item.NR_MSG_ABERTAS = 1;
                }

                tela.MyTextList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_TEXTO.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = id_aluno,
                    IdTurma = id_turma,
                    IdSituacao = (int)item.ID_SITUACAO,
                    IsContent = item.NR_MSG_ABERTAS.Value,
                    NrMensagens = (int)item.NR_MSG,
                });

                // The (int) cast throws when NR_MSG_ABERTAS is null, as does the cast of NR_MSG
                // above.
                tela.QtdMensagens = tela.QtdMensagens + (int)item.NR_MSG_ABERTAS;
            }
            // The counts are the number of rows returned, so with FiltroMyText set, QtdMyText
            // counts only matching texts.
            tela.Aluno.QtdMyText = mytext_views.list.Count();

            WISELista<tb_recording> recording_views = WISEObjetos.recording_aluno.listar_recording_correcao(id_aluno, id_turma, "");
            foreach (tb_recording item in recording_views.list)
            {
                tela.ListeningsList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_RECORDING.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = id_aluno,
                    IdTurma = id_turma,
                    IsContent = item.QTD_MSG.Value
                });
                // Recording messages add QTD_MSG to the same total, so QtdMensagens mixes open
                // text messages with recording messages; homework adds nothing to it.
                tela.QtdMensagens = tela.QtdMensagens + (int)item.QTD_MSG;
            }
            tela.Aluno.QtdListening = recording_views.list.Count();
            
            WISELista<tb_homework> homework_views = WISEObjetos.homework_aluno.listar_homework_correcao(id_aluno, id_turma, "");
            foreach (tb_homework item in homework_views.list)
            {
                tela.HomeworkList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_HOMEWORK.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = id_aluno,
                    IdTurma = id_turma
                });
            }
            tela.Aluno.QtdHomework = homework_views.list.Count();
            return PartialView("aluno_dashboard_detalhe", tela);
        }

        /// <summary>
        /// Opens the correction thread for one aluno's text in one turma. It fills the aluno
        /// header, a prototype for the next message signed with the session login, the text's title
        /// and counters, and the message history in the order returned. Errors are logged, and the
        /// thread view renders with whatever was filled in.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_alterar_corrigir(long ID_ALUNO, long ID_MEMO_TEXTO, long ID_TURMA)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_detalhe", ID_MEMO_TEXTO);
            myTextMensagensCorrecaoViewModel tela = new myTextMensagensCorrecaoViewModel();

            try
            {
                tela.Aluno = new alunoItemViewModel();
                tb_aluno aluno = WISEObjetos.aluno.listar(ID_ALUNO);

                tela.Aluno.NomeAluno = aluno.DS_NOME;
                tela.Aluno.Matricula = aluno.CD_MATRICULA;
                tela.Aluno.IdAluno = long.Parse(aluno.ID_ALUNO.ToString());
                tela.Aluno.IdTurma = ID_TURMA;

                tela.texto = new tb_mytext_mensagem();
                tela.texto.ID_ALUNO = ID_ALUNO;
                tela.texto.ID_MEMO_TEXTO = ID_MEMO_TEXTO;
                tela.texto.CODIGO_TURMA = ID_TURMA;
                tela.texto.ID_PROFESSOR = long.Parse(this.seg_sessao.CD_LOGIN);

                // The header values come from scanning the aluno's correction list for this text
                // id; if the text is absent, Descricao, IdSituacao and the counters keep their
                // defaults.
                WISELista<tb_mytext> mytext_views = WISEObjetos.texto_aluno.listar_correcao(ID_ALUNO, ID_TURMA, "");
                foreach (tb_mytext item in mytext_views.list)
                {
                    if (item.ID_MEMO_TEXTO == ID_MEMO_TEXTO)
                    { 
                        tela.Descricao = item.DS_TITULO;
                        tela.IdSituacao = (int)item.ID_SITUACAO;
                        tela.NrMensagensAbertas = (int)item.NR_MSG_ABERTAS;
                        tela.NrMensagens = (int)item.NR_MSG;
                    }
                }

                List<tb_mytext_mensagem> lista = WISEObjetos.texto_aluno.obtem_lista_mensagens_texto(ID_ALUNO, long.Parse(ID_MEMO_TEXTO.ToString()), ID_TURMA);
                tela.mensagens = new List<mensagemUsuario>();
                // first records whether an attachment has been seen: only the first message with a
                // non-blank DS_ANEXO gets IsEdicao true. Example: messages with no attachment,
                // attachment A, then attachment B give IsEdicao false, true, false.
                bool first = true;
                foreach (tb_mytext_mensagem item in lista)
                {
                    // Nome shows NM_PROFESSOR when FL_DIR is 1 and NM_ALUNO otherwise, wrapped in
                    // square brackets; IsAnexo is true for any non-blank DS_ANEXO.
                    tela.mensagens.Add(new mensagemUsuario
                    {
                        Id = int.Parse(item.ID_MSG.ToString()),
                        Data = item.DH_MSG.ToString(),
                        Descricao = item.DS_MSG,
                        Nome = "[" + (item.FL_DIR == 1 ? item.NM_PROFESSOR : item.NM_ALUNO) + "]",
                        IsAnexo = string.IsNullOrWhiteSpace(item.DS_ANEXO) ? false : true,
                        IsEdicao = first & !string.IsNullOrWhiteSpace(item.DS_ANEXO) ? true : false,
                        IdTurma = int.Parse(item.CODIGO_TURMA.ToString()),
                    });
                    if (first & !string.IsNullOrWhiteSpace(item.DS_ANEXO))
                        first = false;
                }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("mytext_mensagem", tela);
        }
        /// <summary>
        /// Calls capturar for the aluno's text, then returns the aluno dashboard, built with the
        /// same steps as aluno_dashboard. Nothing is caught, so a failure in capturar or in the
        /// rebuild ends the request.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_capturar(long ID_ALUNO,long ID_MEMO_TEXTO, long ID_TURMA, string FiltroMyText)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_detalhe", ID_MEMO_TEXTO);
            myTextMensagensCorrecaoViewModel tela = new myTextMensagensCorrecaoViewModel();

            tela.Aluno = new alunoItemViewModel();
            tb_aluno aluno = WISEObjetos.aluno.listar(ID_ALUNO);

            tela.Aluno.NomeAluno = aluno.DS_NOME;
            tela.Aluno.Matricula = aluno.CD_MATRICULA;
            tela.Aluno.IdAluno = long.Parse(aluno.ID_ALUNO.ToString());
            tela.Aluno.IdTurma = ID_TURMA;

            tela.texto = new tb_mytext_mensagem();
            tela.texto.ID_ALUNO = ID_ALUNO;
            tela.texto.ID_MEMO_TEXTO = ID_MEMO_TEXTO;
            tela.texto.CODIGO_TURMA = ID_TURMA;
            tela.texto.ID_PROFESSOR = long.Parse(this.seg_sessao.CD_LOGIN);

            // capturar runs before the dashboard queries, so the lists read below already reflect
            // its effect.
            WISEObjetos.texto_aluno.capturar(ID_ALUNO, ID_MEMO_TEXTO);


            // From here the code repeats aluno_dashboard step by step, using the posted
            // FiltroMyText for texts and empty filters for recordings and homework; editing one
            // copy changes the output of that action only.
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_listar", null);
            alunodashboardViewModel tela2 = new alunodashboardViewModel();

            tela2.Aluno = new alunoItemViewModel();
            tela2.HomeworkList = new List<atividadesViewModel>();
            tela2.ListeningsList = new List<atividadesViewModel>();
            tela2.MyTextList = new List<atividadesViewModel>();
            tela2.MensagensList = new List<MensagemItem>();
            tela2.QtdMensagens = 0;

            tb_aluno aluno2 = WISEObjetos.aluno.listar(ID_ALUNO);
            tela2.Aluno.NomeAluno = aluno2.DS_NOME;
            tela2.Aluno.Matricula = aluno2.CD_MATRICULA;
            tela2.Aluno.IdAluno = long.Parse(aluno2.ID_ALUNO.ToString());
            tela2.Aluno.IdTurma = ID_TURMA;
            WISELista<tb_mytext> mytext_views = WISEObjetos.texto_aluno.listar_correcao(ID_ALUNO, ID_TURMA, FiltroMyText);
            foreach (tb_mytext item in mytext_views.list)
            {
                if (item.ID_SITUACAO == 2 & item.NR_MSG_ABERTAS == 0)
                {
                    item.NR_MSG_ABERTAS = 1;
                }

                tela2.MyTextList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_TEXTO.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = ID_ALUNO,
                    IdTurma = ID_TURMA,
                    IdSituacao = (int)item.ID_SITUACAO,
                    IsContent = item.NR_MSG_ABERTAS.Value,
                    NrMensagens = (int)item.NR_MSG,
                });

                tela2.QtdMensagens = tela2.QtdMensagens + (int)item.NR_MSG_ABERTAS;
            }
            tela2.Aluno.QtdMyText = mytext_views.list.Count();

            WISELista<tb_recording> recording_views = WISEObjetos.recording_aluno.listar_recording_correcao(ID_ALUNO, ID_TURMA, "");
            foreach (tb_recording item in recording_views.list)
            {
                tela2.ListeningsList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_RECORDING.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = ID_ALUNO,
                    IdTurma = ID_TURMA,
                    IsContent = item.QTD_MSG.Value
                });
                tela2.QtdMensagens = tela2.QtdMensagens + (int)item.QTD_MSG;
            }
            tela2.Aluno.QtdListening = recording_views.list.Count();

            WISELista<tb_homework> homework_views = WISEObjetos.homework_aluno.listar_homework_correcao(ID_ALUNO, ID_TURMA, "");
            foreach (tb_homework item in homework_views.list)
            {
                tela2.HomeworkList.Add(new atividadesViewModel
                {
                    Id = int.Parse(item.ID_MEMO_HOMEWORK.ToString()),
                    Descricao = item.DS_TITULO,
                    TipoId = 1,
                    IdAluno = ID_ALUNO,
                    IdTurma = ID_TURMA
                });
            }
            tela2.Aluno.QtdHomework = homework_views.list.Count();
            return PartialView("aluno_dashboard_detalhe", tela2);
        }

        /// <summary>
        /// Opens the correction editor for the text tied to one message id. obtem_texto_corrigir
        /// supplies the aluno, text and turma ids the history query needs, and the posted ID_TURMA
        /// replaces the stored CODIGO_TURMA before that query.
        /// </summary>
        [HttpPost]
        public PartialViewResult mytext_alterar_corrigir_mensagem(long ID_MSG, long ID_TURMA)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_alterar_corrigir", ID_MSG);
            myTextMensagensCorrecaoViewModel tela = new myTextMensagensCorrecaoViewModel();

            try 
            {
                tela.Aluno = new alunoItemViewModel();
                tela.texto = WISEObjetos.texto_aluno.obtem_texto_corrigir(ID_MSG);
                // The login is parsed with int.Parse here, so a CD_LOGIN beyond the int range
                // throws OverflowException, which the catch logs.
                tela.texto.ID_PROFESSOR = int.Parse(this.seg_sessao.CD_LOGIN);
                tela.texto.CODIGO_TURMA = ID_TURMA;

                // Each id goes through ToString and long.Parse; a null id gives an empty string
                // and a FormatException, which the catch logs before the view renders without
                // messages.
                List<tb_mytext_mensagem> lista = WISEObjetos.texto_aluno.obtem_lista_mensagens_texto(long.Parse(tela.texto.ID_ALUNO.ToString()), 
                    long.Parse(tela.texto.ID_MEMO_TEXTO.ToString()),
                    long.Parse(tela.texto.CODIGO_TURMA.ToString()));
                tela.mensagens = new List<mensagemUsuario>();
                // Aluno name, situation and title are reassigned on every message, so the values
                // of the last message in the list remain. IsAnexo tests only for null here, so a
                // blank DS_ANEXO still counts as an attachment.
                foreach (tb_mytext_mensagem item in lista)
                {
                    tela.Aluno.NomeAluno = item.NM_ALUNO;
                    // .Value throws when ID_SITUACAO is null, which ends the loop inside the try.
                    tela.IdSituacao = (int)item.ID_SITUACAO.Value;
                    tela.Descricao = item.DS_TITULO;
                    tela.mensagens.Add(new mensagemUsuario
                    {
                        Id = int.Parse(item.ID_MSG.ToString()),
                        Data = item.DH_MSG.ToString(),
                        Descricao = item.DS_MSG,
                        Nome = "[" + (item.FL_DIR == 1 ? item.NM_PROFESSOR : item.NM_ALUNO) + "]",
                        IsAnexo = item.DS_ANEXO == null ? false : true,
                    });
                }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("mytext_alterar_corrigir", tela);
        }

        /// <summary>
        /// Releases each selected text to the turma and then to every aluno found in it, and
        /// redraws the turma dashboard with empty filters. Example: 2 texts and 25 alunos make 2
        /// turma calls and 50 aluno calls.
        /// </summary>
        [HttpPost]
        public PartialViewResult liberar_mytext(List<string> selectedList, string CodigoTurma)
        {
            ModelState.Clear();

            //fazer a chamada para liberação do mytext da turma.
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "liberar_mytext", null);
            // The aluno list is read once before the loop and reused for every selected text.
            WISELista<tb_aluno> alunos_views = WISEObjetos.aluno.listar(null, null, new tb_aluno
            {
                ACCESS_TURMA = long.Parse(CodigoTurma)
            });

            // selectedList holds ids as strings. A null list makes Count() throw
            // ArgumentNullException, and a non-numeric id throws FormatException, with no catch in
            // this action. Calls made before the failure are not undone here.
            for (int i = 0; i <= selectedList.Count() - 1; i++)
            {
                WISEObjetos.texto_aluno.liberar_turma(int.Parse(selectedList[i].ToString()), int.Parse(CodigoTurma));

                foreach (var item in alunos_views.list)
                {
                    WISEObjetos.texto_aluno.liberar_aluno(new tb_mytext_aluno
                    {
                        ID_ALUNO = item.ID_ALUNO,
                        ID_MEMO_TEXTO = long.Parse(selectedList[i].ToString())
                    });
                }
            }

            return turmas_dashboard(CodigoTurma, "", "");
        }

        /// <summary>
        /// Saves the corrected text and reopens its editor. The action kind follows the posted
        /// ID_MEMO_TEXTO: null is checked as Incluir, otherwise Alterar.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult mytext_corrigir_salvar(tb_mytext_mensagem texto)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, texto.ID_MEMO_TEXTO == null ? ACAO.Incluir : ACAO.Alterar, "mytext_corrigir_salvar", texto);

            // The posted DS_MSG is replaced by a fixed tag, so the note saved with the correction
            // is this text whatever the form sent.
            texto.DS_MSG = "[Corrigido] - Texto alterado";

            // salvar_texto_corrigido returns a message id, and the editor is reloaded by that id;
            // CODIGO_TURMA must be set, since .Value throws on null.
            long ret = WISEObjetos.texto_aluno.salvar_texto_corrigido(texto);

            return mytext_alterar_corrigir_mensagem(ret, texto.CODIGO_TURMA.Value);
        }

        /// <summary>
        /// Sends the corrected text with a fixed DS_MSG tag, then reopens the correction thread
        /// with the posted aluno, text and turma ids.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult mytext_corrigir_enviar(tb_mytext_mensagem texto)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "mytext_corrigir_enviar", texto);

            texto.DS_MSG = "[Enviado] - Texto enviado para o aluno";

            WISEObjetos.texto_aluno.enviar_texto_corrigido(texto);

            // long.Parse on each id's ToString turns a null id into a FormatException that nothing
            // here catches; mytext_alterar_corrigir catches only its own errors.
            return mytext_alterar_corrigir(long.Parse(texto.ID_ALUNO.ToString()), long.Parse(texto.ID_MEMO_TEXTO.ToString()), long.Parse(texto.CODIGO_TURMA.ToString()));
        }

        /// <summary>
        /// Posts a free-text message in the thread. DS_ANEXO is cleared first, so a message sent
        /// here carries no attachment whatever the form posted; DS_MSG is kept as typed.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult mytext_mensagem(tb_mytext_mensagem texto)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_mensagem", null);

            texto.DS_ANEXO = null;

            WISEObjetos.texto_aluno.enviar_mensagem(texto);

            return mytext_alterar_corrigir(long.Parse(texto.ID_ALUNO.ToString()), long.Parse(texto.ID_MEMO_TEXTO.ToString()), long.Parse(texto.CODIGO_TURMA.ToString()));
        }

        /// <summary>
        /// Finalizes the text with a fixed DS_MSG tag and reopens the thread, following the steps
        /// of mytext_corrigir_enviar but calling finalizar_texto_mensagem.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult mytext_mensagem_finalizar(tb_mytext_mensagem texto)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "mytext_mensagem_finalizar", texto);

            texto.DS_MSG = "[FINALIZADO] - Texto enviado para o aluno";

            WISEObjetos.texto_aluno.finalizar_texto_mensagem(texto);

            return mytext_alterar_corrigir(long.Parse(texto.ID_ALUNO.ToString()), long.Parse(texto.ID_MEMO_TEXTO.ToString()), long.Parse(texto.CODIGO_TURMA.ToString()));
        }

        #endregion

        #region recording

        /// <summary>
        /// Opens the recording list the way mytext_listar opens the text list: a title cookie seeds
        /// the search entity, and the first page is queried with default paging. Unlike the text
        /// list, no ID_DOMINIO is set.
        /// </summary>
        [HttpPost]
        public PartialViewResult recording_listar()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "recording_listar", null);
            recordingViewModel tela = new recordingViewModel();
            tela.recording = new tb_recording();

            try
            {
                if (Request.Cookies["recording_listar.DS_TITULO"] != null)
                {
                    tela.recording.DS_TITULO = Request.Cookies["recording_listar.DS_TITULO"].Value;
                }
            }
            catch
            { }

            try
            {
                tela.listarecording = WISEObjetos.recording.listar(tela.paginacao, tela.filtro, tela.recording);
                tela.paginacao = tela.listarecording.paginacao;
                tela.listOrdenacao = tela.listarecording.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("recording_listar", tela);
        }
        /// <summary>
        /// Refreshes the recording list fragment from the posted paging, filter and search entity;
        /// failures are logged and the posted model is rendered.
        /// </summary>
        [HttpPost]
        public PartialViewResult recording_listarpartial(recordingViewModel model)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "recording_listarpartial", model);
            try
            {
                model.listarecording = WISEObjetos.recording.listar(model.paginacao, model.filtro, model.recording);
                model.paginacao = model.listarecording.paginacao;
                model.listOrdenacao = model.listarecording.listOrdenacao;
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("recording_listarpartial", model);
        }

        /// <summary>
        /// A null id opens an empty recording in include and edit mode; otherwise the stored
        /// recording is loaded. The level list is loaded in both cases.
        /// </summary>
        [HttpPost]
        public PartialViewResult recording_detalhe(long? ID_MEMO_RECORDING)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "recording_detalhe", ID_MEMO_RECORDING);
            recordingViewModel tela = new recordingViewModel();
            try
            {
                if (ID_MEMO_RECORDING == null)
                {
                    tela.FL_INC = tela.FL_ALT = true;
                    tela.recording = new tb_recording();
                }
                else
                    tela.recording = WISEObjetos.recording.listar(ID_MEMO_RECORDING.Value);

                tela.listanivel = WISEObjetos.recording.selectlistNivel();
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("recording_detalhe", tela);
        }

        /// <summary>
        /// Saves a recording and reopens its detail with the same id rule as mytext_salvar: the
        /// returned id for a new record, the posted id for an existing one.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult recording_salvar(tb_recording recording)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, recording.ID_MEMO_RECORDING == null ? ACAO.Incluir : ACAO.Alterar, "recording_salvar", recording);

            long ret = WISEObjetos.recording.salvar(recording);
            if (recording.ID_MEMO_RECORDING != null)
                ret = recording.ID_MEMO_RECORDING.Value;

            return recording_detalhe(ret);
        }

        /// <summary>
        /// Uses the release flow of liberar_mytext for recordings: one turma call per selected id
        /// plus one aluno call per aluno, then the turma dashboard with empty filters.
        /// </summary>
        [HttpPost]
        public PartialViewResult liberar_recording(List<string> selectedList, string CodigoTurma)
        {
            ModelState.Clear();

            //fazer a chamada para liberação do recording da turma.
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "liberar_recording", null);
            WISELista<tb_aluno> alunos_views = WISEObjetos.aluno.listar(null, null, new tb_aluno
            {
                ACCESS_TURMA = long.Parse(CodigoTurma)
            });

            for (int i = 0; i <= selectedList.Count() - 1; i++)
            {
                WISEObjetos.recording_aluno.liberar_recording_turma(int.Parse(selectedList[i].ToString()), int.Parse(CodigoTurma));

                foreach (var item in alunos_views.list)
                {
                    WISEObjetos.recording_aluno.liberar_recording_aluno(new tb_recording_aluno
                    {
                        ID_ALUNO = item.ID_ALUNO,
                        ID_MEMO_RECORDING = long.Parse(selectedList[i].ToString())
                    });
                }
            }

            return turmas_dashboard(CodigoTurma, "", "");
        }

        /// <summary>
        /// Opens one aluno's recording thread. ID_TURMA is nullable and goes through
        /// long.Parse(ToString()), so a null turma throws FormatException, which the catch logs
        /// before any of the view model is filled.
        /// </summary>
        [HttpPost]
        public PartialViewResult recording_alterar_corrigir(long ID_ALUNO, long ID_MEMO_RECORDING, long? ID_TURMA)
        {
            ModelState.Clear();
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "recording_alterar_corrigir", ID_MEMO_RECORDING);
            recordingMensagensCorrecaoViewModel tela = new recordingMensagensCorrecaoViewModel();
            

            try
            {
                tela.recording_aluno = WISEObjetos.recording_aluno.obtem_recording_corrigir(ID_ALUNO,ID_MEMO_RECORDING, long.Parse(ID_TURMA.ToString()));
                tela.Id_turma = ID_TURMA;
                List<tb_recording_mensagem> lista = WISEObjetos.recording_aluno.obtem_lista_mensagens_recording(ID_ALUNO, long.Parse(ID_MEMO_RECORDING.ToString()), long.Parse(ID_TURMA.ToString()));
                tela.mensagens = new List<mensagemUsuario>();

                foreach (tb_recording_mensagem item in lista)
                {
                    // IsEdicao is false for every recording message; only the text thread marks an
                    // attachment as editable.
                    tela.mensagens.Add(new mensagemUsuario
                    {
                        Id = int.Parse(item.ID_MSG.ToString()),
                        Data = item.DH_MSG.ToString(),
                        Descricao = item.DS_MSG,
                        Nome = "[" + (item.FL_DIR == 1 ? item.NM_PROFESSOR : item.NM_ALUNO) + "]",
                        IsAnexo = string.IsNullOrWhiteSpace(item.DS_ANEXO) ? false : true,
                        IsEdicao = false,
                        IdTurma = int.Parse(item.CODIGO_TURMA.ToString()),
                    });
                }

                // The prototype for the next message is built after the history, so if anything
                // above throws, tela.recording is left unset in the rendered view. DS_MSG starts
                // empty.
                tela.recording = new tb_recording_mensagem();
                tela.recording.ID_ALUNO = ID_ALUNO;
                tela.recording.ID_MEMO_RECORDING = ID_MEMO_RECORDING;
                tela.recording.CODIGO_TURMA = ID_TURMA;
                tela.recording.DS_MSG = "";
                tela.recording.ID_PROFESSOR = long.Parse(this.seg_sessao.CD_LOGIN);
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("recording_detalhe_aluno", tela);
        }

        /// <summary>
        /// Sends a plain message in a recording thread with DS_ANEXO cleared, then redraws the
        /// thread from the posted ids.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult recording_mensagem(tb_recording_mensagem recording)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "mytext_mensagem", null);

            recording.DS_ANEXO = null;

            WISEObjetos.recording_aluno.enviar_mensagem(recording);

            return recording_alterar_corrigir(long.Parse(recording.ID_ALUNO.ToString()), long.Parse(recording.ID_MEMO_RECORDING.ToString()),long.Parse(recording.CODIGO_TURMA.ToString()));
        }
        #endregion

        #region homework 

        /// <summary>
        /// Releases each selected homework to the turma and to each of its alunos, and for each
        /// aluno releases every exercise in the homework's package. Example: 1 homework, 20 alunos
        /// and 5 exercises make 1 turma call, 20 aluno calls, 20 package queries and 100 exercise
        /// calls.
        /// </summary>
        [HttpPost]
        public PartialViewResult liberar_homework(List<string> selectedList, string CodigoTurma)
        {
            ModelState.Clear();

            //fazer a chamada para liberação do homework da turma.
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "liberar_homework", null);
            WISELista<tb_aluno> alunos_views = WISEObjetos.aluno.listar(null, null, new tb_aluno
            {
                ACCESS_TURMA = long.Parse(CodigoTurma)
            });

            for (int i = 0; i <= selectedList.Count() - 1; i++)
            {
                WISEObjetos.homework_aluno.liberar_homework_turma(int.Parse(selectedList[i].ToString()), int.Parse(CodigoTurma));

                foreach (var item in alunos_views.list)
                {
                    WISEObjetos.homework_aluno.liberar_homework_aluno(new tb_homework_aluno
                    {
                        ID_ALUNO = item.ID_ALUNO,
                        ID_MEMO_HOMEWORK = long.Parse(selectedList[i].ToString())
                    });

                    // The exercise list depends only on the selected id and is fetched inside the
                    // aluno loop, so it is queried once per aluno.
                    WISELista<tb_homework_pacote_exercicio> exercicios_views = WISEObjetos.homework_aluno.listar_exercicio_pacote(long.Parse(selectedList[i]));
                    foreach (var item2 in exercicios_views.list)
                    {
                        // The package id comes from each exercise row, not from selectedList, and
                        // the aluno id comes from the outer loop.
                        WISEObjetos.homework_aluno.liberar_homework_aluno_exercicio(long.Parse(item2.ID_PACOTE.ToString()), long.Parse(item2.ID_EXERCICIO.ToString()), long.Parse(item.ID_ALUNO.ToString()));
                    }
                }
            }

            return turmas_dashboard(CodigoTurma, "", "");
        }

        /// <summary>
        /// Opens one aluno's homework thread: the homework record, the package grade for the aluno,
        /// the message history and a blank message prototype. A null ID_TURMA throws
        /// FormatException at the first parse, and the catch logs it.
        /// </summary>
        [HttpPost]
        public PartialViewResult homework_alterar_corrigir(long ID_ALUNO, long ID_MEMO_HOMEWORK, long? ID_TURMA)
        {
            ModelState.Clear();
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "homework_alterar_corrigir", ID_MEMO_HOMEWORK);
            homeworkMensagensCorrecaoViewModel tela = new homeworkMensagensCorrecaoViewModel();

            try
            {
                tela.homework_aluno = WISEObjetos.homework_aluno.obtem_homework_corrigir(ID_ALUNO, ID_MEMO_HOMEWORK, long.Parse(ID_TURMA.ToString()));
                // The grade is a long? and is handed to the view as it comes back, null included.
                long? nota_pacote = WISEObjetos.homework_aluno.obtem_homework_nota_corrigir(ID_ALUNO, ID_MEMO_HOMEWORK, long.Parse(ID_TURMA.ToString()));

                tela.NotaAlunoPacote = nota_pacote;
                tela.Id_turma = ID_TURMA;
                List<tb_homework_mensagem> lista = WISEObjetos.homework_aluno.obtem_lista_mensagens_homework(ID_ALUNO, long.Parse(ID_MEMO_HOMEWORK.ToString()), long.Parse(ID_TURMA.ToString()));
                tela.mensagens = new List<mensagemUsuario>();
                
                foreach (tb_homework_mensagem item in lista)
                {
                    tela.mensagens.Add(new mensagemUsuario
                    {
                        Id = int.Parse(item.ID_MSG.ToString()),
                        Data = item.DH_MSG.ToString(),
                        Descricao = item.DS_MSG,
                        Nome = "[" + (item.FL_DIR == 1 ? item.NM_PROFESSOR : item.NM_ALUNO) + "]",
                        IsAnexo = string.IsNullOrWhiteSpace(item.DS_ANEXO) ? false : true,
                        IsEdicao = false,
                        IdTurma = int.Parse(item.CODIGO_TURMA.ToString()),
                    });
                }

                tela.homework = new tb_homework_mensagem();
                tela.homework.ID_ALUNO = ID_ALUNO;
                tela.homework.ID_MEMO_HOMEWORK = ID_MEMO_HOMEWORK;
                tela.homework.CODIGO_TURMA = ID_TURMA;
                tela.homework.DS_MSG = "";
                tela.homework.ID_PROFESSOR = long.Parse(this.seg_sessao.CD_LOGIN);

            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("homework_detalhe_aluno", tela);
        }

        /// <summary>
        /// Sends a plain message in a homework thread with DS_ANEXO cleared, and redraws the thread
        /// from the posted ids.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult homework_mensagem(tb_homework_mensagem homework)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "homework_mensagem", null);

            homework.DS_ANEXO = null;

            WISEObjetos.homework_aluno.enviar_mensagem(homework);

            return homework_alterar_corrigir(long.Parse(homework.ID_ALUNO.ToString()), long.Parse(homework.ID_MEMO_HOMEWORK.ToString()),long.Parse(homework.CODIGO_TURMA.ToString()));
        }
        #endregion

        #region pacote_exercicio

        [HttpPost]
        public PartialViewResult pacote_exercicio_listar()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "pacote_exercicio_listar", null);
            pacote_exercicioViewMode tela = new pacote_exercicioViewMode();
            tela.pacote = new tb_pacote_exercicio();

            access_niveisViewMode model = new access_niveisViewMode();

            model.nivel = new tb_access_niveis();
            model.listNivel = new List<tb_access_niveis>();
            // Only levels with FL_ATIVO 1 are kept; this list serves only to narrow the select
            // entries below.
            foreach (var item in model.nivel.getList())
            {
                if (item.FL_ATIVO == 1)
                    model.listNivel.Add(item);
            }
                
            var lista = WISEObjetos.aluno.selectlistAccess("NIVEL2");

            tela.listNivel = new WISESelect();
            foreach (var itemDraft in lista)
            {
                for (int i = 0; i < model.listNivel.Count; i++)
                {
                    // Each select entry is compared against every active level, so it is added
                    // once per matching level; long.Parse runs outside any try, and a non-numeric
                    // value throws.
                    if (model.listNivel[i].CODIGO == long.Parse(itemDraft.value))
                        tela.listNivel.Add(itemDraft);
                }

            }
            // pacote_exercicio_listarpartial turns a posted 0 into null, which lists every
            // package.
            tela.listNivel.Insert(0, new SelectValue() { text = "(TODOS)", value = "0" });

            try
            {
                if (Request.Cookies["pacote_exercicio.ID_NIVEL"] != null)
                {
                    tela.pacote.ID_NIVEL = Convert.ToInt64(Request.Cookies["pacote_exercicio.ID_NIVEL"].Value);
                }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            // The package list is read through the search entity, which may carry the level taken
            // from the cookie.
            tela.pacotes = tela.pacote.getList();

            return PartialView("pacote_exercicio_listar", tela);
        }

        /// <summary>
        /// Filters the package list by the posted level and keeps the level cookie in step with it.
        /// Example: a posted 0 becomes null, the cookie is expired and all packages are listed; a
        /// posted 3 sets the cookie to 3 and lists only packages with ID_NIVEL 3.
        /// </summary>
        [HttpPost]
        public PartialViewResult pacote_exercicio_listarpartial(pacote_exercicioViewMode model)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "pacote_exercicio_listarpartial", model);
            try
            {
                if (model.pacote.ID_NIVEL != null && model.pacote.ID_NIVEL == 0)
                    model.pacote.ID_NIVEL = null;

                if (Request.Cookies["pacote_exercicio.ID_NIVEL"] == null)
                {
                    if (model.pacote.ID_NIVEL != null)
                        Response.Cookies.Add(new HttpCookie("pacote_exercicio.ID_NIVEL", model.pacote.ID_NIVEL.ToString()));
                }
                else
                {
                    if (model.pacote.ID_NIVEL == null)
                    {
                        // Indexing Response.Cookies adds a response cookie with that name if none
                        // exists yet. An expiry in the past makes the browser drop the cookie,
                        // which removes the saved filter.
                        Response.Cookies["pacote_exercicio.ID_NIVEL"].Expires = DateTime.Now.AddDays(-1);
                    }
                    else
                    {
                        Response.Cookies["pacote_exercicio.ID_NIVEL"].Value = model.pacote.ID_NIVEL.ToString();
                    }
                }
            // The list returned by getList is then filtered here by equality with ID_NIVEL when a
            // level is set.
            List<tb_pacote_exercicio> listPacotes = model.pacote.getList();
            model.pacotes = new List<tb_pacote_exercicio>();

            if (model.pacote.ID_NIVEL == null)
                model.pacotes = listPacotes;
            else
            foreach (var item in listPacotes)
	            {
                  if (item.ID_NIVEL == model.pacote.ID_NIVEL)
                      model.pacotes.Add(item);
	            }
            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }
            return PartialView("pacote_exercicio_listarpartial", model);
        }

        /// <summary>
        /// Shows one package with its exercises. The package is read by id, and the exercises are
        /// all exercises of the package's level, kept only when their ID_PACOTE matches.
        /// FL_CHECKPOINT 1 is mapped to the CK_CHECKPOINT checkbox flag.
        /// </summary>
        [HttpPost]
        public PartialViewResult pacote_exercicio_detalhe(long ID_PACOTE)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "pacote_exercicio_listar_detalhe", ID_PACOTE);
            pacote_exercicioViewMode tela = new pacote_exercicioViewMode();
            try
            {

                // getFirst reads the package by ID_PACOTE; if it fails, the catch logs it and the
                // view renders without package or exercises.
                tela.pacote = new tb_pacote_exercicio() { ID_PACOTE = ID_PACOTE }.getFirst();

                tela.exercicios = new List<tb_exercicio>();
                foreach (var item in GetModelAccess_Niveis(tela.pacote.ID_NIVEL).exercicios)
                {
                    if (item.ID_PACOTE == ID_PACOTE)
                        tela.exercicios.Add(item);
                }

                // Any FL_CHECKPOINT other than 1 leaves the checkbox unchecked; criar and salvar
                // map it back to 1 or 0.
                if (tela.pacote.FL_CHECKPOINT == 1)
                {
                    tela.pacote.CK_CHECKPOINT = true;
                }
                else
                {
                    tela.pacote.CK_CHECKPOINT = false;
                }


            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("pacote_exercicio_detalhe", tela);
        }

        [HttpPost]
        public PartialViewResult pacote_exercicio_novo()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "pacote_exercicio_novo", "");
            pacote_exercicioViewMode tela = new pacote_exercicioViewMode();
            try
            {
                tela.pacote = new tb_pacote_exercicio();
                tela.listNivel = WISEObjetos.aluno.selectlistAccess("NIVEL2");

            }
            catch (Exception ex)
            {
                telemetry.TrackException(ex);
            }

            return PartialView("pacote_exercicio_novo", tela);
        }

        /// <summary>
        /// Creates a package from the form and opens its detail with the id the procedure returns.
        /// A checked checkbox becomes FL_CHECKPOINT 1 and anything else 0; ID_PASSAPORTE comes from
        /// the session.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult pacote_exercicio_criar(pacote_exercicioViewMode model)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "pacote_exercicio_criar", model);

            if (model.pacote.CK_CHECKPOINT == true)
            {
                model.pacote.FL_CHECKPOINT = 1;
            }
            else
            {
                model.pacote.FL_CHECKPOINT = 0;
            }
            int idPacote = new proc_memoclass_pacote_exercicio_criar()
            {
                ID_PASSAPORTE = seg_sessao.ID_PASSAPORTE,
                DS_PACOTE = model.pacote.DS_PACOTE,
                ID_NIVEL = model.pacote.ID_NIVEL,
                DT_LIBERACAO = model.pacote.DT_LIBERACAO,
                FL_CHECKPOINT = model.pacote.FL_CHECKPOINT
            }.Execute();

            return pacote_exercicio_detalhe(idPacote);
        }

        /// <summary>
        /// Saves an existing package. Only the id, release date and checkpoint flag are sent, with
        /// the session ID_PASSAPORTE, so a name or level posted with the form is not passed to the
        /// procedure. ID_PACOTE.Value throws when the id is null.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult pacote_exercicio_salvar(pacote_exercicioViewMode model)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "pacote_exercicio_salvar", model);

            if (model.pacote.CK_CHECKPOINT == true)
            {
                model.pacote.FL_CHECKPOINT = 1;
            }
            else
            {
                model.pacote.FL_CHECKPOINT = 0;
            }
            new proc_memoclass_pacote_exercicio_salvar()
            {
                ID_PASSAPORTE = seg_sessao.ID_PASSAPORTE,
                ID_PACOTE = model.pacote.ID_PACOTE,
                DT_LIBERACAO = model.pacote.DT_LIBERACAO,
                FL_CHECKPOINT = model.pacote.FL_CHECKPOINT
            }.Execute();

            return pacote_exercicio_detalhe(model.pacote.ID_PACOTE.Value);
        }

        #endregion

        #region manutenção de exercícios - atividades

        /// <summary>
        /// Lists active levels ordered by CODIGO for exercise maintenance and passes idDominio on
        /// to the view.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_listar_niveis(long? idDominio)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "manutencao_exercicio_listar_niveis", null);
            access_niveisViewMode tela = new access_niveisViewMode();
            tela.nivel = new tb_access_niveis();
            tela.idDominio = idDominio;
            tela.listNivel = new List<tb_access_niveis>();
            foreach (var item in tela.nivel.getList().OrderBy(x => x.CODIGO))
            {
                if (item.FL_ATIVO == 1)
                    tela.listNivel.Add(item);
            }

            return PartialView("manutencao_exercicio_listar_niveis", tela);
        }

        /// <summary>
        /// Searches the active levels by a case-sensitive substring of NIVEL. If no level matches,
        /// or no text was posted, the full active list is rendered instead. Example: with levels
        /// A1, B1 and B2, a search for B returns B1 and B2, and a search for Z returns all three.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_listar_niveispartial(access_niveisViewMode model)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "manutencao_exercicio_listar_niveispartial", null);
            access_niveisViewMode tela = new access_niveisViewMode();
            tela.nivel = new tb_access_niveis();
            tela.listNivel = new List<tb_access_niveis>();
            model.listNivel = new List<tb_access_niveis>();
            // The query entity is the posted model.nivel, so any fields posted in it take part in
            // getList.
            foreach (var item in model.nivel.getList().OrderBy(x => x.CODIGO))
            {
                if (item.FL_ATIVO == 1)
                    tela.listNivel.Add(item);
            }
            int j = 0;
            foreach (var item in tela.listNivel)
            {
                if (model.nivel.NIVEL != null && item.NIVEL != "" &&
                     item.NIVEL.Contains(model.nivel.NIVEL))
                {
                    model.listNivel.Add(item);
                    j++;
                }
            }

            // j counts matches; 0 swaps in the unfiltered model, so the full list is rendered
            // instead of an empty result.
            if (j == 0)
                model = tela;

            return PartialView("manutencao_exercicio_listar_niveispartial", model);
        }

        /// <summary>
        /// Opens a level's exercise list through GetModelAccess_Niveis; a null ID_DOMINIO defaults
        /// to 1.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_detalhe(long ID_NIVEL, long? ID_DOMINIO)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "manutencao_exercicio_listar_detalhe", ID_NIVEL);
            access_niveisViewMode model = GetModelAccess_Niveis(ID_NIVEL);
            model.ID_NIVEL = ID_NIVEL;

            if (ID_DOMINIO == null)
                model.idDominio = 1;
            else
                model.idDominio = ID_DOMINIO;

            return PartialView("manutencao_exercicio_detalhe", model);
        }

        /// <summary>
        /// Searches a level's exercises by the title and text of the first posted exercise, so
        /// model.exercicios needs at least one item. When both filters are set, a title match alone
        /// passes, because a failed combined test falls through to the title branch. The text-only
        /// branch runs when there is no title filter or the item's title is empty. Contains is
        /// case-sensitive.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_detalhepartial(access_niveisViewMode model)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "manutencao_exercicio_listar_detalhe", model.nivel.CODIGO);
            access_niveisViewMode tela = new access_niveisViewMode();
            access_niveisViewMode list = GetModelAccess_Niveis(model.nivel.CODIGO);
            tela.exercicios = new List<tb_exercicio>();
            tela.nivel = model.nivel;

            int j = 0;
            foreach (var item in list.exercicios)
            {
                if (model.exercicios[0].DS_TITULO != null && item.DS_TITULO != "" && model.exercicios[0].DS_TEXTO != null && item.DS_TEXTO != "" &&
                     item.DS_TITULO.Contains(model.exercicios[0].DS_TITULO) && item.DS_TEXTO.Contains(model.exercicios[0].DS_TEXTO))
                {

                    tela.exercicios.Add(item);
                    j++;
                }
                else if (model.exercicios[0].DS_TITULO != null && item.DS_TITULO != "")
                {
                    if (item.DS_TITULO.Contains(model.exercicios[0].DS_TITULO))
                    {
                        tela.exercicios.Add(item);
                        j++;
                    }
                }
                else if (model.exercicios[0].DS_TEXTO != null && item.DS_TEXTO != "" && item.DS_TEXTO.Contains(model.exercicios[0].DS_TEXTO))
                {
                    tela.exercicios.Add(item);
                    j++;
                }
            }

            // No match renders the level's full list. Example: a title search matching one of
            // three exercises yields that one, while a search matching none yields all three.
            if (j == 0)
                model = list;
            else
                model = tela;

            return PartialView("manutencao_exercicio_detalhepartial", model);
        }

        /// <summary>
        /// Lists the exercise types for a new exercise in the given level.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_novo_tipo(int ID_NIVEL)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "manutencao_exercicio_novo_tipo", "");
            tipo_exercicioViewMode tela = new tipo_exercicioViewMode();
            tela.tipoExercicio = new tb_tipo_exercicio();

            tela.listTipoExercicio = new List<tb_tipo_exercicio>();
            tela.listTipoExercicio = tela.tipoExercicio.getList();
            
            tela.idNivel = ID_NIVEL;

            return PartialView("manutencao_exercicio_novo_tipo", tela);
        }

        /// <summary>
        /// Prepares a blank exercise of the chosen type: id 0, empty media fields, four blank
        /// options, six empty file slots and the level's packages. The partial's name is built from
        /// the type, so ID_TIPO 3 renders manutencao_exercicio_tipo3 and each type needs its own
        /// view.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_novo(int ID_TIPO, int ID_NIVEL)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "manutencao_exercicio_novo", "");
            access_niveisViewMode tela = new access_niveisViewMode();
            tela.exercicios = new List<tb_exercicio>();
            tela.exercicios.Add(new tb_exercicio());
            tela.exercicios[0].ID_EXERCICIO = 0;
            tela.exercicios[0].ID_TIPO = ID_TIPO;
            tela.exercicios[0].DS_AUDIO = "";
            tela.exercicios[0].DS_IMAGEM = "";
            tela.exercicios[0].DS_VIDEO = "";
            tela.exercicios[0].ID_NIVEL = ID_NIVEL;
            // This anchor contains manutencao, which manutencao_exercicio_salvar checks to return
            // to the level page rather than a package page.
            tela.ancora = "manutencao_exercicio_listar";
            tela.idDominio = 1;


            tela.opcaoExercicios = new List<tb_exercicio_opcao>();
            for (int i = 0; i < 4; i++)
            {
                tela.opcaoExercicios.Add(new tb_exercicio_opcao());
                tela.opcaoExercicios[i].DS_TEXTO = "";
                tela.opcaoExercicios[i].DS_IMAGEM = "";
                tela.opcaoExercicios[i].DS_TEXTO2 = "";
            }

            tela.srcArquivos = new List<string>();
            // Six slots match the file list built in manutencao_exercicio_tipo: the image, the
            // audio and the images of four options.
            for (int i = 0; i < 6; i++)
            {
                tela.srcArquivos.Add("");
            }

            tela.pacotes = new List<tb_pacote_exercicio>();
            pacote_exercicioViewMode pesquisaPacote = new pacote_exercicioViewMode();
            pesquisaPacote.pacote= new tb_pacote_exercicio();
            foreach (var item in pesquisaPacote.pacote.getList())
			{
			  if (item.ID_NIVEL == ID_NIVEL)
                  tela.pacotes.Add(item);
            }

            tela.exercicioAnt = new tb_exercicio();
            tela.exercicioProx = new tb_exercicio();

            return PartialView("manutencao_exercicio_tipo" + ID_TIPO, tela);
        }

        /// <summary>
        /// Opens an existing exercise in its type's view. It loads the previous and next exercise
        /// of the same level for navigation, the options padded to four, the exercise's package and
        /// the sources of its files.
        /// </summary>
        [HttpPost]
        public PartialViewResult manutencao_exercicio_tipo(long ID_TIPO, long ID_EXERCICIO, long ID_NIVEL, string ancora, long? ID_DOMINIO)
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "manutencao_exercicio_listar_detalhe", ID_EXERCICIO);

            access_niveisViewMode tela = new access_niveisViewMode();
            tela.nivel = new tb_access_niveis();
            tela.nivel.CODIGO = ID_NIVEL;
            tela.ancora = ancora;
            if (ID_DOMINIO == null)
                tela.idDominio = 1;
            else
                tela.idDominio = ID_DOMINIO;

            exercicioViewMode pesquisaExercicio = new exercicioViewMode();
            pesquisaExercicio.exercicio = new tb_exercicio();
            pesquisaExercicio.exercicio.ID_NIVEL = ID_NIVEL;
            List<tb_exercicio> exerc = pesquisaExercicio.exercicio.getList().OrderBy(x => x.ID_EXERCICIO).ToList();

            tela.exercicios = new List<tb_exercicio>();
            // Exercises are ordered by ID_EXERCICIO, and the neighbours are taken by position,
            // with blank entities at either end. Example: with ids 4, 7 and 9, requesting 7 gives
            // previous 4 and next 9; requesting 4 gives a blank previous and next 7.
            for (int i = 0; i < exerc.Count; i++)
            {
                if (exerc[i].ID_EXERCICIO == ID_EXERCICIO)
                {
                    tela.exercicios.Add(exerc[i]);
                    tela.exercicioAnt = i > 0 ? exerc[i - 1] : new tb_exercicio();
                    tela.exercicioProx = (i >= exerc.Count - 1) ? new tb_exercicio() : exerc[i + 1];
                    break;
                }
            }

            exercicioOpcaoViewMode pesquisaOpcao = new exercicioOpcaoViewMode();
            pesquisaOpcao.exercicioOpcao = new tb_exercicio_opcao();
            pesquisaOpcao.exercicioOpcao.ID_EXERCICIO = ID_EXERCICIO;
            tela.opcaoExercicios = pesquisaOpcao.exercicioOpcao.getList().OrderBy(x => x.ID_OPCAO).ToList();
            // Options are ordered by ID_OPCAO and padded with blank ones up to four; more than
            // four are kept as they are.
            if (tela.opcaoExercicios.Count < 4)
            {
                int faltantes = 4 - tela.opcaoExercicios.Count;
                for (int i = 0; i < faltantes; i++)
                {
                    tb_exercicio_opcao opcao = new tb_exercicio_opcao();
                    opcao.DS_IMAGEM = "";
                    opcao.DS_TEXTO = "";
                    opcao.DS_TEXTO2 = "";
                    tela.opcaoExercicios.Add(opcao);
                }
            }

            tela.pacotes = new List<tb_pacote_exercicio>();
            pacote_exercicioViewMode pesquisaPacote = new pacote_exercicioViewMode();
            pesquisaPacote.pacote = new tb_pacote_exercicio();
            foreach (var item in pesquisaPacote.pacote.getList())
            {
                // tela.exercicios[0] relies on the requested id having been found above; otherwise
                // the list is empty and this throws ArgumentOutOfRangeException, with no catch in
                // this action.
                if (item.ID_PACOTE == tela.exercicios[0].ID_PACOTE)
                {
                    tela.pacotes.Add(item);
                    break;
                }
            }

            // File names go in a fixed order: image, audio, then each option's image. With four
            // options there are six names, matching the six slots of a new exercise.
            List<string> listFiles = new List<string>();
            listFiles.Add(tela.exercicios[0].DS_IMAGEM);
            listFiles.Add(tela.exercicios[0].DS_AUDIO);
            for (int i = 0; i < tela.opcaoExercicios.Count; i++)
            {
                listFiles.Add(tela.opcaoExercicios[i].DS_IMAGEM);
            }

            // The folder name is nivel_ plus the level id, for example nivel_5.
            tela.srcArquivos = AWSSDK.GetFiles("nivel_" + ID_NIVEL, listFiles);

            return PartialView("manutencao_exercicio_tipo" + ID_TIPO, tela);
        }

        /// <summary>
        /// Saves an existing exercise from positional lists. listExercicio holds id, type, title,
        /// text, image, audio, video and level at indexes 0 to 7, and the package id at 8, which is
        /// read only when returning to a package. listOpcoes holds option triples of text, image
        /// and second text. Files are uploaded before the database writes.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult manutencao_exercicio_salvar(List<string> listExercicio, List<string> listOpcoes, List<string> listFilesNomes, List<string> listFilesSrc, string folderWay, string ancora)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Alterar, "manutencao_exercicio_salvar", null);

            if (listFilesNomes != null)
            {
                // Each name is paired with the source at the same index, so listFilesSrc needs at
                // least as many entries as listFilesNomes.
                for (int i = 0; i < listFilesNomes.Count; i++)
                {
                    AWSSDK.Upload(folderWay, listFilesNomes[i], listFilesSrc[i]);
                }
            }
            new proc_memoclass_exercicio_salvar()
            {
                ID_EXERCICIO = Convert.ToInt64(listExercicio[0]),
                ID_TIPO = Convert.ToInt64(listExercicio[1]),
                DS_TITULO = listExercicio[2],
                DS_TEXTO = listExercicio[3],
                DS_IMAGEM = listExercicio[4],
                DS_AUDIO = listExercicio[5],
                DS_VIDEO = listExercicio[6],
                ID_NIVEL = Convert.ToInt64(listExercicio[7]),
            }.Execute();

            if (listOpcoes != null)
            {
                // Options are numbered from 1 in posted order, and the first triple with all three
                // parts blank stops the loop. Example: twelve entries whose third triple is blank
                // save options 1 and 2 only. A length not divisible by 3 makes the i + 1 or i + 2
                // read go out of range.
                int opcao_id = 1;
                for (int i = 0; i < listOpcoes.Count; i = i + 3)
                {
                    if (string.IsNullOrWhiteSpace(listOpcoes[i]) && string.IsNullOrWhiteSpace(listOpcoes[i + 1]) && string.IsNullOrWhiteSpace(listOpcoes[i + 2]))
                        break;

                    new proc_memoclass_exercicio_opcao_salvar()
                    {
                        ID_EXERCICIO = Convert.ToInt64(listExercicio[0]),
                        ID_OPCAO = opcao_id,
                        DS_TEXTO = listOpcoes[i],
                        DS_IMAGEM = listOpcoes[i + 1],
                        DS_TEXTO2 = listOpcoes[i + 2],
                    }.Execute();

                    opcao_id++;
                }
            }


            access_niveisViewMode tela = GetModelAccess_Niveis(Convert.ToInt64(listExercicio[7]));
            // An ancora containing manutencao returns to the level's exercise page with a success
            // message; any other value returns to the package detail. A null ancora throws
            // NullReferenceException here.
            if (ancora.Contains("manutencao"))
            {
                tela.mensagemRetorno = "Exercício salvo com sucesso";
                tela.ID_NIVEL = tela.nivel.CODIGO.Value;
                return PartialView("manutencao_exercicio_detalhe", tela);
            }
            else
            {
                // The package detail is rebuilt from the level's exercises filtered by package id,
                // as pacote_exercicio_detalhe builds it, but without setting CK_CHECKPOINT.
                long pacoteId = Convert.ToInt64(listExercicio[8]);

                ModelState.Clear();
                base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Consultar, "pacote_exercicio_listar_detalhe",
                                    pacoteId);
                pacote_exercicioViewMode tela2 = new pacote_exercicioViewMode();

                tela2.pacote = new tb_pacote_exercicio() { ID_PACOTE = pacoteId }.getFirst();

                tela2.exercicios = new List<tb_exercicio>();
                foreach (var item in tela.exercicios)
                {
                    if (item.ID_PACOTE == pacoteId)
                        tela2.exercicios.Add(item);
                }
                return PartialView("pacote_exercicio_detalhe", tela2);
            }
        }

        /// <summary>
        /// Creates an exercise from the positional layout of manutencao_exercicio_salvar, ignoring
        /// index 0 and reading the package id at index 8. The id returned by the procedure links
        /// the options, and the level page is rendered with a success message.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public PartialViewResult manutencao_exercicio_salvar_novo(List<string> listExercicio, List<string> listOpcoes, List<string> listFilesNomes, List<string> listFilesSrc, string folderWay)
        {
            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "manutencao_exercicio_salvar_novo", null);

            if (listFilesNomes != null)
            {
                for (int i = 0; i < listFilesNomes.Count; i++)
                {
                    AWSSDK.Upload(folderWay, listFilesNomes[i], listFilesSrc[i]);
                }
            }
            long idExercicio = new proc_memoclass_exercicio_salvar_novo()
            {
                ID_TIPO = Convert.ToInt64(listExercicio[1]),
                DS_TITULO = listExercicio[2],
                DS_TEXTO = listExercicio[3],
                DS_IMAGEM = listExercicio[4],
                DS_AUDIO = listExercicio[5],
                DS_VIDEO = listExercicio[6],
                ID_NIVEL = Convert.ToInt64(listExercicio[7]),
                ID_PACOTE = Convert.ToInt64(listExercicio[8]),
            }.Execute();

            if (listOpcoes != null)
            {
                int opcao_id = 1;
                for (int i = 0; i < listOpcoes.Count; i = i + 3)
                {
                    if (string.IsNullOrWhiteSpace(listOpcoes[i]) && string.IsNullOrWhiteSpace(listOpcoes[i + 1]) && string.IsNullOrWhiteSpace(listOpcoes[i + 2]))
                        break;

                    new proc_memoclass_exercicio_opcao_salvar_novo()
                    {
                        ID_EXERCICIO = idExercicio,
                        ID_OPCAO = opcao_id,
                        DS_TEXTO = listOpcoes[i],
                        DS_IMAGEM = listOpcoes[i + 1],
                        DS_TEXTO2 = listOpcoes[i + 2],
                    }.Execute();

                    opcao_id++;
                }
            }

            access_niveisViewMode tela = GetModelAccess_Niveis(Convert.ToInt64(listExercicio[7]));
            tela.mensagemRetorno = "Exercício criado com sucesso";
            tela.ID_NIVEL = tela.nivel.CODIGO.Value;
            return PartialView("manutencao_exercicio_detalhe", tela);
        }

        /// <summary>
        /// Builds the level model used by the maintenance and package screens: listNivel from a
        /// level query whose only set field is CODIGO, and that level's exercises ordered by
        /// ID_EXERCICIO. nivel keeps only the CODIGO passed in, which callers read back as the
        /// level id.
        /// </summary>
        public access_niveisViewMode GetModelAccess_Niveis(long? ID_NIVEL)
        {
            access_niveisViewMode tela = new access_niveisViewMode();
            tela.nivel = new tb_access_niveis();
            tela.listNivel = new List<tb_access_niveis>();
            tela.nivel.CODIGO = ID_NIVEL;
            tela.listNivel = tela.nivel.getList();

            exercicioViewMode pesquisaExercicio = new exercicioViewMode();
            pesquisaExercicio.exercicio = new tb_exercicio();
            tela.exercicios = new List<tb_exercicio>();
            pesquisaExercicio.exercicio.ID_NIVEL = ID_NIVEL;
            foreach (var item in pesquisaExercicio.exercicio.getList().OrderBy(x => x.ID_EXERCICIO))
            {
                // The exercises are filtered here by exact ID_NIVEL, so only rows of that level
                // remain; with a null ID_NIVEL only rows whose level is also null pass.
                if (item.ID_NIVEL == ID_NIVEL)
                    tela.exercicios.Add(item);
            }

            return tela;
        }
        #endregion

        #region processos

        /// <summary>
        /// Renders the process screen with no model.
        /// </summary>
        [HttpPost]
        public PartialViewResult processos()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "processos", null);
            
            return PartialView("processos",null);
        }

        /// <summary>
        /// Runs the turma cleanup procedure and shows its return value on the process screen. This
        /// action and the next have no HttpPost attribute, so MVC accepts them for any verb.
        /// </summary>
        public PartialViewResult processos_limpar_turmas()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "processos", null);

            processo tela = new processo();
            tela.ret = new proc_memoclass_limpar_turmas().Execute();
            return PartialView("processos", tela);
        }

        /// <summary>
        /// Runs the procedure that releases all exercises and shows its return value on the process
        /// screen.
        /// </summary>
        public PartialViewResult processos_liberar_todos_exercicios()
        {
            ModelState.Clear();

            base.ValidaSessao(PERMISSAO.Cadastro, ACAO.Incluir, "processos", null);

            processo tela = new processo();
            tela.ret = new proc_memoclass_liberar_todos_exercicios().Execute();

            return PartialView("processos", tela);
        }


        #endregion
    }
}
