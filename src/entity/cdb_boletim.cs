/*
 * Declares the row shape of cdb_boletim over ModelBase<cdb_boletim>, which takes the class itself
 * as its type argument; the class adds only settable properties and no logic of its own.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class cdb_boletim : ModelBase<cdb_boletim>
    {
        /// <summary>
        /// Numeric codes such as BIMESTRE, CGM, NIVEL and TURMA are long?, so an unset value stays
        /// null instead of reading as 0.
        /// </summary>
        public long? BIMESTRE { get; set; }
        public long? CGM { get; set; }
        public string CURSO { get; set; }
        /// <summary>
        /// DATA is a nullable DateTime, while DS_DATA, data_criacao and data_termino hold dates as
        /// text; nothing in this class keeps the two forms in step.
        /// </summary>
        public DateTime? DATA { get; set; }
        public string DESCPROJETO { get; set; }
        public string DESCRICAO { get; set; }
        public string DESCRICAOSPEECH { get; set; }
        public string DS_DATA { get; set; }
        public string DS_TURMA { get; set; }
        /// <summary>
        /// The suffixes 1, 2 and F repeat across FALTAS, MEDIAESCRITA, MEDIAFINAL, TESTEESCRITO and
        /// TESTEORAL, all double?; this class derives none of them from the others.
        /// </summary>
        public double? FALTAS1 { get; set; }
        public double? FALTAS2 { get; set; }
        public double? FALTASF { get; set; }
        public long? FLAG2 { get; set; }
        /// <summary>
        /// FLAGORAL1 and FLAGORAL2 are strings while FLAG2 is long?, so the flags do not share one
        /// type.
        /// </summary>
        public string FLAGORAL1 { get; set; }
        public string FLAGORAL2 { get; set; }
        public double? FREQONLINE { get; set; }
        public double? MEDIAESCRITA1 { get; set; }
        public double? MEDIAESCRITA2 { get; set; }
        public double? MEDIAESCRITAF { get; set; }
        public double? MEDIAFINAL1 { get; set; }
        public double? MEDIAFINAL2 { get; set; }
        public double? MEDIAFINALF { get; set; }
        public long? NIVEL { get; set; }
        public double? NOTASPEAK { get; set; }
        public double? NOTASPEECH { get; set; }
        public string OBJETIVO { get; set; }
        public string OBSERVACAO { get; set; }
        /// <summary>
        /// The ORAL* fields are strings, not numbers, paired by the suffixes 1 and 2.
        /// </summary>
        public string ORALFLUENCY1 { get; set; }
        public string ORALFLUENCY2 { get; set; }
        public string ORALGRAMMAR1 { get; set; }
        public string ORALGRAMMAR2 { get; set; }
        public string ORALOBS1 { get; set; }
        public string ORALOBS2 { get; set; }
        public string ORALPART1 { get; set; }
        public string ORALPART2 { get; set; }
        public string ORALPRON1 { get; set; }
        public string ORALPRON2 { get; set; }
        public string ORALVOCABULARY1 { get; set; }
        public string ORALVOCABULARY2 { get; set; }
        public string PAPER { get; set; }
        public long? PERFIL { get; set; }
        public string PROFESSOR { get; set; }
        /// <summary>
        /// RESULTPAPER is a double? kept next to the text field PAPER.
        /// </summary>
        public double? RESULTPAPER { get; set; }
        public double? TESTEESCRITO1 { get; set; }
        public double? TESTEESCRITO2 { get; set; }
        public double? TESTEESCRITOF { get; set; }
        public double? TESTEORAL1 { get; set; }
        public double? TESTEORAL2 { get; set; }
        public double? TESTEORALF { get; set; }
        public string TIPO { get; set; }
        public string TITULO { get; set; }
        public long? TURMA { get; set; }
        public long? UNIDADE { get; set; }
        public string YLE { get; set; }
        public string data_criacao { get; set; }
        public string data_termino { get; set; }
    }
}
