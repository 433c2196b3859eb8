/*
 * Blog post service in which a shared SELECT adds DH_ALT_TEXT to every read: the change time
 * formatted as day/month/year with 24-hour time. Back-office screens use the single and paged
 * listings and salvar, while the app polls the DH_REF listing for changed posts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class blog : ServicoBase
    {
        public blog(tb_seg_sessao sessao) : base(sessao) { }

        const string SELECT = "SELECT b.*, DATE_FORMAT(b.DH_ALT, '%d/%m/%Y %H:%i') AS DH_ALT_TEXT FROM tb_blog b";

        public tb_blog listar(long ID_BLOG)
        {
            return Banco.consultar<tb_blog>(SELECT + " WHERE b.ID_BLOG = @ID_BLOG", new { ID_BLOG }).FirstOrDefault();
        }

        public WISELista<tb_blog> listar(WISEPaginacao paginacao, WISEFiltro filtro, tb_blog blog)
        {
            // A null filter lists all posts. A null FL_ATIVO includes active and inactive posts
            // alike.
            blog = blog ?? new tb_blog();
            var where = new List<string> { "1 = 1" };
            if (!string.IsNullOrWhiteSpace(blog.DS_TITULO)) where.Add("b.DS_TITULO LIKE CONCAT('%', @DS_TITULO, '%')");
            if (blog.FL_ATIVO != null) where.Add("b.FL_ATIVO = @FL_ATIVO");
            var ordens = new List<SelectValue> { new SelectValue { value = "b.ID_BLOG DESC", text = "Mais recentes" }, new SelectValue { value = "b.DS_TITULO", text = "Título" } };
            var linhas = Banco.consultar<tb_blog>(SELECT + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + ordem(filtro, ordens), new { blog.DS_TITULO, blog.FL_ATIVO });
            return new WISELista<tb_blog>(linhas, paginacao, ordens);
        }

        /// <summary>Os posts escritos ou alterados desde DH_REF (os desabilitados também, para o celular os tirar).</summary>
        public List<tb_blog> listar(DateTime DH_REF)
        {
            // Only posts changed strictly after DH_REF are returned, so a post changed at exactly
            // that instant is not sent again. Results are ordered by id.
            return Banco.consultar<tb_blog>(SELECT + " WHERE b.DH_ALT > @DH_REF ORDER BY b.ID_BLOG", new { DH_REF });
        }

        public long salvar(tb_blog blog)
        {
            // Without ID_BLOG the post is inserted as active unless FL_ATIVO says otherwise. On
            // update every text field is overwritten, even with null, and only FL_ATIVO keeps its
            // value when null.
            if (blog.ID_BLOG == null)
                return Banco.inserir("INSERT INTO tb_blog (DS_TITULO, DS_DESCR, DS_CONTENT, DS_THUMBNAIL, DS_FULLIMAGE, FL_ATIVO) " +
                    "VALUES (@DS_TITULO, @DS_DESCR, @DS_CONTENT, @DS_THUMBNAIL, @DS_FULLIMAGE, COALESCE(@FL_ATIVO, 1))", blog);
            Banco.executar("UPDATE tb_blog SET DS_TITULO = @DS_TITULO, DS_DESCR = @DS_DESCR, DS_CONTENT = @DS_CONTENT, DS_THUMBNAIL = @DS_THUMBNAIL, " +
                "DS_FULLIMAGE = @DS_FULLIMAGE, FL_ATIVO = COALESCE(@FL_ATIVO, FL_ATIVO) WHERE ID_BLOG = @ID_BLOG", blog);
            return blog.ID_BLOG.Value;
        }
    }
}
