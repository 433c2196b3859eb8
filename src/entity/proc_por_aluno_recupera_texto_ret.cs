/*
 * A NULL or missing DS_ANEXO column leaves the property null.
 */
using System;

namespace fentera.entity
{
    public class proc_por_aluno_recupera_texto_ret
    {
        public string DS_ANEXO { get; set; }
    }
}
