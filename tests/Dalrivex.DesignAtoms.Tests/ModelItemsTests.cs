using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ModelItemsTests
    {
        [Fact]
        public void DeepCloneOfAPlaceholderIsEqualAndSeparate()
        {
            var placeholder = new PlaceholderItem(new ImageItem(), new RectangleF(10, 20, 100, 50))
            {
                Name = "photo",
                BorderColor = new CmykColor(0, 100, 100, 0, 255),
                ContentResizeMode = PlaceholderItem.ResizeMode.Adjust,
                BarcodeFormat = WritableBarcodeFormat.QR_CODE
            };
            placeholder.Transform.Update(angle: 30);

            var clone = placeholder.DeepClone<PlaceholderItem>();

            Assert.Equal(placeholder, clone);
            Assert.NotEqual(placeholder.Id, clone.Id);
            Assert.NotSame(placeholder.Content, clone.Content);
            Assert.Same(clone, clone.Content.ParentPlaceholder);

            clone.Transform.Angle = 45;
            clone.SourceRectangle = new RectangleF(0, 0, 10, 10);
            Assert.Equal(30, placeholder.Transform.Angle);
            Assert.Equal(new RectangleF(10, 20, 100, 50), placeholder.SourceRectangle);
        }

        [Theory]
        [InlineData(PlaceholderItem.HorizontalContentAlignment.Left, PlaceholderItem.VerticalContentAlignment.Top, 0, 0)]
        [InlineData(PlaceholderItem.HorizontalContentAlignment.Center, PlaceholderItem.VerticalContentAlignment.Center, 40, 20)]
        [InlineData(PlaceholderItem.HorizontalContentAlignment.Right, PlaceholderItem.VerticalContentAlignment.Bottom, 80, 40)]
        public void ContentSmallerThanItsPlaceholderSitsWhereItIsAligned(PlaceholderItem.HorizontalContentAlignment horizontal, PlaceholderItem.VerticalContentAlignment vertical, float x, float y)
        {
            using (var core = new CoreContainer())
            using (var bitmap = new Bitmap(10, 10))
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                var content = new ImageItem(core.Resolve<Storage.FileCache.IFileCache>().AddFile("png", png, true), new PointF(0, 0), 20, 20);
                var placeholder = new PlaceholderItem(content, new RectangleF(0, 0, 100, 60)) { ContentHorizontalAlignment = horizontal, ContentVerticalAlignment = vertical };
                var handler = (ContentItemHandler)core.Resolve<IItemHandlerFactory>().CreateItemHandler(content);

                handler.UpdateRectangle(true, PlaceholderItem.ResizeMode.Fit, placeholder);

                Assert.Equal(new RectangleF(x, y, 20, 20), handler.Rectangle.Bounds);
            }
        }

        [Fact]
        public void PermissionChangeRaisesPermissionsChangedOnce()
        {
            var rectangle = new RectangleItem(0, 0, 10, 10);
            var permissionsChanged = 0;
            var propertyChanged = 0;
            rectangle.PermissionsChanged += (s, e) => permissionsChanged++;
            rectangle.ShapePermissions.PropertyChanged += (s, e) => propertyChanged++;

            rectangle.ShapePermissions.AllowChangeFillColor = false;

            Assert.Equal(1, permissionsChanged);
            Assert.Equal(1, propertyChanged);
        }

        [Fact]
        public void ItemAddedToAChannelContainerLosesColourPermissions()
        {
            var normal = new SurfaceContainer();
            var channel = new SpotColorContainer();
            var inNormal = new RectangleItem(0, 0, 10, 10);
            var inChannel = new RectangleItem(0, 0, 10, 10);

            normal.Items.Add(inNormal);
            channel.Items.Add(inChannel);

            Assert.Same(channel, inChannel.ParentContainer);
            Assert.True(inNormal.ShapePermissions.AllowChangeFillColor);
            Assert.False(inChannel.ShapePermissions.AllowChangeFillColor);
            Assert.False(inChannel.ItemPermissions.AllowOpacityChange);
        }

        [Fact]
        public void ReplacedPermissionsNoLongerNotifyTheItem()
        {
            var text = new PlainTextItem("hello");
            var old = text.TextPermissions;
            text.TextPermissions = new TextPermissions();
            var permissionsChanged = 0;
            text.PermissionsChanged += (s, e) => permissionsChanged++;

            old.AllowChangeText = false;
            text.TextPermissions.AllowChangeText = false;

            Assert.Equal(1, permissionsChanged);
        }

        [Fact]
        public void SettingTheSourceRectangleFitsTheShapeIntoIt()
        {
            var ellipse = new EllipseItem(0, 0, 20, 10);
            var shape = new ShapeItem(ellipse.SourcePath);

            shape.SourceRectangle = new RectangleF(100, 100, 40, 40);

            var bounds = shape.SourceRectangle;
            Assert.Equal(100, bounds.X, 3);
            Assert.Equal(140, bounds.Bottom, 3);
            Assert.Contains("C", shape.SourcePath.ToSvgString());
        }

        [Fact]
        public void GroupChildrenPointToTheGroupOnlyWhileTheyAreIn()
        {
            var child = new RectangleItem(0, 0, 10, 10);
            var group = new GroupItem(new List<Item> { child });

            Assert.Same(group, child.ParentGroupItem);

            group.Items = new List<Item>();
            Assert.Null(child.ParentGroupItem);
        }

        [Fact]
        public void DeepCloneKeepsTheBarcodeColourAndClonesAConvertedBoundedText()
        {
            var barcode = new BarcodeItem(WritableBarcodeFormat.QR_CODE, "hello") { Color = new RgbColor(200, 0, 0) };
            Assert.Equal(barcode.Color, barcode.DeepClone<BarcodeItem>().Color);

            var text = new PathBoundedTextItem(new BoundedTextItem("hello", new RectangleF(0, 0, 50, 20)));
            Assert.Equal(text, text.DeepClone<PathBoundedTextItem>());
        }

        [Fact]
        public void ClonedLineAndGroupPermissionsNotifyTheCloneOnly()
        {
            var line = new LineItem(0, 0, 10, 10);
            var group = new GroupItem(new List<Item> { new RectangleItem(0, 0, 10, 10) });
            var lineClone = line.DeepClone<LineItem>();
            var groupClone = group.DeepClone<GroupItem>();
            var counts = new int[4];
            line.PermissionsChanged += (s, e) => counts[0]++;
            lineClone.PermissionsChanged += (s, e) => counts[1]++;
            group.PermissionsChanged += (s, e) => counts[2]++;
            groupClone.PermissionsChanged += (s, e) => counts[3]++;

            lineClone.LinePermissions.AllowChangeLineWidth = false;
            groupClone.GroupItemPermissions.AllowUngroup = false;

            Assert.Equal(new[] { 0, 1, 0, 1 }, counts);
        }

        [Fact]
        public void DeepCloneOfAnImageItemKeepsItsOwnValues()
        {
            var item = new ImageItem { Values = new List<ImageItem.ImageItemValue> { new ImageItem.ImageItemValue { Name = "a", Value = new ImageItem.ImageSource("id1", 0) } } };
            var clone = item.DeepClone<ImageItem>();
            Assert.Equal(item, clone);

            clone.Values.First().Name = "b";
            ((List<ImageItem.ImageItemValue>)item.Values).Add(new ImageItem.ImageItemValue { Name = "c", Value = new ImageItem.ImageSource("id2", 0) });

            Assert.Equal(new[] { "b" }, clone.Values.Select(v => v.Name));
        }

        [Fact]
        public void AnExpandingBoundedTextIsMeasuredAgainAfterItsTextChanges()
        {
            using (var core = new CoreContainer())
            {
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(core.Settings["FontDirectory"], "DejaVuSans.ttf"));
                var text = new BoundedTextItem("<p>a</p>", new RectangleF(0, 0, 100, 20), "DejaVuSans", 10) { OverflowStrategy = OverflowStrategy.ExpandBox, FirstBaselineMinOffset = 1 };
                var handler = core.Resolve<IItemHandlerFactory>().CreateItemHandler(text);
                Assert.IsType<NewBoundedTextItemHandler>(handler);
                Assert.Equal(20, handler.ControlPoints[1].Y - handler.ControlPoints[0].Y, 1);

                text.Text = "<p>a</p><p>a</p><p>a</p><p>a</p><p>a</p>";

                Assert.True(handler.ControlPoints[1].Y - handler.ControlPoints[0].Y > 40);
            }
        }
    }
}
