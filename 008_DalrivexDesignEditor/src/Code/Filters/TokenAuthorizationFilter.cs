/*
 * Checks a per-user token against the userId route value. After it resolves services and the
 * route's auth settings, it enforces HTTPS only when secure mode is on and lets through routes
 * that need no auth. It then takes the token from the X-CCToken header, or failing that from a
 * query parameter of the same name, which is accepted only for GETs on the listed private gallery
 * routes. ITokenService.ValidateToken makes the final decision, and every rejection sets a 403
 * response.
 */
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.Authorization;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class TokenAuthorizationFilter : AuthorizationFilterAttribute
    {
        public const string HeaderName = "X-CCToken";
        
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var dependencyScope = actionContext.Request.GetDependencyScope();
            var tokenService = dependencyScope.GetService(typeof(ITokenService)) as ITokenService;
            var spConfiguration = (ISpConfiguration)dependencyScope.GetService(typeof(ISpConfiguration));
            var logger = (ILogger)dependencyScope.GetService(typeof(ILogger));
            var routeConfig = new AuthRouteValidator(actionContext, spConfiguration.AuthConfig, logger).GetRouteConfig();

            // Unlike the API key filter, this check also needs SecureModeEnabled. With secure mode
            // off, plain HTTP is let through.
            if (!AuthRouteValidator.UnsafeHttpEnabled(routeConfig, spConfiguration.UnsafeHttpWebApiEnabled) && 
                spConfiguration.SecureModeEnabled && 
                actionContext.Request.RequestUri.Scheme != Uri.UriSchemeHttps)
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    ReasonPhrase = "HTTPS Required"
                };
                return;
            }
            
            if (!AuthRouteValidator.IsAuthRequired(routeConfig))
            {
                base.OnAuthorization(actionContext);
                return;
            }

            var token = GetTokenFromHeader(actionContext.Request.Headers);
            // Set to true only when the token was read from the query string, never from the
            // header.
            var gotTokenFromHeader = false;
            if (token == null)
            {
                // The parameter name is matched case-insensitively. When no parameter matches,
                // FirstOrDefault returns a default pair whose Value is null, which the next check
                // relies on.
                var pair = actionContext.Request.GetQueryNameValuePairs().FirstOrDefault(x => String.Equals(x.Key, HeaderName, StringComparison.InvariantCultureIgnoreCase));
                if (pair.Value != null)
                {
                    token = pair.Value;
                    gotTokenFromHeader = true;
                }
                else
                {
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "Invalid Security Token", Content = new StringContent("Invalid Security Token") };
                    return;
                }
            }

            // A missing userId and an empty userId both produce the same 403.
            if (!actionContext.RequestContext.RouteData.Values.ContainsKey("userId"))
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "Request does not have userId parameter", Content = new StringContent("Request does not have userId parameter") };
                return;
            }
            var userId = (string)actionContext.RequestContext.RouteData.Values["userId"];

            if (String.IsNullOrEmpty(userId))
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "Request does not have userId parameter", Content = new StringContent("Request does not have userId parameter") };
                return;
            }

            // Templates are compared as exact strings. A query-string token on a GET to one of
            // these three templates passes, but a POST, or any other route, is rejected.
            if (gotTokenFromHeader && 
                ((actionContext.RequestContext.RouteData.Route.RouteTemplate != "api/Gallery/Private/{userId}/{action}/{*itemPath}" &&
                actionContext.RequestContext.RouteData.Route.RouteTemplate != "api/Gallery/Private/{userId}/{action}/download/{*itemPath}" &&
                actionContext.RequestContext.RouteData.Route.RouteTemplate != "api/Gallery/Private/{userId}/GetGalleryPreview/{id}/{width}/{maxHeight}/{psdAction}/{svgAction}/{pdfAction}/{pageIndex}") || actionContext.Request.Method != HttpMethod.Get))
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "Token should be passed in Headers", Content = new StringContent("Token should be passed in Headers") };
                return;
            }
            
            // The token is validated for this specific userId, so a token issued for one user
            // fails for another.
            if (!tokenService.ValidateToken(token, userId))
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "Invalid Security Token", Content = new StringContent("Invalid Security Token") };
                return;
            }

            base.OnAuthorization(actionContext);
        }

        /// <summary>
        /// Returns the first header value, or null when the header is absent or has no values. A
        /// null result sends the caller to the query-string fallback.
        /// </summary>
        public static string GetTokenFromHeader(HttpRequestHeaders headers)
        {
            IEnumerable<string> headerValues;
            headers.TryGetValues(HeaderName, out headerValues);

            if (headerValues == null)
                return null;

            var token = headerValues.ToArray();

            if (!token.Any())
                return null;

            return token[0];
        }
    }
}
