using System;
using System.Web;

namespace fentera.viewmodels
{
    // Estrutura de dados para passagem de informações entre View e Controller
    public class LoginViewModel : BaseViewModel
    {
        // Objetos utilizados na tela
        public String FL_DOMINIO { get; set; }
        /// <summary>
        /// The sign-in form binds these three fields; DS_MENSAGEM carries text back to the form.
        /// </summary>
        public String DS_LOGIN { get; set; }
        public String DS_SENHA { get; set; }
        public String DS_MENSAGEM { get; set; }
    }
}
