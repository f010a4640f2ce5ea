using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class RenderHiResPdfTests
    {
        [Fact]
        public void AProductRendersToAPdfPageOfItsSizeHoldingItsPixels()
        {
            var container = new SurfaceContainer { Name = Const.MainContainerName };
            container.Items.Add(new RectangleItem(20, 10, 60, 40) { FillColor = new RgbColor(255, 0, 0), BorderWidth = 0 });
            var surface = new Surface(200, 100);
            surface.Containers.Add(container);
            surface.PrintAreas.Add(new PrintArea(new System.Drawing.RectangleF(0, 0, 200, 100)));
            var product = new Product();
            product.Surfaces.Add(surface);
            var pdf = new RenderingConfig.HiResOutputRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Pdf, ColorSpace = GraphicsMill.ColorSpace.Rgb, Dpi = 144 };

            using (var core = new CoreContainer())
            using (var stream = new MemoryStream())
            {
                core.Resolve<IProductRenderer>().RenderHiRes(stream, product, new RenderingConfig { DefaultHiResOutputRendering = pdf }).Wait();

                var page = PdfReader.Open(new MemoryStream(stream.ToArray()), PdfDocumentOpenMode.Import).Pages[0];
                Assert.Equal(200, page.Width.Point, 1);
                Assert.Equal(100, page.Height.Point, 1);
                var image = (PdfDictionary)((PdfReference)page.Resources.Elements.GetDictionary("/XObject").Elements.Values.Single()).Value;
                Assert.Equal(400, image.Elements.GetInteger("/Width"));
                Assert.Equal(200, image.Elements.GetInteger("/Height"));
                var rgb = image.Stream.UnfilteredValue;
                Assert.Equal(new byte[] { 255, 0, 0 }, new[] { rgb[(50 * 400 + 90) * 3], rgb[(50 * 400 + 90) * 3 + 1], rgb[(50 * 400 + 90) * 3 + 2] });
                var alpha = ((PdfDictionary)((PdfReference)image.Elements["/SMask"]).Value).Stream.UnfilteredValue;
                Assert.Equal(new byte[] { 255, 0 }, new[] { alpha[50 * 400 + 90], alpha[150 * 400 + 300] });
            }
        }
    }
}
