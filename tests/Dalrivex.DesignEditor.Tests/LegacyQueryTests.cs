using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The legacy editor page's query string: read into QueryParameters, written into the page and
    /// posted back, then turned into the iframe API's request.
    /// </summary>
    public class LegacyQueryTests
    {
        [Fact]
        public void QueryStringBecomesTheIframeRequest()
        {
            var query = new NameValueCollection
            {
                { "userId", "u1" }, { "stateId", "s1" }, { "design", "card" }, { "design_page2", "card-back" },
                { "mockup", "shirt" }, { "foregroundMockupEnabled", "true" }, { "designLocation", "{\"X\":5,\"Y\":6}" },
                { "visiblePrintAreaEnabled", "true" }, { "foldingLines", "[{\"m\":\"2.7mm\"},{\"m\":\"0.5in\"},{\"m\":\"25%\"}]" },
                { "simpleModeEnabled", "false" }, { "RenderExt", "jpg" },
            };

            var parameters = new QueryParameters(query, TestConfiguration.Create());
            var request = LegacyRequestDataConvertor.Convert(new LegacyRequestData(parameters.Serialize()));

            Assert.Equal(("u1", "s1"), (request.UserId, request.States.Single()));
            var surfaces = request.ProductDefinition.Surfaces.Cast<SurfaceTemplate>().ToArray();
            Assert.Equal(new[] { ("card", "shirt"), ("card-back", null) },
                surfaces.Select(s => (((PrintAreaTemplate)s.PrintAreas.Single()).DesignFile, s.Mockup.Up)).ToArray());
            var printArea = (PrintAreaTemplate)surfaces[1].PrintAreas.Single();
            Assert.Equal(new PointF(5, 6), printArea.DesignLocation);
            var line = printArea.SafetyLines.Single();
            Assert.Equal((0f, System.Drawing.Color.Red.ToArgb()), (line.Margin.Left, line.Color.ToGdiPlusColor().ToArgb()));
            Assert.Equal(new[] { "7.65pt", "36pt", "25%" }, surfaces[0].FoldingLines.Select(l => new Unit(Math.Round(l.Margin.Value, 2), l.Margin.Type).ToString(System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal("Advanced", (string)request.ConfigFromApi["initialMode"]);
            Assert.Equal("Jpeg", (string)request.ConfigFromApi["rendering"]["hiResOutputFileFormat"]);
        }

        [Fact]
        public void DesignFolderIsListedInExplorerOrderAndMayNotLeaveTheDesignsFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "designs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "designs", "book"));
            Directory.CreateDirectory(Path.Combine(root, "designs2"));
            foreach (var name in new[] { "page10.psd", "page2.psd", "page1.psd" })
                File.WriteAllText(Path.Combine(root, "designs", "book", name), "");
            var configuration = TestConfiguration.Create(("DesignFolderPath", Path.Combine(root, "designs")));
            try
            {
                QueryParameters Read(string folder) => new QueryParameters(new NameValueCollection { { "designFolder", folder } }, configuration);

                Assert.Equal(new[] { "page1", "page2", "page10" }.Select(f => Path.Combine("book", f)),
                    Read("book").surfaceTemplates.Select(s => s.DesignFilename));
                Assert.Throws<ArgumentException>(() => Read("../designs2"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
