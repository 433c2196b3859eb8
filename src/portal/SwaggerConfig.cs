/*
 * Turns on Swagger documentation and its UI for the Web API. The assembly attribute runs Register
 * before Application_Start.
 */
using System.Web.Http;
using WebActivatorEx;
using fentera.portal;
using Swashbuckle.Application;
using System.Reflection;
using System;

[assembly: PreApplicationStartMethod(typeof(SwaggerConfig), "Register")]

namespace fentera.portal
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;
            
            GlobalConfiguration.Configuration
                .EnableSwagger(c =>
                    {
                        c.SingleApiVersion("v1", "Your Access API");
                        // Loads the build's XML documentation from bin under the app base
                        // directory. The backslash path assumes a Windows file system.
                        c.IncludeXmlComments(string.Format(@"{0}\bin\fentera.portal.xml", AppDomain.CurrentDomain.BaseDirectory));
                    })
        .EnableSwaggerUi(c =>
        {
        });
        }
    }
}
