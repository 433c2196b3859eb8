/*
 * Calls proc_memoclass_exercicio_opcao_salvar with @DS_IMAGEM, @DS_TEXTO, @DS_TEXTO2,
 * @ID_EXERCICIO and @ID_OPCAO in declared order; Execute sitting above them does not affect that
 * order.
 */
using System;

namespace fentera.entity
{
    public class proc_memoclass_exercicio_opcao_salvar : ProcBase
    {
        public int Execute()
        {
            return executarNumero();
        }
        public string DS_IMAGEM { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_TEXTO2 { get; set; }
        public long? ID_EXERCICIO { get; set; }
        public long? ID_OPCAO { get; set; }
    }
}
