using System.Reflection;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ImportFrameConfigTests
    {
        private static SpreadItem Frame(string name, SpreadItem parent = null)
        {
            // The package reader names page items; the test names them itself.
            var item = new SpreadItem();
            typeof(SpreadItem).GetProperty("Name").SetValue(item, name);
            typeof(SpreadItem).GetProperty("Parent").SetValue(item, parent);
            return item;
        }

        private static IFrameConfigHandler CreateHandler(CoreContainer container, string shortcuts = null, string templateConfig = null)
        {
            var config = templateConfig == null ? null
                : JsonConvert.DeserializeObject<TemplateConfig>(templateConfig, container.Resolve<JsonColorConverter>());
            return container.Resolve<IFrameConfigHandlerFactory>().Create(TemplateConfigShortcuts.FromString(shortcuts ?? "{}"), config);
        }

        [Fact]
        public void MarkersInAFrameNameBecomeItsConfig()
        {
            using (var container = new CoreContainer())
            {
                var handler = CreateHandler(container);

                var config = handler.GetConfig(Frame("Logo <LC><PH_f><MRC_pap><AT_a,b><TCL_12><BPH_QR-CODE><nonsense_1>"));

                Assert.True(config.Locked);
                Assert.True(config.Placeholder);
                Assert.Equal(PsdParser.PlaceholderType.Stub, config.PlaceholderType);
                Assert.Equal(WritableBarcodeFormat.QR_CODE, config.BarcodePlaceholderType);
                Assert.Equal(new[] { ResizeGripsPermissions.Proportional, ResizeGripsPermissions.Arbitrary }, config.ManipulationPermissions.ResizeGrips.Corner);
                Assert.Equal(new[] { "a", "b" }, config.AllowedTabs);
                Assert.Equal(12, config.RichTextCharacterLimit);
                Assert.True(handler.IsDesignPlaceholder("Photo <dph>"));
                Assert.False(handler.IsDesignPlaceholder("Photo <DPH_f>"));
            }
        }

        [Fact]
        public void PsdOnlyMarkersAreDroppedInAPackageTemplateAndBadValuesStopTheImport()
        {
            using (var container = new CoreContainer())
            {
                var handler = CreateHandler(container);

                Assert.Null(((TemplateConfig.FrameConfig)handler.GetConfig(Frame("Text <CN_back><MVI_3>"))).ContainerName);
                Assert.Throws<GraphicsMill.UnexpectedException>(() => handler.GetConfig(Frame("Group <AGRO_diagonal>")));
            }
        }

        [Fact]
        public void TemplateConfigIsFoundByPathOverridesTheNameAndShortcutsMergeUnderTheFramesOwnSettings()
        {
            using (var container = new CoreContainer())
            {
                var handler = CreateHandler(container,
                    shortcuts: "{\"lockedText|LK\": {\"locked\": true, \"textPermissions\": {\"allowChangeFont\": false, \"allowChangeText\": false}}}",
                    templateConfig: "{\"frames\": {\"Code\": {\"locked\": true}, \"Card\": {\"frames\": {\"TITLE\": {\"lockedText\": true, \"allowedTabs\": [\"x\"], \"textPermissions\": {\"allowChangeText\": true}}}}}}");

                var config = handler.GetConfig(Frame(" Title <FR><AT_a,b> ", Frame("card")));
                var viaShortcut = handler.GetConfig(Frame("Name <LK>"));

                Assert.True(config.Locked);
                Assert.True(config.Frame);
                Assert.True(config.TextPermissions.AllowChangeText);
                Assert.False(config.TextPermissions.AllowChangeFont);
                Assert.Equal(new[] { "x" }, config.AllowedTabs);
                Assert.True(viaShortcut.Locked);
                Assert.False(viaShortcut.TextPermissions.AllowChangeFont);
                Assert.Null(handler.GetConfig(Frame("Title", Frame("Other"))).TextPermissions.AllowChangeText);
                Assert.True(((TemplateConfig.FrameConfig)handler.GetConfig(Frame("Code <VAR>"))).IsVariable);
            }
        }
    }
}
