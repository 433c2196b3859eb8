using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace fentera.JWT
{
    /// <summary>
    /// Web API filter that rejects the request before the action runs unless the Authorization
    /// header holds an access token that validates.
    /// </summary>
    public class JWTAuthenticationFilter: AuthorizationFilterAttribute
    {
        /// <summary>
        /// Not set by IsUserAuthorized, which keeps each request's token in a local: an attribute
        /// instance is shared across requests.
        /// </summary>
        public String token { get; set; }

        // This function is fire first when HTTP request came in
        public override void OnAuthorization(HttpActionContext filterContext)
        {
            // A failed check sets a response and returns early, which short-circuits the action.
            if (!IsUserAuthorized(filterContext.Request))
            {
                ShowAuthenticationError(filterContext);
                return;
            }

            base.OnAuthorization(filterContext);
        }


        private static void ShowAuthenticationError(HttpActionContext filterContext)
        {
            // Rejection is answered with HTTP 417 rather than 401.
            filterContext.Response = filterContext.Request.CreateResponse(
            HttpStatusCode.ExpectationFailed);

        }

        private static void ShowAuthorizationError(HttpActionContext filterContext)
        {
            filterContext.Response = filterContext.Request.CreateResponse(
            HttpStatusCode.NonAuthoritativeInformation);

        }


        /// <summary>
        /// True only when there is exactly one Authorization value and ValidateAccessToken returns
        /// non-null claims.
        /// </summary>
        public bool IsUserAuthorized(HttpRequestMessage request)
        {
            // Fetch Bearer token from HTTP request header
            IEnumerable<string> authHeaderValues;
            bool canGetHeader = request.Headers.TryGetValues("Authorization", out authHeaderValues);
            // A request with more than one Authorization value is refused.
            bool hasManyValues = canGetHeader && authHeaderValues.Count() > 1;
            if (!canGetHeader || hasManyValues)
            {
                return false;
            }
            string bearerToken = authHeaderValues.ElementAt(0);
            // The "Bearer " prefix is optional; without it the whole header value is treated as
            // the token.
            string token = bearerToken.StartsWith("Bearer ") ? bearerToken.Substring(7) : bearerToken;


            var jwtAuthentication = new AuthenticationModule();

            if (token != null)
            {
                var claims = jwtAuthentication.ValidateAccessToken(token);
                if ( claims != null)
                {
                    return true;
                }

            }
            return false;
        }

        // Get Token from header
        private string FetchFromHeader(HttpActionContext actionContext)
        {
            string requestToken = null;

            var authRequest = actionContext.Request.Headers.Authorization;
            if (authRequest != null)
            {
                requestToken = authRequest.Parameter;            
            }

            return requestToken;
        }
    }

    
}
