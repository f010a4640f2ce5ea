/*
 * Lets a Web API action run only after HTTPS, an API key header and the licence have been checked,
 * in that order. The configuration and logger come from the request's dependency scope, and
 * AuthRouteValidator supplies the current route's settings. A failed check writes a 403 or 500
 * response and returns at once, which stops the action from running. When every check passes,
 * Response stays null and the pipeline goes on.
 */
using Dalrivex.DesignAtoms.Licensing;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.Authorization;
using Dalrivex.GraphicsMill.Licensing;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class ApiKeyAuthorizationFilterAttribute : AuthorizationFilterAttribute
    {
        public const string HeaderName = "X-CustomersCanvasAPIKey";
        /// <summary>
        /// When false, GET requests on routes that need auth skip the key check but still go
        /// through the licence check.
        /// </summary>
        private readonly bool _requireApiKeyOnGetRequest;

        public ApiKeyAuthorizationFilterAttribute(bool requireApiKeyOnGetRequest = false)
        {
            _requireApiKeyOnGetRequest = requireApiKeyOnGetRequest;
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var dependencyScope = actionContext.Request.GetDependencyScope();
            var spConfiguration = (ISpConfiguration)dependencyScope.GetService(typeof(ISpConfiguration));
            var logger = (ILogger)dependencyScope.GetService(typeof(ILogger));
            var routeConfig = new AuthRouteValidator(actionContext, spConfiguration.AuthConfig, logger).GetRouteConfig();

            // The HTTPS check runs even on routes that need no auth. The route setting and the
            // global flag are combined inside UnsafeHttpEnabled.
            if (!AuthRouteValidator.UnsafeHttpEnabled(routeConfig, spConfiguration.UnsafeHttpWebApiEnabled) &&
                actionContext.Request.RequestUri.Scheme != Uri.UriSchemeHttps)
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    ReasonPhrase = "HTTPS Required",
                    Content = new StringContent("HTTPS Required")
                };
                return;
            }

            if (AuthRouteValidator.IsAuthRequired(routeConfig))
            {
                // With the default constructor, a GET skips the key check while a POST is always
                // checked. TokenOrApiKeyAuthorizationFilterAttribute passes true, so its GETs are
                // checked too.
                if (actionContext.Request.Method != HttpMethod.Get || _requireApiKeyOnGetRequest)
                {
                    IEnumerable<string> apiKeyHeaderValues;
                    var apiKeyConfig = spConfiguration.ApiSecurityKey;
                    // An empty or whitespace configured key rejects every checked request. Only
                    // the first header value is compared, with an exact ordinal match.
                    if (string.IsNullOrWhiteSpace(apiKeyConfig) ||
                        !actionContext.Request.Headers.TryGetValues(HeaderName, out apiKeyHeaderValues) ||
                        apiKeyHeaderValues.First() != apiKeyConfig)
                    {
                        actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                        {
                            ReasonPhrase = "Invalid Security Key",
                            Content = new StringContent("Invalid Security Key")
                        };
                        return;
                    }
                }

                try
                {
                    // The licence is checked only on routes that need auth. A LicenseException
                    // becomes a 500 response that carries its message.
                    DesignAtoms.Licensing.License.Check();
                }
                catch (LicenseException ex)
                {
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                    {
                        ReasonPhrase = "Licensing error",
                        Content = new StringContent(ex.Message)
                    };
                    return;
                }

            }

            base.OnAuthorization(actionContext);
        }
    }
}
