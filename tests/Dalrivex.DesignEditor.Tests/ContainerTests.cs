using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;
using Autofac;
using Autofac.Core;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The container the start class builds serves every Web API controller it registers.
    /// </summary>
    public class ContainerTests
    {
        [Fact]
        public void EveryRegisteredControllerResolvesInARequestScope()
        {
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope("AutofacWebRequest"))
            {
                var controllers = container.ComponentRegistry.Registrations
                    .SelectMany(r => r.Services.OfType<TypedService>())
                    .Select(s => s.ServiceType)
                    .Where(t => typeof(IHttpController).IsAssignableFrom(t))
                    .Distinct()
                    .ToList();
                var failures = controllers
                    .Select(t => { try { scope.Resolve(t); return null; } catch (Exception e) { return t.Name + ": " + e.GetBaseException().Message; } })
                    .Where(f => f != null)
                    .ToList();

                Assert.NotEmpty(controllers);
                Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
            }
        }
    }
}
