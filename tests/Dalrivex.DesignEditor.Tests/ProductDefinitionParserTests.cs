using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Xunit;
using ConvertSurfaceTemplate = Dalrivex.DesignAtoms.Convert.SurfaceTemplate;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The iframe API's product definition read into the templates the editor opens, with design and
    /// mockup folders in a temp folder.
    /// </summary>
    public class ProductDefinitionParserTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "templates-" + Guid.NewGuid().ToString("N"));
        private readonly FullPathParser _parser;

        public ProductDefinitionParserTests()
        {
            foreach (var file in new[] { "designs/book/p2.psd", "designs/book/p1.psd", "mockups/shirts/m1.png", "designs2/x.psd" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_root, file)));
                File.WriteAllText(Path.Combine(_root, file), "");
            }
            _parser = new FullPathParser(TestConfiguration.Create(
                ("DesignFolderPath", Path.Combine(_root, "designs")), ("MockupFolderPath", Path.Combine(_root, "mockups"))));
        }

        private async Task<ConvertSurfaceTemplate[]> Parse(params BaseSurfaceDefinition[] surfaces)
        {
            var result = await _parser.Parse(new ProductDefinition
            {
                Surfaces = surfaces,
                DefaultSafetyLines = new[] { new SafetyLine { Name = "bleed" } },
                DefaultDesignLocation = new PointF(1, 2),
            }, null);
            return result.Templates.Cast<ConvertSurfaceTemplate>().ToArray();
        }

        [Fact]
        public async Task FolderSurfacesAreNumberedAndPairedByOrderAndStayInsideTheirFolder()
        {
            var templates = await Parse(new SurfacesFromFolder { DesignFolder = "book", MockupFolder = new MockupTemplate { Up = "shirts" }, Name = "Page {0}" });
            var escape = await Assert.ThrowsAsync<ControllerHelper.CcHttpResponseException>(() => Parse(new SurfacesFromFolder { DesignFolder = "../designs2" }));

            Assert.Equal(new[] { ("Page 1", Path.Combine("book", "p1"), Path.Combine("shirts", "m1")), ("Page 2", Path.Combine("book", "p2"), null) },
                templates.Select(t => (t.Name, t.DesignFilename, t.MockupFileNameUp)).ToArray());
            Assert.Equal(HttpStatusCode.BadRequest, escape.Response.StatusCode);
        }

        [Fact]
        public async Task SurfacesTakeDefaultNamesAndSettingsAndDesignsTheirFullPaths()
        {
            var templates = await Parse(
                new SurfaceDefinition { Width = 100, Height = 50, PrintAreas = new[] { new PrintAreaDefinition { Bounds = new RectangleF(0, 0, 90, 40) } } },
                new SurfaceTemplate { Name = "back", PrintAreas = new BasePrintAreaDefinition[] { new PrintAreaTemplate { DesignFile = "card" }, new PrintAreaTemplate { DesignFile = "inner" } } });
            var front = templates[0];
            var back = (ConvertSurfaceTemplate)_parser.FullPath(templates[1]);

            Assert.Equal(("surface_0", "printArea_0", new SizeF(100, 50), new RectangleF(0, 0, 90, 40)), (front.Name, front.PrintAreaName, front.Size.Value, front.PrintArea.Area.Value));
            Assert.Equal("bleed", front.SafetyLines.Single().Name);
            Assert.Equal((new PointF(1, 2), Path.Combine(_root, "designs", "card.psd"), Path.Combine(_root, "designs", "inner.psd")), (back.PrintArea.Location.Value, back.DesignFilename, back.SecondPrintArea.Filename));
            var escape = Assert.Throws<ControllerHelper.CcHttpResponseException>(() => _parser.FullPath(new ConvertSurfaceTemplate { DesignFilename = "../designs2/x" }));
            Assert.Equal(HttpStatusCode.BadRequest, escape.Response.StatusCode);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The parser as the product definitions service uses it, with full paths for template files.
        /// </summary>
        private class FullPathParser : ProductDefinitionParser
        {
            public FullPathParser(ISpConfiguration configuration) : base(configuration, null)
            {
            }

            public DesignAtoms.Convert.BaseTemplate FullPath(DesignAtoms.Convert.BaseTemplate template) => FullPathConvert(template);
        }
    }
}
