// Stand-in for the Microsoft.AspNet.WebApi.Cors package, which is not served: turning CORS on for a configuration.
using System.Net.Http;

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        /// <summary>
        /// Answers CORS requests with the policy of the action's or controller's EnableCors
        /// attribute.
        /// </summary>
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            EnableCors(httpConfiguration, null);
        }

        /// <summary>
        /// As EnableCors(), with a policy for the actions and controllers that carry no attribute.
        /// </summary>
        public static void EnableCors(this HttpConfiguration httpConfiguration, Cors.ICorsPolicyProvider defaultPolicyProvider)
        {
            if (httpConfiguration == null) throw new ArgumentNullException(nameof(httpConfiguration));
            httpConfiguration.MessageHandlers.Add(new Cors.CorsMessageHandler(httpConfiguration, defaultPolicyProvider));
        }
    }
}
