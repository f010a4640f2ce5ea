using System;
using System.Linq;
using System.Web.Http.Controllers;
using Autofac;
using Autofac.Core;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The container the start class builds serves every Web API controller it registers.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class ContainerTests
    {
        private readonly IContainer _container;

        public ContainerTests(EditorHost host)
        {
            _container = host.Container;
        }

        [Fact]
        public void EveryRegisteredControllerResolvesInARequestScope()
        {
            using (var scope = _container.BeginLifetimeScope("AutofacWebRequest"))
            {
                var controllers = _container.ComponentRegistry.Registrations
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
