using System.Collections.Generic;
using fentera.entity;

namespace fentera.viewmodels
{
    /// <summary>
    /// Base of most screen models: paging, search filter, sort options, permission flags and common
    /// dropdowns.
    /// </summary>
    public class BaseViewModel
    {
        //Utilizado para inicializar os valores das variaveis no construtor
        public BaseViewModel()
        {
            // Paging and filter are never null after construction, and paging starts at page 1.
            paginacao = new WISEPaginacao();
            paginacao.primeiro = 1;
            filtro = new WISEFiltro();
        }
        // De onde a View foi chamada - para implementar botão back.
        public string page2goback { get; set; }
        // PAGINAÇÂO - Dados
        public WISEPaginacao paginacao { get; set; } // Dados da paginação
        public List<SelectValue> listOrdenacao { get; set; } // Lista para ordenação do campo de pesquisa.
        public WISEFiltro filtro { get; set; } // Campo de pesquisa da View

        // Controle de INSERT e ALTER, caso registre a possibilidade de se fazer alguma ação
        public bool FL_INC { get; set; }
        public bool FL_ALT { get; set; }

        // Campos SELECT utilizados no Razor para montar dropdownlist conforme tabela do banco de dados.
        public WISESelect listSituacao { get; set; }
        public WISESelect listTipoMatricula { get; set; }
        public WISESelect listTipo { get; set; }

    }
}
