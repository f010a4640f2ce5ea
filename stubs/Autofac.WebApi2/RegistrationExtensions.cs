// Stand-in for the Autofac.WebApi2 package, which is not served: container registrations for Web API.
using System;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.WebApi
{
    public static class RegistrationExtensions
    {
        internal const string ActionFilterMetadataKey = "AutofacWebApiActionFilterFor";

        /// <summary>
        /// Registers every public, concrete IHttpController in the assemblies whose name ends with
        /// "Controller", one instance per request.
        /// </summary>
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle>
            RegisterApiControllers(this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t) && !t.IsAbstract
                            && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .InstancePerRequest();
        }

        /// <summary>
        /// Registers the filter as an action filter run for every action of TController and of the
        /// controllers derived from it. The filter provider must be registered too.
        /// </summary>
        public static IRegistrationBuilder<object, IConcreteActivatorData, SingleRegistrationStyle>
            AsWebApiActionFilterFor<TController>(this IRegistrationBuilder<object, IConcreteActivatorData, SingleRegistrationStyle> registration)
            where TController : IHttpController
        {
            return registration.As<IAutofacActionFilter>().WithMetadata(ActionFilterMetadataKey, typeof(TController));
        }

        /// <summary>
        /// Registers the filter provider that runs the container's action filters, in place of
        /// Web API's own attribute filter provider (whose work it also does).
        /// </summary>
        public static void RegisterWebApiFilterProvider(this ContainerBuilder builder, HttpConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            foreach (var provider in configuration.Services.GetFilterProviders().OfType<ActionDescriptorFilterProvider>().ToList())
            {
                configuration.Services.Remove(typeof(IFilterProvider), provider);
            }
            builder.Register(c => new AutofacWebApiFilterProvider(c.Resolve<ILifetimeScope>()))
                .As<IFilterProvider>()
                .SingleInstance();
        }
    }
}
