// Stand-in for the MassTransit.Autofac package, which is not served: MassTransit's registration on an Autofac ContainerBuilder.
using System;
using System.Collections.Generic;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using MassTransit.ExtensionsDependencyInjectionIntegration;
using Microsoft.Extensions.DependencyInjection;

namespace MassTransit
{
    public static class ContainerBuilderRegistrationExtensions
    {
        /// <summary>
        /// Registers MassTransit (the bus, its endpoints and the consumers added by configure) in
        /// the container: MassTransit's own registration fills a service collection, which is then
        /// added to the builder, so consumers get their dependencies from the container.
        /// </summary>
        public static ContainerBuilder AddMassTransit(this ContainerBuilder builder, Action<IServiceCollectionBusConfigurator> configure)
        {
            var services = new ServiceList();
            services.AddMassTransit(configure);
            builder.Populate(services);
            return builder;
        }

        private class ServiceList : List<ServiceDescriptor>, IServiceCollection
        {
        }
    }
}
