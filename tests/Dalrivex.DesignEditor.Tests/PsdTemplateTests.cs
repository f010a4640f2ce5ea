using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// A PSD design of two layers, made here, in a design folder of the start class's container
    /// (behind the licence check): its thumbnail and its import as a product.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class PsdTemplateTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "psd-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public async Task APsdDesignGivesItsThumbnailAndImportsWithItsLayers()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "config.json"), "{}");
            File.WriteAllBytes(Path.Combine(_folder, "card.psd"), Psd(60, 40, ("Red", new Rectangle(5, 5, 20, 10), Color.Red), ("Blue", new Rectangle(40, 10, 10, 20), Color.Blue)));
            var config = Path.Combine(_folder, "config.json");
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("DesignFolderPath", _folder), ("TemplateConfigShortcutsPath", config), ("ClientConfigPath", config),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var request = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var rendering = request.Resolve<RenderingController>();
                var urls = (await rendering.GetPsdThumbnails(new GetPsdThumbnailsData { psdTemplateNames = new[] { "card" }, maxWidth = 30, maxHeight = 30 })).thumbnailsImageUrls;
                var thumbnail = await rendering.GetPsdThumbnail(HttpUtility.UrlDecode(urls.Single().Split('/').Last()));
                using (var image = new Bitmap(await thumbnail.Content.ReadAsStreamAsync()))
                {
                    Assert.Equal(new Size(30, 20), image.Size);
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(7, 5).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(22, 10).ToArgb());
                }

                var product = (await request.Resolve<EditorInitController>().GetInitDataByPathToPsd("card")).Product;

                Assert.Equal(60, product.Surfaces[0].Width);
                var items = product.Surfaces[0].GetAllItems().OfType<ImageItem>().Select(i => i.Name + " " + i.SourceRectangle);
                Assert.Equal(new[] { "Red {X=5,Y=5,Width=20,Height=10}", "Blue {X=40,Y=10,Width=10,Height=20}" }, items);
            }
        }

        /// <summary>An RGB PSD on white with opaque layers of one colour each, and its merged image.</summary>
        private static byte[] Psd(int width, int height, params (string Name, Rectangle Bounds, Color Color)[] layers)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            void Int(int value) => writer.Write(IPAddress.HostToNetworkOrder(value));
            void Short(int value) => writer.Write(IPAddress.HostToNetworkOrder((short)value));
            byte[] Plane(Rectangle area, Func<Point, Color> colour, Func<Color, byte> channel) =>
                Enumerable.Range(0, area.Width * area.Height).Select(i => channel(colour(new Point(area.X + i % area.Width, area.Y + i / area.Width)))).ToArray();
            var channels = new Func<Color, byte>[] { c => c.R, c => c.G, c => c.B };
            writer.Write(Encoding.ASCII.GetBytes("8BPS"));
            Short(1); writer.Write(new byte[6]); Short(3); Int(height); Int(width); Short(8); Short(3); Int(0); Int(0);
            var records = new MemoryStream();
            var data = new MemoryStream();
            foreach (var layer in layers)
            {
                var record = new BinaryWriter(records);
                foreach (var edge in new[] { layer.Bounds.Top, layer.Bounds.Left, layer.Bounds.Bottom, layer.Bounds.Right })
                    record.Write(IPAddress.HostToNetworkOrder(edge));
                record.Write(IPAddress.HostToNetworkOrder((short)3));
                for (short id = 0; id < 3; id++)
                {
                    record.Write(IPAddress.HostToNetworkOrder(id));
                    record.Write(IPAddress.HostToNetworkOrder(2 + layer.Bounds.Width * layer.Bounds.Height));
                    data.Write(new byte[2], 0, 2);
                    var plane = Plane(layer.Bounds, p => layer.Color, channels[id]);
                    data.Write(plane, 0, plane.Length);
                }
                var name = Encoding.ASCII.GetBytes(layer.Name);
                var padded = (name.Length + 4) / 4 * 4;
                record.Write(Encoding.ASCII.GetBytes("8BIMnorm"));
                record.Write(new byte[] { 255, 0, 0, 0 });
                record.Write(IPAddress.HostToNetworkOrder(8 + padded));
                record.Write(new byte[8]);
                record.Write((byte)name.Length);
                record.Write(name);
                record.Write(new byte[padded - name.Length - 1]);
            }
            var info = records.Length + data.Length + 2;
            Int((int)(info + info % 2 + 8)); Int((int)(info + info % 2)); Short(layers.Length);
            writer.Write(records.ToArray()); writer.Write(data.ToArray());
            writer.Write(new byte[info % 2]); Int(0);
            Short(0);
            Color Merged(Point p) => layers.LastOrDefault(l => l.Bounds.Contains(p)).Color is Color c && c.A > 0 ? c : Color.White;
            foreach (var channel in channels)
                writer.Write(Plane(new Rectangle(0, 0, width, height), Merged, channel));
            return stream.ToArray();
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
