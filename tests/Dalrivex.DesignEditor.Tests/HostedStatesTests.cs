using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrivex.DesignEditor.Code.Filters;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The states routes on the editor's in-memory host: a route that reaches an action meets the
    /// licence check (no key is installed), one that reaches none answers 404.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class HostedStatesTests
    {
        private readonly HttpClient _client;

        public HostedStatesTests(EditorHost host)
        {
            _client = host.Client;
        }

        [Theory]
        [InlineData("GET")]
        [InlineData("POST")]
        public async Task TheStatesOfAUserAreReachedWithoutAStateId(string method)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), "api/users/u1/states");
            request.Headers.Add(ApiKeyAuthorizationFilterAttribute.HeaderName, EditorHost.ApiKey);
            var response = await _client.SendAsync(request);

            Assert.Equal((HttpStatusCode.InternalServerError, "License key not found."), (response.StatusCode, await response.Content.ReadAsStringAsync()));
        }
    }
}
