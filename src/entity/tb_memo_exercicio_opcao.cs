/*
 * Declares the row shape over ModelBase<tb_memo_exercicio_opcao> with the same five properties as
 * tb_exercicio_opcao.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memo_exercicio_opcao : ModelBase<tb_memo_exercicio_opcao>
    {
        public string DS_IMAGEM { get; set; }
        public string DS_TEXTO { get; set; }
        public string DS_TEXTO2 { get; set; }
        public long? ID_EXERCICIO { get; set; }
        public long? ID_OPCAO { get; set; }
    }
}
