/*
 * Tries API-key authorization first, requiring the key even for GET, and falls back to token
 * authorization when that fails. The path taken is recorded in the request properties as "ApiKey"
 * or "Token". On the token path, any response set by the token filter is what the client gets.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class TokenOrApiKeyAuthorizationFilterAttribute : AuthorizationFilterAttribute
    {
        private readonly TokenAuthorizationFilter _tokenAuthorizationFilterAttribute = new TokenAuthorizationFilter();
        private readonly ApiKeyAuthorizationFilterAttribute _apiKeyAuthorizationFilterAttribute = new ApiKeyAuthorizationFilterAttribute(requireApiKeyOnGetRequest: true);

        public static readonly string AuthorizationType = "AuthorizationType";

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            _apiKeyAuthorizationFilterAttribute.OnAuthorization(actionContext);

            if (actionContext.Response == null || actionContext.Response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                actionContext.Request.Properties.Add(AuthorizationType, "ApiKey");
                return;
            }

            // Clearing the API key rejection lets the token filter start with a null response, so
            // only its result decides. "Token" is recorded whether or not it rejects the request.
            actionContext.Response = null;

            _tokenAuthorizationFilterAttribute.OnAuthorization(actionContext);

            actionContext.Request.Properties.Add(AuthorizationType, "Token");
        }
    }
}
