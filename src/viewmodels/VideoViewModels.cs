/*
 * Video form models. videoViewModels carries professor and domain ids, the video being edited, and
 * the level and class dropdowns. addVideoModel holds one video's posted fields, using long ids,
 * and carries classes both as an int array and as the idTurmaList string.
 */
using System.Web;
using fentera.entity;

namespace fentera.viewmodels
{
    public class addVideoModel
    {
        public addVideoModel()
        {
            id = 0;
        }
        public long id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public long idNevel { get; set; }
        public long idTurma { get; set; }
        public string idTurmaList { get; set; }
        public int[] classes { get; set; }
        public string filename { get; set; }
        public string filePath { get; set; }
    }
    public class videoViewModels : BaseViewModel
    {
        public long ProfessorId { get; set; }

        public long DominioId { get; set; }
        public addVideoModel video { get; set; }
        /// <summary>
        /// Campos SELECT utilizados no Razor para montar dropdownlist.
        /// </summary>
        public WISESelect listNivel { get; set; }
        public WISESelect listTurma { get; set; }
    }
}
