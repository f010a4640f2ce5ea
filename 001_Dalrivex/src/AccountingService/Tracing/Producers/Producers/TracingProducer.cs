/*
 * Publishes rendering details to a message queue whose name comes from the settings, using
 * MassTransit. The queue endpoint is looked up once, when the producer is built. A failed send is
 * logged and does not reach the caller.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.MassTransit.Accounting;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Dalrivex.AccountingService.Tracing.Producers.Producers
{
    public class TracingProducer
    {
        private readonly ILogger<TracingProducer> _logger;
        private readonly ISendEndpoint _sendEndpoint;

        public TracingProducer(ILogger<TracingProducer> logger, ISendEndpointProvider provider, TracingProducerSettings settings)
        {
            _logger = logger;
            // Blocks on `.Result` until the endpoint lookup finishes, and does it only once per
            // producer, so every later send reuses this endpoint.
            _sendEndpoint = provider.GetSendEndpoint(GetSendingAddress(settings.MessageQueueName)).Result;
        }

        public async Task TraceRenderingInfoAsync(IRenderingInfo info)
        {
            try
            {
                await _sendEndpoint.Send(info);
            }
            catch (Exception e)
            {
                // The exception is logged and then swallowed, so awaiting callers never see a send
                // failure.
                _logger.LogError(e, "Failed to send rendering info");
            }
        }

        /// <summary>
        /// For example, "accounting" becomes "queue:accounting", MassTransit's short queue address
        /// form.
        /// </summary>
        private static Uri GetSendingAddress(string queueName) => new Uri($"queue:{queueName}");
    }

    public class TracingProducerSettings
    {
        public TracingProducerSettings(string messageQueueName)
        {
            MessageQueueName = messageQueueName;
            Validate();
        }

        public string MessageQueueName { get; }

        private void Validate()
        {
            // Throws ArgumentNullException for an empty name as well as for null.
            if (string.IsNullOrEmpty(MessageQueueName))
                throw new ArgumentNullException(nameof(MessageQueueName));
        }
    }
}
