/*
 * Runs parameterized SQL through MySqlConnector and opens one connection per call. conectar opens
 * a connection from a named connection string. comando builds the command, taking its @name
 * parameters from a dictionary or from an object's public properties. consultar, executar, escalar
 * and inserir each open, use and dispose their own connection, so separate calls never share a
 * connection or a transaction. Rows read by consultar go through ler, which matches columns to
 * properties by name, and converter, which adapts each value to the property's type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using MySqlConnector;

namespace fentera.entity
{
    /// <summary>
    /// Acesso ao MariaDB: comandos sempre com parâmetros, linhas lidas para as propriedades de mesmo nome.
    /// </summary>
    public static class Banco
    {
        /// <summary>Conexão aberta com a string de conexão de nome "banco" do Web.config.</summary>
        public static MySqlConnection conectar(string banco = "fentera")
        {
            // The banco argument is the connection string name to look up (default "fentera"); for
            // an unknown name the indexer returns null, so reading ConnectionString throws
            // NullReferenceException.
            var cn = new MySqlConnection(ConfigurationManager.ConnectionStrings[banco].ConnectionString);
            // The connection is returned already open, and the caller owns it and must dispose it,
            // as every method below does with using.
            cn.Open();
            return cn;
        }

        /// <summary>Comando com os parâmetros @nome tirados de um dicionário ou das propriedades de um objeto.</summary>
        public static MySqlCommand comando(MySqlConnection cn, string sql, object parametros)
        {
            var cmd = new MySqlCommand(sql, cn);
            // A Dictionary<string, object>, such as the one ProcBase builds, is used as is; any
            // other non-null object has its public properties read by reflection, so new { id = 5
            // } gives @id = 5.
            var dic = parametros as IDictionary<string, object>;
            if (dic == null && parametros != null)
                dic = parametros.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parametros));
            // With null parametros no parameters are added; a null value is sent as DBNull.Value
            // so the column receives SQL NULL.
            if (dic != null)
                foreach (var p in dic)
                    cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// Every row is read into a list by ler before the usings close the reader, the command and
        /// then the connection, so the returned list stays usable after disposal.
        /// </summary>
        public static List<T> consultar<T>(string sql, object parametros = null, string banco = "fentera") where T : new()
        {
            using (var cn = conectar(banco))
            using (var cmd = comando(cn, sql, parametros))
            using (var dr = cmd.ExecuteReader())
                return ler<T>(dr);
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        public static int executar(string sql, object parametros = null, string banco = "fentera")
        {
            using (var cn = conectar(banco))
            using (var cmd = comando(cn, sql, parametros))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>Primeira coluna da primeira linha, ou null.</summary>
        public static object escalar(string sql, object parametros = null, string banco = "fentera")
        {
            using (var cn = conectar(banco))
            using (var cmd = comando(cn, sql, parametros))
            {
                // ExecuteScalar gives null when no row comes back and DBNull.Value when the first
                // column is NULL; both reach the caller as null.
                var r = cmd.ExecuteScalar();
                return r == DBNull.Value ? null : r;
            }
        }

        /// <summary>Insere e devolve o id gerado.</summary>
        public static long inserir(string sql, object parametros = null, string banco = "fentera")
        {
            using (var cn = conectar(banco))
            using (var cmd = comando(cn, sql, parametros))
            {
                // LastInsertedId is read from the same command right after ExecuteNonQuery, so it
                // belongs to this statement on this connection.
                cmd.ExecuteNonQuery();
                return cmd.LastInsertedId;
            }
        }

        /// <summary>Lê todas as linhas de um leitor para objetos T, coluna por propriedade de mesmo nome.</summary>
        public static List<T> ler<T>(IDataReader dr) where T : new()
        {
            var lista = new List<T>();
            // The column-index-to-property map is built once before the first row, so the
            // reflection lookups are not repeated for each row; with no rows an empty list is
            // returned, never null.
            var props = new Dictionary<int, PropertyInfo>();
            for (int i = 0; i < dr.FieldCount; i++)
            {
                // The match ignores case, so column id_aluno fills property ID_ALUNO; a column
                // with no public, writable instance property of that name is skipped.
                var p = typeof(T).GetProperty(dr.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null && p.CanWrite) props[i] = p;
            }
            while (dr.Read())
            {
                // Each row starts from a new T, so a NULL column leaves its property at the
                // default: null for nullable types, 0 or false otherwise.
                var item = new T();
                foreach (var p in props)
                    if (!dr.IsDBNull(p.Key))
                        p.Value.SetValue(item, converter(dr.GetValue(p.Key), p.Value.PropertyType));
                lista.Add(item);
            }
            return lista;
        }

        /// <summary>
        /// Nullable&lt;X&gt; targets are unwrapped to X first; null or DBNull gives null, and a
        /// value that is already of the target type is returned unchanged.
        /// </summary>
        public static object converter(object valor, Type tipo)
        {
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (valor == null || valor == DBNull.Value) return null;
            if (t.IsInstanceOfType(valor)) return valor;
            // A DateTime going into a string property is formatted as dd/MM/yyyy HH:mm; any other
            // value goes through Convert.ToString.
            if (t == typeof(string)) return valor is DateTime d ? d.ToString("dd/MM/yyyy HH:mm") : Convert.ToString(valor);
            // A bool is made by a non-zero test, so 1 or -1 gives true and 0 gives false.
            if (t == typeof(bool)) return Convert.ToInt64(valor) != 0;
            // A DateTime going into a TimeSpan keeps only its time of day; any other value for
            // TimeSpan falls through to ChangeType.
            if (t == typeof(TimeSpan) && valor is DateTime dt) return dt.TimeOfDay;
            // Any other case uses Convert.ChangeType: a long 42 going into an int property gives
            // 42, and a value outside the int range throws OverflowException.
            return Convert.ChangeType(valor, t);
        }
    }
}
