using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ModelSurfaceTests
    {
        [Fact]
        public void BoundsDataIsTheContentClippedToTheFirstPrintAreaInItsOwnCoordinates()
        {
            using (var container = new CoreContainer())
            {
                var background = new SurfaceContainer { Name = Const.BgContainerName };
                background.Items.Add(new RectangleItem(0, 0, 300, 300));
                var main = new SurfaceContainer { Name = Const.MainContainerName };
                main.Items.Add(new RectangleItem(30, 40, 20, 20) { BorderWidth = 0 });
                main.Items.Add(new RectangleItem(100, 100, 50, 50) { BorderWidth = 0 });
                var surface = new Surface(300, 300);
                surface.Containers.Add(background);
                surface.Containers.Add(main);
                surface.PrintAreas.Add(new PrintArea(new RectangleF(10, 10, 100, 100)));
                var empty = new Surface(300, 300);
                empty.PrintAreas.Add(new PrintArea(new RectangleF(10, 10, 100, 100)));
                var product = new Product();
                product.Surfaces.Add(surface);
                product.Surfaces.Add(empty);

                var bounds = container.Resolve<IProductHandler>().GetBoundsData(product).ToList();

                Assert.Equal(new RectangleF(20, 30, 80, 70), bounds[0]);
                Assert.Equal(RectangleF.Empty, bounds[1]);
            }
        }

        [Fact]
        public void NullBleedAndSlugBecomeZeroMargins()
        {
            var printArea = new PrintArea(new RectangleF(0, 0, 100, 100), bleed: new Margin(5), slug: new Margin(5));

            printArea.Bleed = null;
            printArea.Slug = null;

            Assert.Equal(new Margin(0), printArea.Bleed);
            Assert.Equal(new Margin(0), printArea.Slug);
        }

        [Fact]
        public void ACloneOfAPlainContainerHoldsCopiesOfItsItems()
        {
            var container = new Container(new[] { new RectangleItem(0, 0, 10, 10) { Name = "box" } });

            var clone = (Container)container.Clone();

            var item = clone.Items.Single();
            Assert.Equal("box", item.Name);
            Assert.NotSame(container.Items.Single(), item);
            Assert.Same(clone, item.ParentContainer);
        }
    }
}
