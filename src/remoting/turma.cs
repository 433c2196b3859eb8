/*
 * Serves turma records: a filtered, sortable list with each turma's level name and student count,
 * the active turmas of one professor, a select list of situations, and a PDF that lists a
 * professor's turmas with their students. The PDF runs relatorio_turmas, then listarByProfessor
 * for the turmas, then aluno.listar once per turma for its students. Every text line goes through
 * one closure that holds the current page, graphics and vertical position. PdfSharp gets its font
 * bytes from the nested resolver, which the static constructor installs for the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace fentera.remoting
{
    public class turma : ServicoBase
    {
        public turma(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// Runs once, before the first instance or static use of turma; the resolver it sets is
        /// global, so every PdfSharp document in the process resolves fonts through fonte from then
        /// on.
        /// </summary>
        static turma()
        {
            GlobalFontSettings.FontResolver = new fonte();
        }

        public WISELista<tb_turma> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_turma turma)
        {
            // A null filter object becomes an empty one, so every optional condition below is
            // skipped and all turmas are listed.
            turma = turma ?? new tb_turma();
            // The "1 = 1" seed lets each filter be joined with AND, and keeps the WHERE clause
            // valid when no filter is set.
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(turma.STATUS)) where.Add("t.STATUS = @STATUS");
            // Substring match: DESCRICAO "ing" selects both "Inglês" and "Inglês II".
            if (!string.IsNullOrWhiteSpace(turma.DESCRICAO)) where.Add("t.DESCRICAO LIKE CONCAT('%', @DESCRICAO, '%')");
            if (turma.NIVEL_CODIGO != null) where.Add("t.NIVEL_CODIGO = @NIVEL_CODIGO");
            if (turma.ID_PROFESSOR != null) where.Add("t.ID_PROFESSOR = @ID_PROFESSOR");
            // ordem's result is placed right after "t." in the SQL, so each value here must be a
            // tb_turma column name; the same list also goes to WISELista with the result.
            var ordens = new List<SelectValue> { new SelectValue { value = "DESCRICAO", text = "Descrição" }, new SelectValue { value = "CODIGO", text = "Código" } };
            // The LEFT JOIN keeps turmas with no matching level, whose NIVEL_DESCRICAO is then
            // null. QT_ALUNOS counts the tb_aluno rows whose ACCESS_TURMA equals the turma's
            // CODIGO. All four parameters are passed even when their condition was not added.
            var linhas = Banco.consultar<tb_turma>("SELECT t.*, n.NIVEL AS NIVEL_DESCRICAO, (SELECT COUNT(*) FROM tb_aluno a WHERE a.ACCESS_TURMA = t.CODIGO) AS QT_ALUNOS " +
                "FROM tb_turma t LEFT JOIN tb_access_niveis n ON n.CODIGO = t.NIVEL_CODIGO WHERE " + string.Join(" AND ", where) + " ORDER BY t." + ordem(filtro, ordens),
                new { turma.STATUS, turma.DESCRICAO, turma.NIVEL_CODIGO, turma.ID_PROFESSOR });
            // The query returns every matching row; paginacao is handed to WISELista together with
            // the sort options.
            return new WISELista<tb_turma>(linhas, paginacao, ordens);
        }

        public WISESelect selectlistSituacao()
        {
            return lista("TURMA_SITUACAO");
        }

        /// <summary>As turmas ativas do professor, com a descrição do nível e a quantidade de alunos.</summary>
        public WISELista<tb_turma> listarByProfessor(int ID_PROFESSOR)
        {
            var linhas = Banco.consultar<tb_turma>(
                "SELECT t.*, n.NIVEL AS NIVEL_DESCRICAO, (SELECT COUNT(*) FROM tb_aluno a WHERE a.ACCESS_TURMA = t.CODIGO) AS QT_ALUNOS " +
                "FROM tb_turma t LEFT JOIN tb_access_niveis n ON n.CODIGO = t.NIVEL_CODIGO " +
                "WHERE t.ID_PROFESSOR = @ID_PROFESSOR AND t.STATUS = 'N' ORDER BY t.DESCRICAO", new { ID_PROFESSOR });
            // No pagination object is given, and the order is fixed by DESCRICAO.
            return new WISELista<tb_turma>(linhas, null);
        }

        /// <summary>PDF com as turmas do professor e os alunos de cada uma.</summary>
        public byte[] relatorio_turmas(long ID_PROFESSOR)
        {
            // The family name is not used by fonte, which maps any family to a DejaVu Sans file;
            // only the Bold style picks the bold file.
            var titulo = new XFont("DejaVu Sans", 14, XFontStyleEx.Bold);
            var negrito = new XFont("DejaVu Sans", 11, XFontStyleEx.Bold);
            var normal = new XFont("DejaVu Sans", 10);
            var doc = new PdfDocument();
            doc.Info.Title = "Relatório de turmas";
            // g and pagina stay null until linha draws its first line, so no empty page is created
            // before there is text.
            XGraphics g = null;
            PdfPage pagina = null;
            double y = 0;
            // Draws one line at height y and then moves y down by 1.6 times the font size: 16
            // points for the 10-point font, 22.4 for the 14-point title.
            Action<string, XFont, double> linha = (texto, f, x) =>
            {
                // The page check runs before drawing. On a page 842 points high, a line is still
                // drawn at y = 792, but the next call with y above 792 opens a new page and
                // restarts at the 50-point top margin.
                if (g == null || y > pagina.Height.Point - 50)
                {
                    // The previous page's XGraphics is released before the new page gets its own.
                    if (g != null) g.Dispose();
                    pagina = doc.AddPage();
                    g = XGraphics.FromPdfPage(pagina);
                    y = 50;
                }
                g.DrawString(texto, f, XBrushes.Black, x, y);
                y += f.Size * 1.6;
            };
            // When Banco.escalar gives null, the title shows the numeric ID_PROFESSOR instead of a
            // name.
            var professor = Banco.escalar("SELECT DS_NOME FROM tb_professor WHERE ID_PROFESSOR = @ID_PROFESSOR", new { ID_PROFESSOR });
            // This first call always creates page one, so g is not null when it is disposed after
            // the loop.
            linha("Turmas de " + (professor ?? ID_PROFESSOR), titulo, 40);
            // The long id is cast to int, because listarByProfessor takes an int.
            var turmas = listarByProfessor((int)ID_PROFESSOR).list;
            if (turmas.Count == 0)
                linha("Nenhuma turma.", normal, 40);
            foreach (var t in turmas)
            {
                // Adds 6 points of space above each turma heading; the page check in linha sees
                // this extra space.
                y += 6;
                linha(t.DESCRICAO + " - " + t.NIVEL_DESCRICAO + " (" + t.QT_ALUNOS + " alunos)", negrito, 40);
                // Each turma costs one more query through a new aluno service on the same session.
                // Students are indented to 60 points, under the headings at 40.
                foreach (var a in new aluno(sessao).listar(null, null, new tb_aluno { ACCESS_TURMA = t.CODIGO }).list)
                    linha(a.CD_MATRICULA + "   " + a.DS_NOME, normal, 60);
            }
            // The last page's graphics must be disposed before the document is saved.
            g.Dispose();
            using (var ms = new MemoryStream())
            {
                // Writes the whole PDF to memory and returns it as a byte array.
                doc.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>A fonte DejaVu Sans do Debian (fonts-dejavu-core) para os textos do PDF.</summary>
        class fonte : IFontResolver
        {
            /// <summary>
            /// The requested family and italic flag are ignored; the returned face name is the base
            /// name of the file that GetFont reads.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familia, bool negrito, bool italico)
            {
                return new FontResolverInfo(negrito ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string nome)
            {
                // Reads DejaVuSans.ttf or DejaVuSans-Bold.ttf from the system font folder; if the
                // file is missing, File.ReadAllBytes throws FileNotFoundException while the PDF is
                // being drawn.
                return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + nome + ".ttf");
            }
        }
    }
}
