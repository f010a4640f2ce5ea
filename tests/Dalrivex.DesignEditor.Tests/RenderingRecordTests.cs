using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.MassTransit.Accounting;
using MassTransit;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class RenderingRecordTests
    {
        [Fact]
        public async Task AHiResRenderingSendsItsRecordWithTheConfiguredTenantToTheTracingQueue()
        {
            var busSettings = new NameValueCollection { { "MessageBus:AzureServiceBus", "Endpoint=sb://127.0.0.1/" }, { "Accounting:TracingQueueName", "accounting" } };
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(),
                TestConfiguration.Create(("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(busSettings)), ("AssetStorageTenantId", (int?)7))))
            {
                var received = new TaskCompletionSource<IRenderingInfo>();
                await container.Resolve<IBus>().ConnectReceiveEndpoint("accounting", e => e.Handler<IRenderingInfo>(ctx => Task.FromResult(received.TrySetResult(ctx.Message)))).Ready;
                var surface = new Surface(200, 100);
                surface.Containers.Add(new SurfaceContainer { Name = Const.MainContainerName });
                surface.Containers[0].Items.Add(new RectangleItem(20, 10, 60, 40) { FillColor = new RgbColor(255, 0, 0) });
                surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 200, 100)));
                var product = new Product();
                product.Surfaces.Add(surface);
                var config = RenderingConfig.GetDefault();
                config.DefaultHiResOutputRendering.FileFormat = GraphicsMill.Codecs.FileFormat.Png;
                config.DefaultHiResOutputRendering.Dpi = 144;

                var path = await ((ProductRenderer)container.Resolve<IProductRenderer>()).RenderHiResOutput(product, config, 0, 0, -1, new DesignEditorRenderingState("state-1", false, 4));

                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(20000)));
                var info = await received.Task;
                Assert.Equal((1, new FileInfo(path).Length, 144, 20000), (info.PrintFileCount, info.TotalPrintFilesSizeInBytes, info.PrintFileDpi, info.RenderedAreaInPoints));
                Assert.Equal(("state-1", 4, 7), (info.DesignId, info.ProjectId, info.TenantId));
                File.Delete(path);
            }
        }
    }
}
