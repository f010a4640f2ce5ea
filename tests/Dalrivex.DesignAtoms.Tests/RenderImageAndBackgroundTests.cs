using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class RenderImageAndBackgroundTests
    {
        private static Product MakeProduct(params BaseItem[] items)
        {
            var surface = new Surface(200, 100);
            surface.Containers.Add(new SurfaceContainer(items) { Name = Const.MainContainerName });
            surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 200, 100)));
            var product = new Product();
            product.Surfaces.Add(surface);
            return product;
        }

        [Theory]
        [InlineData(false, unchecked((int)0xFFFFFFFF))]
        [InlineData(true, unchecked((int)0xFFFFFF00))]
        public void AJpegHiResOfAStateHasItsBackground(bool yellow, int argb)
        {
            using (var core = new CoreContainer())
            using (var file = new MemoryStream())
            using (var jpeg = new MemoryStream())
            {
                var state = new State(MakeProduct());
                state.RenderingConfig.DefaultHiResOutputRendering = new RenderingConfig.HiResOutputRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Jpeg, Dpi = 72 };
                if (yellow)
                    state.RenderingConfig.DefaultHiResOutputRendering.BackgroundColor = new GraphicsMill.RgbColor(255, 255, 0);
                var serializer = core.Resolve<IStateFileSerializer>();
                serializer.Serialize(state, file);
                file.Position = 0;
                state = serializer.Deserialize(file);

                core.Resolve<IProductRenderer>().RenderHiRes(jpeg, state.Product, state.RenderingConfig).Wait();

                using (var image = new Bitmap(jpeg))
                    Assert.Equal(argb, image.GetPixel(100, 50).ToArgb());
            }
        }

        [Fact]
        public void AnImageItemRendersIntoAPdfPageOfTheProductsSize()
        {
            using (var core = new CoreContainer())
            using (var stream = new MemoryStream())
            {
                string imageId;
                using (var bitmap = new Bitmap(10, 10))
                using (var png = new MemoryStream())
                {
                    using (var g = Graphics.FromImage(bitmap))
                        g.Clear(Color.Blue);
                    bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    png.Position = 0;
                    imageId = core.Resolve<IFileCache>().AddFile("png", png, true);
                }
                var product = MakeProduct(new ImageItem(imageId, new PointF(20, 10), 60, 40));
                var pdf = new RenderingConfig.HiResOutputRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Pdf, ColorSpace = GraphicsMill.ColorSpace.Rgb, Dpi = 144 };

                core.Resolve<IProductRenderer>().RenderHiRes(stream, product, new RenderingConfig { DefaultHiResOutputRendering = pdf }).Wait();

                var page = PdfReader.Open(new MemoryStream(stream.ToArray()), PdfDocumentOpenMode.Import).Pages[0];
                Assert.Equal(200, page.Width.Point, 1);
                Assert.Equal(100, page.Height.Point, 1);
                var image = (PdfDictionary)((PdfReference)page.Resources.Elements.GetDictionary("/XObject").Elements.Values.Single()).Value;
                var rgb = image.Stream.UnfilteredValue;
                Assert.Equal(new byte[] { 0, 0, 255 }, rgb.Skip((60 * 400 + 100) * 3).Take(3).ToArray());
            }
        }

        private static void WithATextureRenderer(bool textured, System.Action<TextureContainerRenderer, Canvas.RenderingContext, Canvas.Canvas, IRenderingColorSettings> render)
        {
            using (var core = new CoreContainer())
            using (var context = new Canvas.RenderingContext())
            {
                var configuration = core.Resolve<IConfiguration>();
                var colorManagement = core.Resolve<IColorManagement>();
                var canvas = new Canvas.Canvas(configuration, core.Resolve<IFileCache>(), core.Resolve<ILogger>(), colorManagement) { WorkspaceWidth = 200, WorkspaceHeight = 100 };
                var renderer = new TextureContainerRenderer(configuration, colorManagement, textured
                    ? () => new GraphicsMill.Bitmap(20, 10, GraphicsMill.PixelFormat.Format24bppRgb, GraphicsMill.RgbColor.Red)
                    : (System.Func<GraphicsMill.Bitmap>)null);
                render(renderer, context, canvas, new RenderingColorSettings(null, null, colorManagement.Srgb));
            }
        }

        [Fact]
        public void ATexturedRenderComesBackAtTheRequestedSize()
        {
            WithATextureRenderer(true, (renderer, context, canvas, colors) =>
            {
                using (var bitmap = renderer.Render(context, canvas, 72, GraphicsMill.RgbColor.White, Model.Color.ColorSpace.Rgb, colors, ColorProfilesPreloader.Empty))
                    Assert.Equal((200, 100, 72f, 72f), (bitmap.Width, bitmap.Height, bitmap.DpiX, bitmap.DpiY));
            });
        }

        [Fact]
        public void ATexturedPreviewPdfPageHasTheCanvasSize()
        {
            WithATextureRenderer(true, (renderer, context, canvas, colors) =>
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = new GraphicsMill.Codecs.PdfWriter(stream))
                    {
                        renderer.Render(context, writer, canvas, 72, GraphicsMill.RgbColor.White, Model.Color.ColorSpace.Rgb, colors, ColorProfilesPreloader.Empty, isPreview: true);
                        writer.Close();
                    }
                    var page = PdfReader.Open(new MemoryStream(stream.ToArray()), PdfDocumentOpenMode.Import).Pages[0];
                    Assert.Equal(200, page.Width.Point, 1);
                    Assert.Equal(100, page.Height.Point, 1);
                }
            });
        }

        [Fact]
        public void ATextureRendererWritesAPdfPageWithoutTransformParameters()
        {
            WithATextureRenderer(false, (renderer, context, canvas, colors) =>
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = new GraphicsMill.Codecs.PdfWriter(stream))
                    {
                        renderer.Render(context, writer, canvas, 72, GraphicsMill.RgbColor.White, Model.Color.ColorSpace.Rgb, colors, ColorProfilesPreloader.Empty);
                        writer.Close();
                    }
                    var page = PdfReader.Open(new MemoryStream(stream.ToArray()), PdfDocumentOpenMode.Import).Pages[0];
                    Assert.Equal(200, page.Width.Point, 1);
                    Assert.Equal(100, page.Height.Point, 1);
                }
            });
        }
    }
}
