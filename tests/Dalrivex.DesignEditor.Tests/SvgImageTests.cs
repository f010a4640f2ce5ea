using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// An SVG of a green square and a red ring, made here: loaded as an image item of a product
    /// (its size, and its colours in the product's proof) and as a design of shapes.
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public class SvgImageTests
    {
        private const string Svg = "<svg xmlns='http://www.w3.org/2000/svg' width='40' height='20'><rect width='20' height='20' fill='#00ff00'/>"
            + "<circle cx='30' cy='10' r='5' fill='none' stroke='#ff0000' stroke-width='2'/></svg>";
        private readonly IContainer _container;

        public SvgImageTests(EditorHost host)
        {
            _container = host.Container;
        }

        [Fact]
        public void AnSvgLoadsAsAnImageAndAsADesignWithItsSizeAndColours()
        {
            var image = new ImageItem();
            _container.Resolve<IImageLoader>().LoadImage(image, new MemoryStream(Encoding.UTF8.GetBytes(Svg)), true, true, false);
            Assert.Equal(new RectangleF(0, 0, 40, 20), image.SourceRectangle);
            var container = new SurfaceContainer { Name = Const.MainContainerName };
            container.Items.Add(image);
            var surface = new Surface(40, 20);
            surface.Containers.Add(container);
            surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 40, 20)));
            new Product().Surfaces.Add(surface);
            var proof = new MemoryStream();
            var config = new RenderingConfig { DefaultProofRendering = new RenderingConfig.ProofImageRendering { FileFormat = FileFormat.Png } };
            _container.Resolve<IProductRenderer>().RenderProof(proof, surface, config, new Size(80, 80)).Wait();
            proof.Position = 0;
            using (var bitmap = new Bitmap(proof))
            {
                Assert.Equal(new Size(80, 40), bitmap.Size);
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(60, 20).A);
            }

            using (var reader = (SvgReader)ImageReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(Svg))))
            {
                var shapes = ImagePickerController.CreateGroupItemFromSvg(reader).Items.Cast<ShapeItem>().ToArray();

                Assert.Equal("{X=0,Y=0,Width=20,Height=20} rgba(0,255,0,255)", shapes[0].SourcePath.GetBounds() + " " + shapes[0].FillColor);
                Assert.Equal("{X=25,Y=5,Width=10,Height=10} rgba(255,0,0,255) 2", shapes[1].SourcePath.GetBounds() + " " + shapes[1].BorderColor + " " + shapes[1].BorderWidth);
            }
        }
    }
}
