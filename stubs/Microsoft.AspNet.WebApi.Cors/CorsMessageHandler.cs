// Stand-in for the Microsoft.AspNet.WebApi.Cors package, which is not served: the handler that applies CORS policies.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;

namespace System.Web.Http.Cors
{
    /// <summary>
    /// Answers preflight requests (OPTIONS with Access-Control-Request-Method) itself and adds the
    /// Access-Control-* headers to the responses of cross-origin requests the policy allows.
    /// </summary>
    public class CorsMessageHandler : DelegatingHandler
    {
        private const string Origin = "Origin";
        private const string RequestMethod = "Access-Control-Request-Method";
        private const string RequestHeaders = "Access-Control-Request-Headers";

        private readonly HttpConfiguration _configuration;
        private readonly ICorsPolicyProvider _defaultPolicyProvider;

        public CorsMessageHandler(HttpConfiguration configuration, ICorsPolicyProvider defaultPolicyProvider)
        {
            _configuration = configuration;
            _defaultPolicyProvider = defaultPolicyProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.TryGetValues(Origin, out var origins) ? origins.FirstOrDefault() : null;
            if (string.IsNullOrEmpty(origin))
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            var isPreflight = request.Method == HttpMethod.Options && request.Headers.Contains(RequestMethod);
            var method = isPreflight ? new HttpMethod(request.Headers.GetValues(RequestMethod).First()) : request.Method;
            var policy = await GetPolicyAsync(request, method, cancellationToken).ConfigureAwait(false);

            if (isPreflight)
            {
                if (policy == null || !IsOriginAllowed(policy, origin) || !IsMethodAllowed(policy, method.Method))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }
                var requestedHeaders = request.Headers.TryGetValues(RequestHeaders, out var values)
                    ? values.SelectMany(v => v.Split(',')).Select(v => v.Trim()).Where(v => v.Length > 0).ToList()
                    : new System.Collections.Generic.List<string>();
                if (!policy.AllowAnyHeader && requestedHeaders.Any(h => !policy.Headers.Contains(h, StringComparer.OrdinalIgnoreCase)))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }
                var preflight = request.CreateResponse(HttpStatusCode.OK);
                AddOriginHeaders(preflight, policy, origin);
                preflight.Headers.Add("Access-Control-Allow-Methods", method.Method);
                if (requestedHeaders.Count > 0)
                {
                    preflight.Headers.Add("Access-Control-Allow-Headers", string.Join(",", requestedHeaders));
                }
                return preflight;
            }

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (policy != null && IsOriginAllowed(policy, origin) && IsMethodAllowed(policy, method.Method))
            {
                AddOriginHeaders(response, policy, origin);
                if (policy.ExposedHeaders.Count > 0)
                {
                    response.Headers.Add("Access-Control-Expose-Headers", string.Join(",", policy.ExposedHeaders));
                }
            }
            return response;
        }

        private static void AddOriginHeaders(HttpResponseMessage response, CorsPolicy policy, string origin)
        {
            response.Headers.Add("Access-Control-Allow-Origin", policy.AllowAnyOrigin && !policy.SupportsCredentials ? "*" : origin);
            if (policy.SupportsCredentials)
            {
                response.Headers.Add("Access-Control-Allow-Credentials", "true");
            }
        }

        private static bool IsOriginAllowed(CorsPolicy policy, string origin)
            => policy.AllowAnyOrigin || policy.Origins.Contains(origin, StringComparer.OrdinalIgnoreCase);

        private static bool IsMethodAllowed(CorsPolicy policy, string method)
            => policy.AllowAnyMethod || policy.Methods.Contains(method, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The policy of the action the request (with the given method) goes to: its own
        /// attribute, else its controller's, else the default provider's.
        /// </summary>
        private async Task<CorsPolicy> GetPolicyAsync(HttpRequestMessage request, HttpMethod method, CancellationToken cancellationToken)
        {
            ICorsPolicyProvider provider = null;
            try
            {
                var target = new HttpRequestMessage(method, request.RequestUri);
                foreach (var header in request.Headers)
                {
                    target.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                foreach (var property in request.Properties)
                {
                    target.Properties[property.Key] = property.Value;
                }
                target.Properties[HttpPropertyKeys.HttpConfigurationKey] = _configuration;
                var routeData = request.GetRouteData() ?? _configuration.Routes.GetRouteData(target);
                if (routeData != null)
                {
                    target.SetRouteData(routeData);
                    var controllerDescriptor = _configuration.Services.GetHttpControllerSelector().SelectController(target);
                    var controllerContext = new HttpControllerContext(_configuration, routeData, target)
                    {
                        ControllerDescriptor = controllerDescriptor
                    };
                    var actionDescriptor = _configuration.Services.GetActionSelector().SelectAction(controllerContext);
                    provider = actionDescriptor.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault()
                               ?? controllerDescriptor.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault();
                }
            }
            catch (HttpResponseException)
            {
                // No controller or action answers this request: only the default policy applies.
            }
            provider = provider ?? _defaultPolicyProvider;
            return provider == null ? null : await provider.GetCorsPolicyAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
