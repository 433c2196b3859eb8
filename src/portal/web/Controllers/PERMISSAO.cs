/*
 * Permission codes for ValidaSessao; the video controller checks only Cadastro.
 */
namespace fentera.portal.web.Controllers
{
    public enum PERMISSAO
    {
        Cadastro = 1,
        Controle_Usuario = 1000,
        Memoclass_MyText = 1015,
        Impersonate = 2000
    }
}
