using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace fentera.entity
{
    /// <summary>
    /// Base das classes proc_X: as propriedades, na ordem em que são declaradas, são os parâmetros
    /// do procedimento proc_X.
    /// </summary>
    public abstract class ProcBase
    {
        List<R> chamar<R>() where R : new()
        {
            var props = GetType().GetProperties().OrderBy(p => p.MetadataToken).ToList();
            var parametros = props.ToDictionary(p => p.Name, p => p.GetValue(this));
            string sql = "CALL `" + GetType().Name + "`(" + string.Join(", ", props.Select(p => "@" + p.Name)) + ")";
            return Banco.consultar<R>(sql, parametros);
        }

        /// <summary>Chama o procedimento e devolve a primeira linha que ele seleciona.</summary>
        protected R executarLinha<R>() where R : new()
        {
            return chamar<R>().FirstOrDefault();
        }

        /// <summary>Chama o procedimento e devolve o número que ele seleciona (0 se nenhum).</summary>
        protected int executarNumero()
        {
            var r = chamar<retorno>().FirstOrDefault();
            return r == null || r.ret == null ? 0 : Convert.ToInt32(r.ret);
        }

        class retorno { public long? ret { get; set; } }
    }
}
