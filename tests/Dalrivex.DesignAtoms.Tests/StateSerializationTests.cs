using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.VDP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class StateSerializationTests
    {
        private static Product MakeProduct()
        {
            var container = new SurfaceContainer { Name = Const.MainContainerName };
            container.Items.Add(new PlainTextItem("Hello", new PointF(10, 20), null, 12) { Name = "title" });
            container.Items.Add(new PlaceholderItem(new ImageItem(), new RectangleF(10, 40, 100, 50)) { Name = "photo" });
            container.Items.Add(new RectangleItem(0, 0, 30, 40) { Name = "box", FillColor = new RgbColor(255, 0, 0) });
            container.Items.Add(new GroupItem(new Item[] { new RectangleItem(5, 5, 10, 10) { Name = "inner" } }) { Name = "group" });
            var surface = new Surface(200, 100);
            surface.Containers.Add(container);
            var product = new Product();
            product.Surfaces.Add(surface);
            return product;
        }

        private static StateSerializer CreateSerializer(CoreContainer container)
        {
            return new StateSerializer(container.Resolve<ProductJsonConverter>(), container.Resolve<JsonColorConverter>(), new BaseStateDataConverter(), container.Resolve<IFileCache>());
        }

        private static Item Find(Product product, string name)
        {
            return (Item)product.GetAllItems(new GetAllItemsOptions { IncludeGroupItemChildren = true }).First(i => i.Name == name);
        }

        [Fact]
        public void StateJsonKeepsTextPlaceholderRectangleAndGroup()
        {
            using (var container = new CoreContainer())
            {
                var serializer = CreateSerializer(container);
                var product = MakeProduct();

                var json = serializer.Serialize(new State(product));
                var read = serializer.Deserialize<State>(json).Product;

                Assert.Equal("Hello", ((PlainTextItem)Find(read, "title")).Text);
                Assert.Equal(new RectangleF(10, 40, 100, 50), ((PlaceholderItem)Find(read, "photo")).SourceRectangle);
                Assert.IsType<ImageItem>(((PlaceholderItem)Find(read, "photo")).Content);
                Assert.Equal(Find(product, "box"), Find(read, "box"));
                Assert.Equal(new RgbColor(255, 0, 0).ToInt32(), ((RectangleItem)Find(read, "box")).FillColor.ToInt32());
                Assert.IsType<GroupItem>(Find(read, "group"));
                Assert.Equal(new RectangleF(5, 5, 10, 10), ((RectangleItem)Find(read, "inner")).SourceRectangle);
            }
        }

        [Fact]
        public void ClipartSavedWithoutColorGroupsReadsBack()
        {
            using (var container = new CoreContainer())
            {
                var serializer = CreateSerializer(container);
                var product = MakeProduct();
                product.Surfaces[0].Containers[0].Items.Add(new ClipartItem(new Item[] { new RectangleItem(0, 0, 5, 5) }) { Name = "clipart" });
                var state = JObject.Parse(serializer.Serialize(new State(product)));
                ((JObject)state.SelectToken("$..items[?(@.name == 'clipart')]")).Remove("colorGroups");

                var read = serializer.Deserialize<State>(state.ToString()).Product;

                Assert.Single(Assert.IsType<ClipartItem>(Find(read, "clipart")).Items);
            }
        }

        [Fact]
        public void FiltersEffectKeepsItsSepiaAlgorithm()
        {
            var settings = new JsonSerializerSettings { ContractResolver = new CcCamelCaseNamesContractResolver(null), Converters = { new EffectConverter(SepiaAlgorithm.GIMP_FINITE) } };
            var json = JsonConvert.SerializeObject(new FiltersEffect(SepiaAlgorithm.Vintage1) { Sepia = true }, settings);

            var read = (FiltersEffect)JsonConvert.DeserializeObject<BaseImageEffect>(json, settings);

            Assert.Equal(SepiaAlgorithm.Vintage1, read.SepiaAlgorithm);
        }

        [Fact]
        public void StateSavedToAStreamReadsBack()
        {
            using (var container = new CoreContainer())
            using (var stream = new MemoryStream())
            {
                var serializer = CreateSerializer(container);
                serializer.Serialize(new State(MakeProduct()), stream);
                stream.Position = 0;

                var read = serializer.Deserialize<State>(stream);

                Assert.Equal("Hello", ((PlainTextItem)Find(read.Product, "title")).Text);
            }
        }

        [Fact]
        public void APackageWithAnEmptyCustomDataEntryReadsBack()
        {
            using (var container = new CoreContainer())
            using (var stream = new MemoryStream())
            {
                var serializer = container.Resolve<IStateFileSerializer>();
                var state = new State(MakeProduct());
                state.CustomData.Add("empty", null);
                state.CustomData.AddData("note", "kept");
                serializer.Serialize(state, stream);
                stream.Position = 0;

                Assert.Equal("kept", serializer.Deserialize(stream).CustomData.GetDataString("note"));
            }
        }

        [Fact]
        public void VdpDataChangesTheNamedTextItem()
        {
            using (var container = new CoreContainer())
            {
                var builder = container.Resolve<IVdpProductBuilder>();
                var source = MakeProduct();
                var data = JsonConvert.DeserializeObject<ItemsData>("{\"title\": {\"text\": \"Jane\"}}");

                var filled = builder.BuildProduct(source, data);

                Assert.Equal("Jane", ((PlainTextItem)Find(filled, "title")).Text);
                Assert.Equal("Hello", ((PlainTextItem)Find(source, "title")).Text);
            }
        }
    }
}
