using System.Collections.Generic;
using System.Linq;

namespace fentera.entity
{
    /// <summary>Item de dropdown.</summary>
    public class SelectValue
    {
        public string value { get; set; }
        public string text { get; set; }
    }

    /// <summary>Lista de itens de um dropdown.</summary>
    public class WISESelect : List<SelectValue>
    {
    }

    /// <summary>Paginação: primeiro registro (base 1), quantidade por página (0 = todos) e total encontrado.</summary>
    public class WISEPaginacao
    {
        public int primeiro { get; set; }
        public int quantidade { get; set; }
        public int total { get; set; }
    }

    /// <summary>Campo de pesquisa das telas: texto, período e ordenação.</summary>
    public class WISEFiltro
    {
        public string texto { get; set; }
        public string dt_ini { get; set; }
        public string dt_fim { get; set; }
        public string ordenacao { get; set; }
    }

    /// <summary>Uma página de resultados com a paginação e as opções de ordenação da pesquisa.</summary>
    public class WISELista<T>
    {
        public WISELista()
        {
            list = new List<T>();
            paginacao = new WISEPaginacao { primeiro = 1 };
            listOrdenacao = new List<SelectValue>();
        }

        /// <summary>Pagina as linhas encontradas conforme a paginação pedida.</summary>
        public WISELista(List<T> linhas, WISEPaginacao pedida, List<SelectValue> ordenacoes = null) : this()
        {
            pedida = pedida ?? new WISEPaginacao();
            paginacao = new WISEPaginacao
            {
                primeiro = pedida.primeiro < 1 || pedida.primeiro > linhas.Count ? 1 : pedida.primeiro,
                quantidade = pedida.quantidade,
                total = linhas.Count
            };
            var pagina = linhas.Skip(paginacao.primeiro - 1);
            list = (paginacao.quantidade > 0 ? pagina.Take(paginacao.quantidade) : pagina).ToList();
            listOrdenacao = ordenacoes ?? listOrdenacao;
        }

        public List<T> list { get; set; }
        public WISEPaginacao paginacao { get; set; }
        public List<SelectValue> listOrdenacao { get; set; }
    }
}
