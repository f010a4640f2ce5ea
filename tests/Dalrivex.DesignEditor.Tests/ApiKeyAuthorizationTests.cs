using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Filters;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The editor's API-key filter in front of the build-info route, on an in-memory server.
    /// </summary>
    public class ApiKeyAuthorizationTests
    {
        private static async Task<HttpResponseMessage> GetInfo(bool unsafeHttpEnabled, string apiKey)
        {
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("Info", "api/Info", new { controller = "BuildInfo" });

            var builder = new ContainerBuilder();
            builder.RegisterInstance(TestConfiguration.Create(("ApiSecurityKey", "key-1"), ("UnsafeHttpWebApiEnabled", unsafeHttpEnabled))).As<ISpConfiguration>();
            builder.RegisterApiControllers(typeof(BuildInfoController).Assembly);
            using (var container = builder.Build())
            using (var server = new HttpServer(config))
            using (var client = new HttpClient(server))
            {
                config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
                var request = new HttpRequestMessage(HttpMethod.Get, "http://editor.test/api/Info");
                if (apiKey != null)
                    request.Headers.Add(ApiKeyAuthorizationFilterAttribute.HeaderName, apiKey);
                var response = await client.SendAsync(request);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
        }

        [Fact]
        public async Task RequestWithoutTheKeyIsRefused()
        {
            var response = await GetInfo(true, null);

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal("Invalid Security Key", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PlainHttpIsRefusedUnlessTheSettingAllowsIt()
        {
            var response = await GetInfo(false, "key-1");

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal("HTTPS Required", await response.Content.ReadAsStringAsync());
        }
    }
}
