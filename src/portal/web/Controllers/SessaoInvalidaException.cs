using System;

namespace fentera.portal.web.Controllers
{
    /// <summary>A sessão do usuário acabou ou não permite a ação pedida.</summary>
    public class SessaoInvalidaException : Exception
    {
        public SessaoInvalidaException() : base("Sessão inválida") { }
        public SessaoInvalidaException(string mensagem) : base(mensagem) { }
    }
}
