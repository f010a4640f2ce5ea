/*
 * ConfigureMessageBus reads both transport settings and returns early when neither is set.
 * Otherwise it registers DesignEditorConsumer with exactly one transport and adds a container
 * build callback that starts the bus. It then registers the tracing producer. The bus therefore
 * starts only after the container is built. The early return also skips the tracing registration,
 * so tracing needs a message bus to be configured as well.
 */
using System;
using System.Reflection;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignEditor.Code.Services.MassTransit;
using Autofac;
using Dalrivex.AccountingService.Tracing.Producers.Producers;
using MassTransit;
using MassTransit.Azure.ServiceBus.Core;
using Microsoft.Extensions.Logging.Abstractions;
using NLog;

namespace Dalrivex.DesignEditor.App_Start
{
    /// <summary>
    /// Registers MassTransit with RabbitMQ or Azure Service Bus (RabbitMQ when both are
    /// configured), starts the bus once the container is built, and registers the tracing
    /// producer.
    /// </summary>
    public class MassTransitConfig
    {
        public static void ConfigureMessageBus(ContainerBuilder builder, ISpConfiguration configuration, ILogger _logger)
        {
            // Prefix shared by every log line this method writes.
            const string logMsg = nameof(CustomersCanvasInitialization) + "." + nameof(ConfigureMessageBus);
            _logger.TraceExt($"{logMsg} start");
            
            var rabbitMqConf = configuration.MessageBusConfiguration.RabbitMqConfiguration;
            var azureConf = configuration.MessageBusConfiguration.AzureServiceBusConfiguration;

            // This return comes before RegisterTracingProducer, so with no transport the tracing
            // producer is not registered even when TracingQueueName is set.
            if (rabbitMqConf == null && azureConf == null)
            {
                return;
            }

            builder.AddMassTransit(x =>
            {
                x.AddConsumer<DesignEditorConsumer>();

                // When both transports are configured, this branch wins and the Azure settings are
                // ignored.
                if (rabbitMqConf != null)
                {
                    x.UsingRabbitMq((context, cfg) =>
                    {
                        cfg.Host(rabbitMqConf.Host, rabbitMqConf.VirtualHost, configurator =>
                        {
                            configurator.Username(rabbitMqConf.User);
                            configurator.Password(rabbitMqConf.Password);
                        });

                        // No queue name is passed here, so the endpoint name is left to
                        // MassTransit.
                        cfg.ReceiveEndpoint(e =>
                        {
                            e.ConfigureConsumer<DesignEditorConsumer>(context);
                        });
                    });
                }
                else if (azureConf != null)
                {
                    x.UsingAzureServiceBus((context, cfg) =>
                    {
                        cfg.Host(azureConf.ConnectionString);

                        // The executing assembly's version becomes part of the subscription name.
                        var version = AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly());

                        // A fresh GUID per process start gives each running instance its own
                        // subscription, so every instance receives its own copy of each message.
                        cfg.SubscriptionEndpoints<DesignEditorConsumer>($"DE-{version}-{Guid.NewGuid():D}", e =>
                        {
                            e.ConfigureConsumer<DesignEditorConsumer>(context);
                            // Subscriptions left by stopped instances go idle and are removed
                            // after five minutes, so the per-start GUIDs do not pile up.
                            e.AutoDeleteOnIdle = TimeSpan.FromMinutes(5);
                        });
                    });
                }
            });

            // The callback runs once the container is built, because IBusControl can only be
            // resolved from the finished container.
            builder.RegisterBuildCallback(c =>
            {
                try
                {
                    _logger.Info($"{logMsg}. Starting service bus");
                    var bus = c.Resolve<IBusControl>();
                    bus?.Start();
                    _logger.Info($"{logMsg}. Started service bus");
                }
                catch (Exception e)
                {
                    _logger.ErrorExt(e, $"{logMsg}. Exception: {e.Message}");
                    // Rethrowing after logging lets a bus that cannot start fail the container
                    // build instead of going unnoticed.
                    throw;
                }
            });

            RegisterTracingProducer(builder, configuration);

            _logger.TraceExt($"{logMsg} end");
        }

        public static void RegisterTracingProducer(ContainerBuilder builder, ISpConfiguration configuration)
        {
            // The tracing producer is registered only when a queue name is set, so anything that
            // resolves TracingProducer fails without one; the rendering notifier then sends each
            // rendering's record through it.
            if (!string.IsNullOrEmpty(configuration.MessageBusConfiguration.TracingQueueName))
            {
                // A no-op logger satisfies TracingProducer's ILogger<TracingProducer> dependency,
                // so its log output is discarded.
                builder.RegisterType<NullLogger<TracingProducer>>().As<Microsoft.Extensions.Logging.ILogger<TracingProducer>>();
                var settings = new TracingProducerSettings(configuration.MessageBusConfiguration.TracingQueueName);
                builder.RegisterInstance(settings).As<TracingProducerSettings>();
                builder.RegisterType<TracingProducer>();
                // Only the notifier is a singleton. TracingProducer keeps Autofac's default
                // lifetime, which gives a new instance for each dependency that asks for it.
                builder.RegisterType<TracingRenderingNotifier>().As<IRenderingNotifier>().SingleInstance();
            }
        }
    }
}
