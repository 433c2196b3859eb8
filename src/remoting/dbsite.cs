using System;
using System.Collections.Generic;
using System.Linq;
using fentera.entity;

namespace fentera.remoting
{
    /// <summary>O segundo banco (string de conexão dbsite): a cópia do site dos dias do calendário e dos eventos.</summary>
    public class dbsite : ServicoBase
    {
        public dbsite(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>As tabelas copiadas para o dbsite, com a sua chave.</summary>
        static readonly Dictionary<string, string> tabelas = new Dictionary<string, string> { { "tb_calendario", "ID_CALENDARIO" }, { "tb_evento", "ID_EVENTO" } };

        /// <summary>
        /// Leva ao dbsite, uma vez, cada dia do calendário ou evento gravado, alterado ou excluído (tb_dbsite_sync, que os
        /// gatilhos preenchem): a linha como está agora, ou a sua exclusão; devolve quantos foram enviados.
        /// </summary>
        public long sync_triggered()
        {
            long enviados = 0;
            foreach (pendente s in Banco.consultar<pendente>("SELECT ID_SYNC, DS_TABELA, ID_REGISTRO FROM tb_dbsite_sync WHERE FL_ENVIADO = 0 ORDER BY ID_SYNC"))
            {
                string chave;
                if (!tabelas.TryGetValue(s.DS_TABELA, out chave)
                    || Banco.executar("UPDATE tb_dbsite_sync SET FL_ENVIADO = 1 WHERE ID_SYNC = @ID_SYNC AND FL_ENVIADO = 0", new { s.ID_SYNC }) == 0)
                    continue;
                var linha = new Dictionary<string, object>();
                using (var cn = Banco.conectar())
                using (var cmd = Banco.comando(cn, "SELECT * FROM " + s.DS_TABELA + " WHERE " + chave + " = @ID_REGISTRO", new { s.ID_REGISTRO }))
                using (var dr = cmd.ExecuteReader())
                    if (dr.Read())
                        for (int i = 0; i < dr.FieldCount; i++)
                            linha[dr.GetName(i)] = dr.GetValue(i);
                if (linha.Count == 0)
                    Banco.executar("DELETE FROM " + s.DS_TABELA + " WHERE " + chave + " = @ID_REGISTRO", new { s.ID_REGISTRO }, "dbsite");
                else
                    Banco.executar("REPLACE INTO " + s.DS_TABELA + " (" + string.Join(", ", linha.Keys.Select(c => "`" + c + "`")) + ") VALUES ("
                        + string.Join(", ", linha.Keys.Select(c => "@" + c)) + ")", linha, "dbsite");
                enviados++;
            }
            return enviados;
        }

        class pendente
        {
            public long ID_SYNC { get; set; }
            public string DS_TABELA { get; set; }
            public long ID_REGISTRO { get; set; }
        }
    }
}
