using System.Drawing;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using NLog;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ImportTemplateConfigApplyTests
    {
        private static TemplateConfig.FrameConfig Config(string json) => JsonConvert.DeserializeObject<TemplateConfig.FrameConfig>(json);

        [Fact]
        public void TextSettingsOverrideOnlyWhatTheConfigSets()
        {
            var fresh = new PlainTextItem("Hello", new PointF(0, 0), null, 12);
            var formatted = new PlainTextItem("Hello", new PointF(0, 0), null, 12);
            formatted.TextPermissions.AllowTextFormatting = false;

            Config("{\"textPermissions\": {\"allowChangeFont\": false, \"allowTextFormatting\": true}, \"textPlaceholder\": true}").ApplyTo(fresh);
            Config("{\"locked\": true}").ApplyTo(formatted);

            Assert.False(fresh.TextPermissions.AllowChangeFont);
            Assert.True(fresh.TextPermissions.AllowChangeText);
            Assert.True(fresh.TextPermissions.AllowTextFormatting);
            Assert.True(fresh.IsTextPlaceholder);
            Assert.Equal("", fresh.Text);
            Assert.False(formatted.TextPermissions.AllowTextFormatting);
            Assert.True(formatted.Locked);
            Assert.True(formatted.TextPermissions.AllowChangeFont);
        }

        [Fact]
        public void ZeroTextLimitIsRefusedWithTheElementsName()
        {
            var item = new BoundedTextItem { Name = "caption" };

            var error = Assert.Throws<TemplateConfig.MarkerArgumentOutOfRangeException>(() => Config("{\"textMaxLineCount\": 0}").ApplyTo(item));
            Assert.Contains("'caption'", error.Message);
        }

        [Fact]
        public void PlaceholderSettingsReachItsImageContent()
        {
            var placeholder = new PlaceholderItem(new ImageItem(), new RectangleF(0, 0, 100, 50)) { LinkId = "old" };

            Config("{\"imageEffect\": \"Grayscale\", \"imagePermissions\": {\"allowChangeImage\": false}, \"isCoverMode\": true}").ApplyTo(placeholder);

            var content = (ImageItem)placeholder.Content;
            Assert.Equal(ImageEffect.Grayscale, content.Effect);
            Assert.False(content.ImagePermissions.AllowChangeImage);
            Assert.True(content.ImagePermissions.AllowEditImage);
            Assert.False(placeholder.ContentPermissions.ImagePermissions.AllowChangeImage);
            Assert.True(placeholder.IsCoverMode);
            Assert.Null(placeholder.LinkId);
        }

        [Fact]
        public void BleedIsAllowedForAnItemCrossingTheTrimLineOfALaterPrintArea()
        {
            using (var container = new CoreContainer())
            {
                var printAreas = new[] { new PrintArea(new RectangleF(0, 0, 100, 100), bleed: new Margin(5)), new PrintArea(new RectangleF(200, 0, 100, 100), bleed: new Margin(5)) };
                var item = new RectangleItem(290, 10, 20, 20);

                ParserHelper.ApplyViolationSettings(item, printAreas, container.Resolve<IItemHandlerFactory>(), new TemplateConfig.ViolationSettings());

                Assert.True(item.ViolationSettings.AllowBleedArea);
            }
        }

        [Fact]
        public void TextWrapsAroundItemsAboveItOnly()
        {
            using (var container = new CoreContainer())
            {
                var text = new BoundedTextItem("Hello", new RectangleF(0, 0, 100, 100));
                var surface = new Surface(200, 200);
                surface.Containers.Add(new SurfaceContainer { Name = Const.BgContainerName });
                surface.Containers.Add(new SurfaceContainer { Name = Const.MainContainerName });
                surface.Containers.Add(new SurfaceContainer { Name = Const.FgContainerName });
                surface.BgContainer.Items.Add(new RectangleItem(0, 0, 20, 20) { TextWrappingMode = TextWrappingMode.BoundingBox, BorderWidth = 0 });
                surface.MainContainer.Items.Add(text);
                surface.FgContainer.Items.Add(new RectangleItem(50, 50, 20, 20) { TextWrappingMode = TextWrappingMode.BoundingBox, BorderWidth = 0 });

                ParserHelper.CalculateWrappingRectangles(LogManager.GetCurrentClassLogger(), container.Resolve<IItemHandlerFactory>(), surface, false);

                Assert.Equal(new RectangleF(50, 50, 20, 20), text.WrappingPath.GetBounds());
            }
        }
    }
}
