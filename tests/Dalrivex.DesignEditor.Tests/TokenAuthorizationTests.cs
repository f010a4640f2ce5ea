using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Filters;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The user API, which takes the API key or else a user token, as the start class sets it up.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class TokenAuthorizationTests
    {
        private readonly EditorHost _host;

        public TokenAuthorizationTests(EditorHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A token lets its own user through to the action (which refuses a merge outside secure
        /// mode); another user's token, or a token in the query string, is refused.
        /// </summary>
        [Fact]
        public async Task WithoutTheKeyOnlyTheUsersOwnTokenInTheHeaderIsLetThrough()
        {
            var token = _host.Container.Resolve<ITokenService>().CreateToken("u1").TokenId;
            async Task<(HttpStatusCode, string)> Merge(string url, string headerToken)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent("{}", System.Text.Encoding.UTF8, "application/json") };
                if (headerToken != null)
                    request.Headers.Add(TokenAuthorizationFilter.HeaderName, headerToken);
                var response = await _host.Client.SendAsync(request);
                return (response.StatusCode, response.ReasonPhrase);
            }

            Assert.Equal((HttpStatusCode.Forbidden, "You can merge user folders only in the secure mode."), await Merge("api/User/MergeUsers/u1", token));
            Assert.Equal((HttpStatusCode.Forbidden, "Invalid Security Token"), await Merge("api/User/MergeUsers/u2", token));
            Assert.Equal((HttpStatusCode.Forbidden, "Token should be passed in Headers"), await Merge("api/User/MergeUsers/u1?X-CCToken=" + token, null));
        }
    }
}
