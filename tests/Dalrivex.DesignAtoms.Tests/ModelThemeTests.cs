using System.Linq;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ModelThemeTests
    {
        [Fact]
        public void ThemeColoursReachBoundItemsAndLeaveTheThemeAsItWas()
        {
            using (var container = new CoreContainer())
            {
                var theme = JsonConvert.DeserializeObject<ProductThemeConfig>(
                    "{\"accent\": \"#ff0000\", \"base\": {\"fillColor\": \"#00ff00\", \"stroke\": {\"color\": \"#0000ff\"}}}");
                var bound = new RectangleItem(0, 0, 10, 10) { ThemeBinding = new ThemeBinding { Styles = new[] { "base" }, Fill = "accent", Stroke = "accent" } };
                var styled = new RectangleItem(0, 0, 10, 10) { ThemeBinding = new ThemeBinding { Styles = new[] { "base" } } };
                var surfaceContainer = new SurfaceContainer { Name = Const.MainContainerName };
                surfaceContainer.Items.Add(bound);
                surfaceContainer.Items.Add(styled);
                var surface = new Surface(100, 100);
                surface.Containers.Add(surfaceContainer);
                var product = new Product();
                product.Surfaces.Add(surface);

                container.Resolve<IProductHandler>().ApplyProductTheme(product, theme, null).GetAwaiter().GetResult();

                Assert.Equal(new RgbColor(255, 0, 0).ToInt32(), bound.FillColor.ToInt32());
                Assert.Equal(new RgbColor(0, 255, 0).ToInt32(), styled.FillColor.ToInt32());
                Assert.Equal("#0000ff", theme.GetItemData("base").Stroke.Color);
            }
        }

        [Fact]
        public void AThemeValueThatIsNeitherColourNorStyleIsRefused()
        {
            Assert.Throws<ProductThemeConfigSerializationException>(() => JsonConvert.DeserializeObject<ProductThemeConfig>("{\"accent\": 5}"));
        }
    }
}
