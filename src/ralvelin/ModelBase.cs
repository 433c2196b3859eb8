using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using fentera.entity;

namespace ralvelin.plataforma.comum.models
{
    /// <summary>
    /// Base das entidades: getList() devolve as linhas da tabela ou view de nome igual ao da classe
    /// cujas colunas são iguais às propriedades preenchidas.
    /// </summary>
    public abstract class ModelBase<T> where T : ModelBase<T>, new()
    {
        static HashSet<string> colunas;

        static HashSet<string> colunasTabela()
        {
            if (colunas == null)
                colunas = new HashSet<string>(Banco.consultar<coluna>(
                    "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tabela",
                    new { tabela = typeof(T).Name }).Select(c => c.COLUMN_NAME));
            return colunas;
        }

        /// <summary>Filtros das propriedades que não são colunas (ex.: DH_REF); por padrão nenhum.</summary>
        protected virtual void filtrar(List<string> where, Dictionary<string, object> parametros) { }

        /// <summary>Ordem das linhas; por padrão a da tabela.</summary>
        protected virtual string ordem { get { return null; } }

        public List<T> getList()
        {
            var where = new List<string>();
            var parametros = new Dictionary<string, object>();
            var cols = colunasTabela();
            foreach (PropertyInfo p in typeof(T).GetProperties())
            {
                if (!cols.Contains(p.Name) || p.GetIndexParameters().Length > 0) continue;
                object v = p.GetValue(this);
                if (v == null || (p.PropertyType.IsValueType && Nullable.GetUnderlyingType(p.PropertyType) == null)) continue;
                where.Add("`" + p.Name + "` = @" + p.Name);
                parametros[p.Name] = v;
            }
            filtrar(where, parametros);
            string sql = "SELECT * FROM `" + typeof(T).Name + "`" + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
                + (ordem != null ? " ORDER BY " + ordem : "");
            return Banco.consultar<T>(sql, parametros);
        }

        public T getFirst()
        {
            return getList().FirstOrDefault();
        }

        class coluna { public string COLUMN_NAME { get; set; } }
    }
}
