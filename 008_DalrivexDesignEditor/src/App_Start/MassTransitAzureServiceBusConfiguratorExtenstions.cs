/*
 * Registers an Azure Service Bus subscription endpoint for every message type a consumer class
 * handles. It finds the type argument of each closed IConsumer<> interface on T, then calls the
 * generic SubscriptionEndpoint once per message type with the same subscription name and callback.
 */
using System;
using System.Linq;
using System.Reflection;
using MassTransit;
using MassTransit.Azure.ServiceBus.Core;

namespace Dalrivex.DesignEditor.App_Start
{
    public static class MassTransitAzureServiceBusConfiguratorExtenstions
    {
        public static void SubscriptionEndpoints<T>(this IServiceBusBusFactoryConfigurator cfg, string subscriptionName,
            Action<IServiceBusSubscriptionEndpointConfigurator> configure)
            where T : class
        {
            // A T that implements no IConsumer<> yields an empty list, so no endpoint is
            // registered.
            var consumerTypes = typeof(T).GetTypeInfo().GetInterfaces().Where(x =>
                x.IsGenericType
                && x.GetGenericTypeDefinition() == typeof(IConsumer<>))
                .Select(x => x.GetGenericArguments().First())
                .ToList();
            foreach (var consumerType in consumerTypes)
            {
                // The message type is known only at run time, so reflection closes the (string,
                // Action) overload over it before invoking on cfg.
                typeof(IServiceBusBusFactoryConfigurator)
                    .GetMethod(nameof(IServiceBusBusFactoryConfigurator.SubscriptionEndpoint),
                        new[] {typeof(string), typeof(Action<IServiceBusSubscriptionEndpointConfigurator>)})
                    .MakeGenericMethod(consumerType)
                    .Invoke(cfg, new object[] {subscriptionName, configure});
            }
        }
    }
}
