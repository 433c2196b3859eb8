/*
 * Declares settable strings over ModelBase<tb_cep>; CD_CEP is text, so any leading zeros are kept.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_cep : ModelBase<tb_cep>
    {
        public string CD_CEP { get; set; }
        public string DS_LOGRADOURO { get; set; }
        public string DS_BAIRRO { get; set; }
        public string DS_CIDADE { get; set; }
        public string DS_UF { get; set; }
    }
}
