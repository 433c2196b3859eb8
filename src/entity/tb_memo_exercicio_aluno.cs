/*
 * Declares the row shape over ModelBase<tb_memo_exercicio_aluno> with settable properties and one
 * override, filtrar. filtrar receives the list of where-condition strings and the parameter
 * dictionary, and it can add to both.
 */
using System;
using System.Collections.Generic;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memo_exercicio_aluno : ModelBase<tb_memo_exercicio_aluno>
    {
        public string DS_AUDIO { get; set; }
        public string DS_IMAGEM { get; set; }
        public string DS_PACOTE { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_TITULO { get; set; }
        public string DS_VIDEO { get; set; }
        public DateTime? DT_LIBERACAO { get; set; }
        public long? FL_CHECKPOINT { get; set; }
        public long? ID_ALUNO { get; set; }
        public long? ID_EXERCICIO { get; set; }
        public long? ID_EXERCICIO_DIFER { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_PACOTE { get; set; }
        public long? ID_SEQ { get; set; }
        public long? ID_SITUACAO { get; set; }
        public long? ID_TIPO { get; set; }
        public long? ID_TURMA { get; set; }
        /// <summary>ID_EXERCICIO_DIFER: os exercícios diferentes desse.</summary>
        protected override void filtrar(List<string> where, Dictionary<string, object> parametros)
        {
            // When ID_EXERCICIO_DIFER is null, nothing is added; when it is set to, say, 7, the
            // condition ID_EXERCICIO <> @ID_EXERCICIO_DIFER is added and parametros gets the value
            // 7.
            if (ID_EXERCICIO_DIFER != null)
            {
                where.Add("ID_EXERCICIO <> @ID_EXERCICIO_DIFER");
                // The parameter is set here because the added condition refers to
                // @ID_EXERCICIO_DIFER; assigning by key replaces any value already stored under
                // that name.
                parametros["ID_EXERCICIO_DIFER"] = ID_EXERCICIO_DIFER;
            }
        }
    }
}
