using System.Linq;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Dalrivex.DesignEditor.Code.Model;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class ProductDefinitionsReadingTests
    {
        /// <summary>
        /// The products of a preview request, read with the "_type" converters the editor's Web API
        /// uses: a string names a saved state, an object is a product definition.
        /// </summary>
        [Fact]
        public void StateIdsAndDefinitionsAreReadWithTheirSurfaceTypes()
        {
            var json = "{ \"productDefinitions\": [ \"state-1\", { \"surfaces\": [ { \"_type\": \"SurfaceTemplate\", " +
                       "\"printAreas\": [ { \"_type\": \"PrintAreaTemplate\", \"designFile\": \"card\" } ] } ] } ] }";
            var settings = new JsonSerializerSettings
            {
                Converters = { new BaseTypeConverter<BaseSurfaceDefinition>("_type"), new BaseTypeConverter<BasePrintAreaDefinition>("_type") }
            };

            var request = JsonConvert.DeserializeObject<GeneratePreviewRequest>(json, settings);

            Assert.Equal("state-1", request.ProductDefinitions[0].StateId);
            var surface = Assert.IsType<SurfaceTemplate>(request.ProductDefinitions[1].ProductDefinition.Surfaces.Single());
            Assert.Equal("card", Assert.IsType<PrintAreaTemplate>(surface.PrintAreas.Single()).DesignFile);
            Assert.Contains("\"card\"", request.ProductDefinitions[1].ProductDefinitionJson);
        }
    }
}
