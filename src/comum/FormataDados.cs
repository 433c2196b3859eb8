using System;
using System.Globalization;

namespace fentera.comum
{
    /// <summary>Conversões de valores para texto das telas e do aplicativo, e de texto para números.</summary>
    public static class FormataDados
    {
        static readonly CultureInfo ptBR = new CultureInfo("pt-BR");

        /// <summary>Número com as casas decimais pedidas, em formato brasileiro; vazio quando não há valor.</summary>
        public static string getStrDouble(double? valor, int casas)
        {
            return valor == null ? "" : valor.Value.ToString("N" + casas, ptBR);
        }

        /// <summary>Data dd/MM/yyyy; vazio quando não há data.</summary>
        public static string getStrDate(DateTime? data)
        {
            return data == null ? "" : data.Value.ToString("dd/MM/yyyy");
        }

        /// <summary>Número do texto, ou null quando o texto não é um número.</summary>
        public static long? getInt64(string valor)
        {
            long r;
            return long.TryParse(valor, out r) ? r : (long?)null;
        }
    }
}
