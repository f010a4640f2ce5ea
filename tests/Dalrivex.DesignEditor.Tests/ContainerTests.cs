using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Controllers;
using Autofac;
using Autofac.Core;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The container the start class builds serves every service and Web API controller it registers.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class ContainerTests
    {
        private readonly IContainer _container;

        public ContainerTests(EditorHost host)
        {
            _container = host.Container;
        }

        /// <summary>
        /// Services made with data given at the call are resolved as their callers get them: through
        /// their factories.
        /// </summary>
        private static readonly Dictionary<Type, Type> MadeThroughFactories = new Dictionary<Type, Type>
        {
            { typeof(DesignAtoms.ItemDataHandler), typeof(DesignAtoms.ItemDataHandler.Factory) },
            { typeof(DesignAtoms.Validators.ItemDataValidator), typeof(DesignAtoms.Validators.ItemDataValidator.Factory) },
            { typeof(DesignAtoms.Convert.IFrameConfigHandler), typeof(DesignAtoms.Convert.IFrameConfigHandlerFactory) },
        };

        [Fact]
        public void EveryRegisteredServiceAndControllerResolvesInARequestScope()
        {
            using (var scope = _container.BeginLifetimeScope("AutofacWebRequest"))
            {
                var services = _container.ComponentRegistry.Registrations
                    .SelectMany(r => r.Services.OfType<TypedService>())
                    .Select(s => s.ServiceType)
                    .Where(t => !t.ContainsGenericParameters)
                    .Distinct()
                    .ToList();
                var failures = services
                    .Select(t => { try { scope.Resolve(MadeThroughFactories.TryGetValue(t, out var factory) ? factory : t); return null; } catch (Exception e) { return t.Name + ": " + e.GetBaseException().Message; } })
                    .Where(f => f != null)
                    .ToList();

                Assert.Contains(services, t => typeof(IHttpController).IsAssignableFrom(t));
                Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
            }
        }
    }
}
