/*
 * Has the same shape as proc_memoclass_exercicio_salvar, except that ID_PACOTE replaces
 * ID_EXERCICIO and is passed seventh, after ID_NIVEL; Execute returns the ret number, or 0.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_exercicio_salvar_novo : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public string DS_AUDIO { get; set; }
        public string DS_IMAGEM { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_TITULO { get; set; }
        public string DS_VIDEO { get; set; }
        public long? ID_NIVEL { get; set; }
        public long? ID_PACOTE { get; set; }
        public long? ID_TIPO { get; set; }
    }
}
