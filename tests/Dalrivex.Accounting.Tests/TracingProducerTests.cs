using System;
using System.Threading.Tasks;
using Dalrivex.AccountingService.Tracing.Producers.Producers;
using Dalrivex.MassTransit.Accounting;
using MassTransit;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Dalrivex.Accounting.Tests
{
    public class TracingProducerTests
    {
        private class RenderingInfo : IRenderingInfo
        {
            public int TenantId { get; set; }
            public int ProjectId { get; set; }
            public string JobId { get; set; }
            public string DesignId { get; set; }
            public long TotalPrintFilesSizeInBytes { get; set; }
            public int PrintFileCount { get; set; }
            public int PrintFileDpi { get; set; }
            public DateTime RenderingStartTime { get; set; }
            public string RenderingSource { get; set; }
            public int RenderedAreaInPoints { get; set; }
            public bool IsVdp { get; set; }
        }

        [Fact]
        public async Task ConsumerOnTheQueueReceivesTheSentValues()
        {
            var received = new TaskCompletionSource<IRenderingInfo>();
            var bus = Bus.Factory.CreateUsingInMemory(cfg =>
                cfg.ReceiveEndpoint("accounting", e => e.Handler<IRenderingInfo>(ctx =>
                {
                    received.TrySetResult(ctx.Message);
                    return Task.CompletedTask;
                })));
            await bus.StartAsync();
            try
            {
                var producer = new TracingProducer(NullLogger<TracingProducer>.Instance, bus, new TracingProducerSettings("accounting"));
                var start = new DateTime(2026, 12, 1, 10, 30, 0, DateTimeKind.Utc);
                await producer.TraceRenderingInfoAsync(new RenderingInfo
                {
                    TenantId = 7, ProjectId = 3, JobId = "job-1", DesignId = "design-9",
                    TotalPrintFilesSizeInBytes = 5_000_000_000L, PrintFileCount = 2, PrintFileDpi = 300,
                    RenderingStartTime = start, RenderingSource = "editor", RenderedAreaInPoints = 1200, IsVdp = true
                });

                var done = await Task.WhenAny(received.Task, Task.Delay(TimeSpan.FromSeconds(20)));
                Assert.Same(received.Task, done);
                var info = await received.Task;
                Assert.Equal(7, info.TenantId);
                Assert.Equal(3, info.ProjectId);
                Assert.Equal("job-1", info.JobId);
                Assert.Equal("design-9", info.DesignId);
                Assert.Equal(5_000_000_000L, info.TotalPrintFilesSizeInBytes);
                Assert.Equal(2, info.PrintFileCount);
                Assert.Equal(300, info.PrintFileDpi);
                Assert.Equal(start, info.RenderingStartTime.ToUniversalTime());
                Assert.Equal("editor", info.RenderingSource);
                Assert.Equal(1200, info.RenderedAreaInPoints);
                Assert.True(info.IsVdp);
            }
            finally
            {
                await bus.StopAsync();
            }
        }

        [Fact]
        public void SettingsRefuseAnEmptyQueueName()
        {
            Assert.Throws<ArgumentNullException>(() => new TracingProducerSettings(""));
            Assert.Throws<ArgumentNullException>(() => new TracingProducerSettings(null));
        }
    }
}
