// Stand-in for the MassTransit.Azure.ServiceBus.Core package, which is not served: the Azure Service Bus
// configuration, handing on to MassTransit's own in-memory transport (there is no Service Bus to reach).
using System;
using System.Collections.Generic;
using MassTransit.ConsumeConfigurators;

namespace MassTransit.Azure.ServiceBus.Core
{
    public interface IServiceBusBusFactoryConfigurator
    {
        /// <summary>
        /// The namespace's connection string; kept, as the in-memory transport connects nowhere.
        /// </summary>
        void Host(string connectionString);

        /// <summary>
        /// A subscription to the topic of T. Subscriptions of one name share one receive endpoint,
        /// which receives every message type its consumers handle.
        /// </summary>
        void SubscriptionEndpoint<T>(string subscriptionName, Action<IServiceBusSubscriptionEndpointConfigurator> configure)
            where T : class;
    }

    public interface IServiceBusSubscriptionEndpointConfigurator
    {
        /// <summary>
        /// How long an idle subscription lives; in-memory endpoints end with the bus.
        /// </summary>
        TimeSpan AutoDeleteOnIdle { get; set; }

        IReceiveEndpointConfigurator ReceiveEndpoint { get; }
    }

    public static class ServiceBusSubscriptionEndpointConfiguratorExtensions
    {
        /// <summary>
        /// Configures the registered consumer T on the subscription's receive endpoint.
        /// </summary>
        public static void ConfigureConsumer<T>(this IServiceBusSubscriptionEndpointConfigurator configurator,
            IRegistration registration, Action<IConsumerConfigurator<T>> configure = null)
            where T : class, IConsumer
        {
            configurator.ReceiveEndpoint.ConfigureConsumer(registration, configure);
        }
    }

    internal class InMemoryServiceBusBusFactoryConfigurator : IServiceBusBusFactoryConfigurator
    {
        private readonly IInMemoryBusFactoryConfigurator _configurator;
        private readonly HashSet<string> _subscriptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public InMemoryServiceBusBusFactoryConfigurator(IInMemoryBusFactoryConfigurator configurator)
        {
            _configurator = configurator;
        }

        public string ConnectionString { get; private set; }

        public void Host(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public void SubscriptionEndpoint<T>(string subscriptionName, Action<IServiceBusSubscriptionEndpointConfigurator> configure)
            where T : class
        {
            if (!_subscriptions.Add(subscriptionName))
            {
                return;
            }
            _configurator.ReceiveEndpoint(subscriptionName, e => configure(new SubscriptionEndpointConfigurator(e)));
        }
    }

    internal class SubscriptionEndpointConfigurator : IServiceBusSubscriptionEndpointConfigurator
    {
        public SubscriptionEndpointConfigurator(IReceiveEndpointConfigurator receiveEndpoint)
        {
            ReceiveEndpoint = receiveEndpoint;
        }

        public TimeSpan AutoDeleteOnIdle { get; set; }

        public IReceiveEndpointConfigurator ReceiveEndpoint { get; }
    }
}

namespace MassTransit
{
    using MassTransit.Azure.ServiceBus.Core;

    public static class ServiceBusRegistrationExtensions
    {
        /// <summary>
        /// Uses Azure Service Bus as the bus's transport: here MassTransit's in-memory transport,
        /// configured through the Service Bus configurator.
        /// </summary>
        public static void UsingAzureServiceBus(this IBusRegistrationConfigurator configurator,
            Action<IBusRegistrationContext, IServiceBusBusFactoryConfigurator> configure)
        {
            configurator.UsingInMemory((context, cfg) => configure(context, new InMemoryServiceBusBusFactoryConfigurator(cfg)));
        }
    }
}
