/*
 * Sets up MVC URL routing for the portal.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace fentera.portal
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            
            // For example, "/" reaches aluno/RedirectToIndex, and "/x/y" reaches action y of
            // controller x with no id.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "aluno", action = "RedirectToIndex", id = UrlParameter.Optional }
            );
        }
    }
}
