using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignAtoms.VDP;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class VdpDataTests
    {
        private static Product MakeProduct(params string[] surfaceNames)
        {
            var product = new Product();
            foreach (var name in surfaceNames)
            {
                var container = new SurfaceContainer { Name = Const.MainContainerName };
                container.Items.Add(new PlainTextItem("Hello", new PointF(10, 20), null, 12) { Name = "title" });
                container.Items.Add(new PlaceholderItem(new ImageItem(), new RectangleF(10, 40, 100, 50)) { Name = "photo" });
                var surface = new Surface(200, 100) { Name = name };
                surface.Containers.Add(container);
                product.Surfaces.Add(surface);
            }
            return product;
        }

        private static string Title(Surface surface) => surface.GetAllItems().OfType<PlainTextItem>().Single().Text;

        [Fact]
        public void DataStoredInTheStateIsValidatedFirstAndFillsTheProductLater()
        {
            using (var container = new CoreContainer())
            {
                var vdp = container.Resolve<IVdpService>();
                var state = new State(MakeProduct("front"));
                var bad = JsonConvert.DeserializeObject<ItemsData>("{\"title\": {\"formattedText\": \"<p>open\"}, \"photo\": {\"image\": \"none.jpg\"}}");

                var error = Assert.Throws<ItemsDataValidationException>(() => vdp.ApplyStateVdpData(state, true, null, bad).GetAwaiter().GetResult());
                Assert.False(vdp.ContainsVdpData(state));
                Assert.Contains(error.ValidationResults, r => r.Error && ((ItemDataValidationResult)r).ItemName == "title");
                Assert.Contains(error.ValidationResults, r => r is ItemDataImageNotFoundValidationResult);

                vdp.ApplyStateVdpData(state, true, null, JsonConvert.DeserializeObject<ItemsData>("{\"title\": {\"text\": \"Jane\"}}")).GetAwaiter().GetResult();

                Assert.Equal("Hello", Title(state.Product.Surfaces.Single()));
                Assert.Equal("Jane", Title(vdp.GetCombinedVdpProductFromStateAsync(state).GetAwaiter().GetResult().Surfaces.Single()));
            }
        }

        [Fact]
        public void InterpolationPlaceholdersTakeTheValueAsWritten()
        {
            using (var container = new CoreContainer())
            {
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(container.Settings["FontDirectory"], "DejaVuSans.ttf"));
                var source = new Product();
                var main = new SurfaceContainer { Name = Const.MainContainerName };
                main.Items.Add(new PlainTextItem("Price: {{Price}}", new PointF(10, 20), "DejaVuSans", 12) { Name = "price" });
                main.Items.Add(new PlainTextItem("Cost: ...", new PointF(10, 50), "DejaVuSans", 12)
                {
                    Name = "cost", OriginalText = "Cost: [p]", Placeholders = new[] { new InStringPlaceholder { Id = "[p]", Name = "price" } },
                });
                source.Surfaces.Add(new Surface(200, 100));
                source.Surfaces[0].Containers.Add(main);

                var filled = container.Resolve<IVdpProductBuilder>().BuildProduct(source, JsonConvert.DeserializeObject<ItemsData>("{\"placeholders\": {\"price\": \"$0.99\"}}"));

                var texts = filled.GetAllItems().OfType<PlainTextItem>().Select(t => t.Text);
                Assert.Equal(new[] { "Price: $0.99", "Cost: $0.99" }, texts);
            }
        }

        [Fact]
        public void SizeDataResizesAnEmptyPlaceholder()
        {
            using (var container = new CoreContainer())
            {
                var source = new Product();
                var main = new SurfaceContainer { Name = Const.MainContainerName };
                main.Items.Add(new PlaceholderItem(null, new RectangleF(10, 40, 100, 50)) { Name = "photo" });
                source.Surfaces.Add(new Surface(200, 100));
                source.Surfaces[0].Containers.Add(main);

                var filled = container.Resolve<IVdpProductBuilder>().BuildProduct(source, JsonConvert.DeserializeObject<ItemsData>("{\"photo\": {\"size\": {\"width\": 50, \"height\": 25}}}"));

                Assert.Equal(0.5, filled.GetAllItems().OfType<PlaceholderItem>().Single().Transform.ScaleX, 3);
            }
        }

        [Fact]
        public void RecordsSplitIntoProductsPerRecordOrPerSurfaceAndRecord()
        {
            using (var container = new CoreContainer())
            {
                var builder = container.Resolve<IVdpProductBuilder>();
                var source = MakeProduct("front", "back");
                DataSet Data(bool surfacesFirst) => new DataSet
                {
                    SurfacesData = new SurfaceDataCollection
                    {
                        new SurfaceData
                        {
                            SurfaceBinding = new SurfaceBinding(new[] { "front", "back" }),
                            IterateOverSurfacesFirst = surfacesFirst,
                            Data = new[] { "Ann", "Bob" }.Select(n => JsonConvert.DeserializeObject<ItemsData>("{\"title\": {\"text\": \"" + n + "\"}}")).ToList(),
                        }
                    }
                };

                var perRecord = builder.BuildProductsAsync(source, Data(false), null, SplitOptions.ItemsData).GetAwaiter().GetResult().ToList();
                var perPair = builder.BuildProductsAsync(source, Data(true), null, SplitOptions.ItemsData).GetAwaiter().GetResult().ToList();

                Assert.Equal(new[] { "Ann,Ann", "Bob,Bob" }, perRecord.Select(p => string.Join(",", p.Product.Surfaces.Select(Title))));
                Assert.Equal(new[] { "front", "back" }, perRecord[0].Product.Surfaces.Select(s => s.Name));
                Assert.Equal(new[] { "Ann", "Bob", "Ann", "Bob" }, perPair.Select(p => Title(p.Product.Surfaces.Single())));
                Assert.Equal(new[] { "front", "front", "back", "back" }, perPair.Select(p => p.Product.Surfaces.Single().Name));
            }
        }

        [Fact]
        public void ABindingToAMissingSurfaceIndexIsAnInvalidBinding()
        {
            using (var container = new CoreContainer())
            {
                var data = new DataSet
                {
                    SurfacesData = new SurfaceDataCollection
                    {
                        new SurfaceData { SurfaceBinding = new SurfaceBinding(3), Data = new List<ItemsData> { JsonConvert.DeserializeObject<ItemsData>("{}") } }
                    }
                };

                Assert.Throws<VdpProductBuilderException>(() => container.Resolve<IVdpProductBuilder>().BuildProductAsync(MakeProduct("front"), data, null).GetAwaiter().GetResult());
            }
        }
    }
}
