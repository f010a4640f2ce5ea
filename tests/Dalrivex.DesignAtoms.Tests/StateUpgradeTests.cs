using System;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    /// <summary>
    /// State JSON as older versions saved it: a state written now, with one item changed back to an
    /// older layout, read through the state serializer.
    /// </summary>
    public class StateUpgradeTests
    {
        private static Product ReadOld(string version, Action<JObject> makeOld, Action<JObject> makeSurfaceOld = null)
        {
            using (var container = new CoreContainer())
            {
                var serializer = new StateSerializer(container.Resolve<ProductJsonConverter>(), container.Resolve<JsonColorConverter>(), new BaseStateDataConverter(), container.Resolve<IFileCache>());
                var surfaceContainer = new SurfaceContainer { Name = Const.MainContainerName };
                surfaceContainer.Items.Add(new RectangleItem(0, 0, 30, 40) { Name = "box" });
                var surface = new Surface(200, 100);
                surface.Containers.Add(surfaceContainer);
                surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 200, 100)));
                var product = new Product();
                product.Surfaces.Add(surface);
                var state = JObject.Parse(serializer.Serialize(new State(product)));
                var item = (JObject)state.SelectToken("Product.surfaces[0].containers[0].items[0]");
                item["version"] = version;
                item["sourceRectangle"] = new JObject { ["Left"] = 1, ["Top"] = 2, ["Width"] = 3, ["Height"] = 4 };
                makeOld(item);
                makeSurfaceOld?.Invoke((JObject)state.SelectToken("Product.surfaces[0]"));

                return serializer.Deserialize<State>(state.ToString()).Product;
            }
        }

        private static RectangleItem Box(Product product) => (RectangleItem)product.GetAllItems().Single();

        [Fact]
        public void Version4ItemGetsResizeGripsLayoutPermissionAndLowerCaseRectangle()
        {
            var box = Box(ReadOld("4.0.5", item =>
            {
                item["manipulationPermissions"] = new JObject { ["allowArbitraryResize"] = true, ["allowProportionalResize"] = false };
                item["itemPermissions"]["allowRemoveOnLayoutChange"] = true;
            }));

            Assert.Equal(new RectangleF(1, 2, 3, 4), box.SourceRectangle);
            Assert.Equal(new[] { ResizeGripsPermissions.Arbitrary }, box.ManipulationPermissions.ResizeGrips.Corner);
            Assert.False(box.ItemPermissions.AllowRemoveOnLayoutChange);
        }

        [Fact]
        public void Version4SurfaceMovesPrintAreaContainersUpAndShiftsTheirItemsByTheAreasOffset()
        {
            var product = ReadOld("4.2.0", item => { }, surface =>
            {
                surface["version"] = "4.2.0";
                var printArea = (JObject)surface["printAreas"][0];
                printArea.Remove("version");
                printArea["bounds"] = new JObject { ["Left"] = 10, ["Top"] = 20, ["Width"] = 100, ["Height"] = 50 };
                printArea["containers"] = surface["containers"];
                printArea["mainContainer"] = new JObject();
                surface.Remove("containers");
            });

            var box = Box(product);
            Assert.Equal(Const.MainContainerName, product.Surfaces.Single().Containers.Single().Name);
            Assert.Equal(10, box.Transform.TranslateX);
            Assert.Equal(20, box.Transform.TranslateY);
            Assert.Equal(new RectangleF(10, 20, 100, 50), product.Surfaces.Single().PrintAreas.Single().Bounds);
        }

        [Fact]
        public void Version43ItemGetsNamedBlendModeAndRegionWarningAsViolationSetting()
        {
            var box = Box(ReadOld("4.3.7", item =>
            {
                item["blendMode"] = (int)Dalrivex.GraphicsMill.Transforms.BlendMode.Multiply;
                item["frontendPermissions"]["showOutOfRegionWarning"] = false;
            }));

            Assert.Equal(BlendMode.BlendMultiply, box.BlendMode);
            Assert.False(box.ViolationSettings.AllowRegion);
        }

        [Fact]
        public void Version62ItemWithoutFrontendPermissionsIsRead()
        {
            var box = Box(ReadOld("6.2.0", item => item.Remove("frontendPermissions")));

            Assert.Equal("box", box.Name);
            Assert.True(box.ViolationSettings.AllowRegion);
        }
    }
}
