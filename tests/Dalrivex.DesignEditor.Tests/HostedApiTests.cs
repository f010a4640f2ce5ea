using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Filters;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The start class's container and Web API configuration on an in-memory server, set up once:
    /// the configuration adds routes to the process-wide route table, and the container is made
    /// current (Injector) as the start class makes it.
    /// </summary>
    public sealed class EditorHost : IDisposable
    {
        public const string ApiKey = "key-1";
        private readonly HttpServer _server;
        private readonly Func<JsonSerializerSettings> _jsonDefaults;

        public EditorHost()
        {
            _jsonDefaults = JsonConvert.DefaultSettings;
            var config = new HttpConfiguration();
            Container = CustomersCanvasInitialization.BuildContainer(config, TestConfiguration.Create(
                ("ApiSecurityKey", ApiKey), ("UnsafeHttpWebApiEnabled", true),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection()))));
            Injector.CurrentFactory = () => Container;
            WebApiConfig.GetRegisterAction(Container)(config);
            _server = new HttpServer(config);
            Client = new HttpClient(_server) { BaseAddress = new Uri("http://editor.test/") };
        }

        public IContainer Container { get; }

        public HttpClient Client { get; }

        /// <summary>
        /// Web API registration points the JSON defaults at the container: they are put back first.
        /// </summary>
        public void Dispose()
        {
            JsonConvert.DefaultSettings = _jsonDefaults;
            Client.Dispose();
            _server.Dispose();
            Container.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class EditorHostCollection : ICollectionFixture<EditorHost>
    {
        public const string Name = "Editor host";
    }

    /// <summary>
    /// The editor's API as the start class sets it up. No licence key is installed, so calls that
    /// pass the key check meet the licence check.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class HostedApiTests
    {
        private const string ApiKey = EditorHost.ApiKey;
        private readonly HttpClient _client;

        public HostedApiTests(EditorHost host)
        {
            _client = host.Client;
        }

        private async Task<(HttpStatusCode Status, string Body)> Send(HttpMethod method, string url, string apiKey)
        {
            var request = new HttpRequestMessage(method, url);
            if (method == HttpMethod.Post)
                request.Content = new StringContent("{}", System.Text.Encoding.UTF8, "application/json");
            if (apiKey != null)
                request.Headers.Add(ApiKeyAuthorizationFilterAttribute.HeaderName, apiKey);
            var response = await _client.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task CallsWithTheKeyAreRefusedByTheLicenceCheck()
        {
            var licenceRefusal = (HttpStatusCode.InternalServerError, "License key not found.");

            Assert.Equal(licenceRefusal, await Send(HttpMethod.Get, "api/Info", ApiKey));
            Assert.Equal(licenceRefusal, await Send(HttpMethod.Post, "api/users/u1/states/s1", ApiKey));
            Assert.Equal(licenceRefusal, await Send(HttpMethod.Get, "api/users/u1/states/s1", ApiKey));
            Assert.Equal(licenceRefusal, await Send(HttpMethod.Delete, "api/users/u1/states/s1", ApiKey));
        }

        [Fact]
        public async Task CallsWithoutTheKeyAreRefusedBeforeTheLicenceCheck()
        {
            Assert.Equal((HttpStatusCode.Forbidden, "Invalid Security Key"), await Send(HttpMethod.Post, "api/users/u1/states/s1", null));
        }
    }
}
