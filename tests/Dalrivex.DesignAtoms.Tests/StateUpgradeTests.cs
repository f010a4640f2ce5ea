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
        private static RectangleItem ReadOldBox(string version, Action<JObject> makeOld)
        {
            using (var container = new CoreContainer())
            {
                var serializer = new StateSerializer(container.Resolve<ProductJsonConverter>(), container.Resolve<JsonColorConverter>(), new BaseStateDataConverter(), container.Resolve<IFileCache>());
                var surfaceContainer = new SurfaceContainer { Name = Const.MainContainerName };
                surfaceContainer.Items.Add(new RectangleItem(0, 0, 30, 40) { Name = "box" });
                var surface = new Surface(200, 100);
                surface.Containers.Add(surfaceContainer);
                var product = new Product();
                product.Surfaces.Add(surface);
                var state = JObject.Parse(serializer.Serialize(new State(product)));
                var item = (JObject)state.SelectToken("Product.surfaces[0].containers[0].items[0]");
                item["version"] = version;
                item["sourceRectangle"] = new JObject { ["Left"] = 1, ["Top"] = 2, ["Width"] = 3, ["Height"] = 4 };
                makeOld(item);

                var read = serializer.Deserialize<State>(state.ToString()).Product;

                return (RectangleItem)read.GetAllItems().Single();
            }
        }

        [Fact]
        public void Version4ItemGetsResizeGripsLayoutPermissionAndLowerCaseRectangle()
        {
            var box = ReadOldBox("4.0.5", item =>
            {
                item["manipulationPermissions"] = new JObject { ["allowArbitraryResize"] = true, ["allowProportionalResize"] = false };
                item["itemPermissions"]["allowRemoveOnLayoutChange"] = true;
            });

            Assert.Equal(new RectangleF(1, 2, 3, 4), box.SourceRectangle);
            Assert.Equal(new[] { ResizeGripsPermissions.Arbitrary }, box.ManipulationPermissions.ResizeGrips.Corner);
            Assert.False(box.ItemPermissions.AllowRemoveOnLayoutChange);
        }

        [Fact]
        public void Version43ItemGetsNamedBlendModeAndRegionWarningAsViolationSetting()
        {
            var box = ReadOldBox("4.3.7", item =>
            {
                item["blendMode"] = (int)Dalrivex.GraphicsMill.Transforms.BlendMode.Multiply;
                item["frontendPermissions"]["showOutOfRegionWarning"] = false;
            });

            Assert.Equal(BlendMode.BlendMultiply, box.BlendMode);
            Assert.False(box.ViolationSettings.AllowRegion);
        }
    }
}
