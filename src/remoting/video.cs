/*
 * Database operations on video recordings. They list recordings with their level name, turma list
 * and teacher name, read one recording's record, delete a record while returning its media file
 * name, and set its published flag. Each method runs its own statement or statements through
 * Banco.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    public class video : ServicoBase
    {
        public video(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>The videos, only the teacher's own when id_professor is set, newest first or by title.</summary>
        public WISELista<Video> listar(Video video, int quantidade, string orderBy)
        {
            // The values are complete ORDER BY expressions, including DESC, and are inserted after
            // ORDER BY.
            var ordens = new List<SelectValue>
            {
                new SelectValue { value = "v.DH_CRIACAO DESC", text = "Mais novos" },
                new SelectValue { value = "v.TITLE", text = "Título" }
            };
            // Aliases give the Video property names. An id_professor of 0 makes the first test
            // true and lists every teacher's videos. video is dereferenced without a check, so a
            // null argument throws NullReferenceException.
            var linhas = Banco.consultar<Video>(
                "SELECT v.ID_VIDEO_RECORDING AS videoRecordingId, v.TITLE AS title, v.DESCRIPTION AS description, v.MEDIA_NAME AS mediaName, " +
                "v.THUMBNAIL AS thumbnail, v.DURATION AS duration, n.NIVEL AS nivel, v.ID_TURMA_LIST AS turmas, u.DS_NOME AS professor, " +
                "v.DH_CRIACAO AS createdAt, v.FL_PUBLISH AS is_publish " +
                "FROM tb_video_recordings v LEFT JOIN tb_access_niveis n ON n.CODIGO = v.ACCESS_LEVEL LEFT JOIN tb_seg_usuario u ON u.ID_USUARIO = v.ID_TEACHER " +
                "WHERE (@id_professor = 0 OR v.ID_TEACHER = @id_professor) ORDER BY " + ordem(new WISEFiltro { ordenacao = orderBy }, ordens),
                new { video.id_professor });
            // The list starts at the first row and uses quantidade as its page size.
            return new WISELista<Video>(linhas, new WISEPaginacao { primeiro = 1, quantidade = quantidade }, ordens);
        }

        public tb_video_recordings detail(long ID_VIDEO_RECORDING)
        {
            return new tb_video_recordings { ID_VIDEO_RECORDING = ID_VIDEO_RECORDING }.getFirst();
        }

        /// <summary>Deletes the video's record and answers its file's name, for S3.</summary>
        public string delete(long ID_VIDEO_RECORDING)
        {
            // The media name has to be read before the DELETE, while the row still exists. If no
            // row matches, Convert.ToString turns the null or DBNull into an empty string.
            string arquivo = Convert.ToString(Banco.escalar("SELECT MEDIA_NAME FROM tb_video_recordings WHERE ID_VIDEO_RECORDING = @ID_VIDEO_RECORDING", new { ID_VIDEO_RECORDING }));
            Banco.executar("DELETE FROM tb_video_recordings WHERE ID_VIDEO_RECORDING = @ID_VIDEO_RECORDING", new { ID_VIDEO_RECORDING });
            return arquivo;
        }

        public void publish_unpublish(long ID_VIDEO_RECORDING, long ID_USUARIO, bool publicar)
        {
            // Publishing and unpublishing both overwrite PUBLISHED_BY with ID_USUARIO.
            Banco.executar("UPDATE tb_video_recordings SET FL_PUBLISH = @publicar, PUBLISHED_BY = @ID_USUARIO WHERE ID_VIDEO_RECORDING = @ID_VIDEO_RECORDING",
                new { ID_VIDEO_RECORDING, ID_USUARIO, publicar });
        }
    }
}
