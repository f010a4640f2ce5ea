using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using ImageMagick;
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
            using (var layers = new MagickImageCollection())
            {
                var red = new MagickImage(MagickColors.Red, 20, 10) { Label = "Red", Page = new MagickGeometry(5, 5, 20, 10) };
                var blue = new MagickImage(MagickColors.Blue, 10, 20) { Label = "Blue", Page = new MagickGeometry(40, 10, 10, 20) };
                var merged = new MagickImage(MagickColors.White, 60, 40);
                merged.Composite(red, 5, 5, CompositeOperator.Over);
                merged.Composite(blue, 40, 10, CompositeOperator.Over);
                layers.AddRange(new[] { merged, red, blue });
                layers.Write(Path.Combine(_folder, "card.psd"), MagickFormat.Psd);
            }
            var config = Path.Combine(_folder, "config.json");
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("DesignFolderPath", _folder), ("TemplateConfigShortcutsPath", config), ("ClientConfigPath", config),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var request = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var rendering = request.Resolve<RenderingController>();
                var urls = (await rendering.GetPsdThumbnails(new GetPsdThumbnailsData { psdTemplateNames = new[] { "card" }, maxWidth = 30, maxHeight = 30 })).thumbnailsImageUrls;
                var thumbnail = await rendering.GetPsdThumbnail(HttpUtility.UrlDecode(urls.Single().Split('/').Last()));
                using (var image = new System.Drawing.Bitmap(await thumbnail.Content.ReadAsStreamAsync()))
                {
                    Assert.Equal(new System.Drawing.Size(30, 20), image.Size);
                    Assert.Equal(System.Drawing.Color.Red.ToArgb(), image.GetPixel(7, 5).ToArgb());
                    Assert.Equal(System.Drawing.Color.Blue.ToArgb(), image.GetPixel(22, 10).ToArgb());
                }

                var product = (await request.Resolve<EditorInitController>().GetInitDataByPathToPsd("card")).Product;

                Assert.Equal(60, product.Surfaces[0].Width);
                var items = product.Surfaces[0].GetAllItems().OfType<ImageItem>().Select(i => i.Name + " " + i.SourceRectangle);
                Assert.Equal(new[] { "Red {X=5,Y=5,Width=20,Height=10}", "Blue {X=40,Y=10,Width=10,Height=20}" }, items);
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
