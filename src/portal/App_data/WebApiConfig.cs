/*
 * Registers Web API attribute routes, allows cross-origin calls from any origin, header and
 * method, and maps a conventional route under api/.
 */
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;

namespace fentera.portal.App_data
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services

            // Web API routes
            config.MapHttpAttributeRoutes();
            var cors = new EnableCorsAttribute("*", "*", "*");
            config.EnableCors(cors);

            // The route picks the action by name from the URL, not by HTTP verb.
            config.Routes.MapHttpRoute(
              name: "DefaultApi",
              routeTemplate: "api/{action}/{id}",
              defaults: new { id = RouteParameter.Optional }
          );

        }
    }
}
