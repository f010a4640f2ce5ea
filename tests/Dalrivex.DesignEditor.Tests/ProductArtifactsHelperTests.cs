using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code;
using Xunit;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig;

namespace Dalrivex.DesignEditor.Tests
{
    public class ProductArtifactsHelperTests
    {
        private static Product TwoSurfaces()
        {
            Surface MakeSurface() => new Surface(100, 100, null, new Collection<PrintArea> { new PrintArea(new RectangleF(0, 0, 100, 100)) });
            return new Product(null, "card", new Collection<Surface> { MakeSurface(), MakeSurface() });
        }

        [Fact]
        public void SeparateFilesGiveOneOutputForEachPrintArea()
        {
            var artifacts = new ProductArtifactsHelper().ProductArtifacts(TwoSurfaces(), new RenderingConfig { HiResOutputToSeparateFiles = true });

            Assert.Equal(new[] { (0, 0), (1, 0) }, artifacts.Select(a => (a.surfaceIndex, a.printAreaIndex)).ToArray());
        }

        [Fact]
        public void OneFileHoldsEverySurface()
        {
            var artifact = Assert.Single(new ProductArtifactsHelper().ProductArtifacts(TwoSurfaces(), new RenderingConfig { HiResOutputToSeparateFiles = false }));

            Assert.Equal((-1, -1, (int?)null), (artifact.surfaceIndex, artifact.printAreaIndex, artifact.containerIndex));
        }
    }
}
