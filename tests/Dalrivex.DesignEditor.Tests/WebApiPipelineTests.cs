using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using Autofac;
using Autofac.Integration.WebApi;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Services;
using IRequestCounterService = Dalrivex.DesignAtoms.Services.Statistics.IRequestCounterService;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The editor's Web API pipeline on an in-memory server: controllers resolved from the Autofac
    /// container, LongRequestActionFilter registered as the editor registers it, CORS turned on.
    /// </summary>
    public class WebApiPipelineTests : IDisposable
    {
        private readonly HttpServer _server;
        private readonly HttpClient _client;
        private readonly IContainer _container;

        public WebApiPipelineTests()
        {
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("FrontEnd Log", "api/FrontEndLog", new { controller = "FrontEndLog" });
            config.EnableCors(new EnableCorsAttribute("http://shop.test", "Content-Type", "POST"));

            var builder = new ContainerBuilder();
            builder.RegisterInstance(TestConfiguration.Create()).As<ISpConfiguration>();
            builder.RegisterType<RequestCounterService>().As<IRequestCounterService>().SingleInstance();
            builder.RegisterType<LongRequestActionFilter>().AsWebApiActionFilterFor<ApiController>();
            builder.RegisterApiControllers(typeof(FrontEndLogController).Assembly);
            builder.RegisterWebApiFilterProvider(config);
            _container = builder.Build();
            config.DependencyResolver = new AutofacWebApiDependencyResolver(_container);

            _server = new HttpServer(config);
            _client = new HttpClient(_server) { BaseAddress = new Uri("http://editor.test/") };
        }

        [Fact]
        public async Task ActionDurationIsCountedByTheContainerFilter()
        {
            var log = new MemoryTarget { Layout = "${message}" };
            var logging = new LoggingConfiguration();
            logging.AddRule(LogLevel.Info, LogLevel.Fatal, log, "RequestCounter");
            LogManager.Configuration = logging;

            var response = await _client.PostAsync("api/FrontEndLog", new StringContent("client log line"));
            _container.Resolve<IRequestCounterService>().Flush(null);

            Assert.True(response.IsSuccessStatusCode);
            Assert.Contains(log.Logs, line => line.StartsWith("[POST]FrontEndLog.Post: count 1 "));
        }

        [Fact]
        public async Task CorsPreflightIsAnsweredOnlyForAllowedOrigins()
        {
            Task<HttpResponseMessage> Preflight(string origin)
            {
                var request = new HttpRequestMessage(HttpMethod.Options, "api/FrontEndLog");
                request.Headers.Add("Origin", origin);
                request.Headers.Add("Access-Control-Request-Method", "POST");
                return _client.SendAsync(request);
            }

            var allowed = await Preflight("http://shop.test");
            var refused = await Preflight("http://other.test");

            Assert.Equal("http://shop.test", allowed.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, refused.StatusCode);
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
            _container.Dispose();
        }
    }
}
