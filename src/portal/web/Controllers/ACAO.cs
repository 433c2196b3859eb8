/*
 * Action codes for ValidaSessao; values are distinct powers of two.
 */
namespace fentera.portal.web.Controllers
{
    public enum ACAO
    {
        Consultar = 1,
        Incluir = 2,
        Alterar = 4,
        Aprovar = 8,
        Encaminhar = 16,
        Checar = 32
    }
}
