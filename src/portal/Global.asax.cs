/*
 * Runs once per application start: registers MVC areas, Web API routes and MVC routes, then sets
 * the telemetry key.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer;
using System.Web.Configuration;

namespace fentera.portal
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
           
            // Web API routes enter the route table before the MVC default route, so API URLs are
            // matched first.
            GlobalConfiguration.Configure(fentera.portal.App_data.WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            // Reads null if the setting is absent.
            TelemetryConfiguration.Active.InstrumentationKey = WebConfigurationManager.AppSettings["InstrumentationKey"];

        }


    }

}
