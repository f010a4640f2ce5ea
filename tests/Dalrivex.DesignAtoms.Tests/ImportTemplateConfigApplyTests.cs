using System.Drawing;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model.Items;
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
    }
}
