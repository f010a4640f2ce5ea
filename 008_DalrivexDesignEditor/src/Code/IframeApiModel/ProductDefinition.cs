using System.Collections.Generic;
using System.Drawing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill;
using Newtonsoft.Json;
using ConvertSurfaceTemplate = Dalrivex.DesignAtoms.Convert.SurfaceTemplate;
using Rendering = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig;

namespace Dalrivex.DesignEditor.Code.IframeApiModel
{
    /// <summary>
    /// A product as the iframe API describes it: its surfaces and the defaults they share.
    /// Surfaces, print areas and containers are read by their "_type" field, whose value is the
    /// class name of one of the types below.
    /// </summary>
    public class ProductDefinition
    {
        public IEnumerable<BaseSurfaceDefinition> Surfaces { get; set; }
        public IEnumerable<SafetyLine> DefaultSafetyLines { get; set; }
        public IEnumerable<CropMark> DefaultCropMarks { get; set; }
        public PointF? DefaultDesignLocation { get; set; }

        /// <summary>
        /// Two definitions are equal when they serialize to the same JSON.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ProductDefinition other
                   && (ReferenceEquals(this, other) || ToJson() == other.ToJson());
        }

        public override int GetHashCode()
        {
            return ToJson().GetHashCode();
        }

        private string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });
        }
    }

    public abstract class BaseSurfaceDefinition : IModelComponent
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A surface given with its print areas.
    /// </summary>
    public abstract class SurfaceWithPrintAreas : BaseSurfaceDefinition
    {
        public IEnumerable<BasePrintAreaDefinition> PrintAreas { get; set; }
        public IEnumerable<ContainerDefinition> Containers { get; set; }
        public IEnumerable<ConvertSurfaceTemplate.FoldingLine> FoldingLines { get; set; }
        public IEnumerable<ConvertSurfaceTemplate.Spine> Spines { get; set; }
        public ConvertSurfaceTemplate.BgFoldingModeParams BgFoldingMode { get; set; }
        public Rendering.ProofImageRendering ProofImage { get; set; }
    }

    /// <summary>
    /// A surface of a given size.
    /// </summary>
    public class SurfaceDefinition : SurfaceWithPrintAreas
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    /// <summary>
    /// A surface made from design and mockup files.
    /// </summary>
    public class SurfaceTemplate : SurfaceWithPrintAreas
    {
        public MockupTemplate Mockup { get; set; }
        public IEnumerable<MockupTemplate> PreviewMockups { get; set; }
    }

    /// <summary>
    /// A surface taken from a saved state: its surface with the given index (or all of them).
    /// </summary>
    public class SurfaceFromState : SurfaceTemplate
    {
        public string StateId { get; set; }
        public int? Surface { get; set; }
        public PointF? Location { get; set; }
    }

    /// <summary>
    /// One surface for each file of a design folder (and of the mockup folders).
    /// </summary>
    public class SurfacesFromFolder : BaseSurfaceDefinition
    {
        public string DesignFolder { get; set; }
        public MockupTemplate MockupFolder { get; set; }
        public MockupTemplate PreviewMockupFolder { get; set; }

        /// <summary>
        /// A name for each surface; when their number differs from the surfaces', Name is used,
        /// with {0} standing for the surface's number.
        /// </summary>
        public string[] Names { get; set; }

        public IEnumerable<ConvertSurfaceTemplate.FoldingLine> FoldingLines { get; set; }
        public IEnumerable<ConvertSurfaceTemplate.Spine> Spines { get; set; }
    }

    /// <summary>
    /// One surface for each page of a multi-page design file.
    /// </summary>
    public class SurfacesFromMultipageTemplate : BaseSurfaceDefinition
    {
        public string File { get; set; }
        public string[] Names { get; set; }
        public IEnumerable<ConvertSurfaceTemplate.FoldingLine> FoldingLines { get; set; }
        public IEnumerable<ConvertSurfaceTemplate.Spine> Spines { get; set; }
        public ConvertSurfaceTemplate.BgFoldingModeParams BgFoldingMode { get; set; }
        public IEnumerable<MultipageTemplatePage> PageTemplates { get; set; }
        public Rendering.ProofImageRendering ProofImage { get; set; }
        public Rendering.HiResOutputRendering HiResOutput { get; set; }
    }

    /// <summary>
    /// The template of the page with the given index in a multi-page design, placed at Location.
    /// </summary>
    public class MultipageTemplatePage : SurfaceTemplate
    {
        public int? Index { get; set; }
        public PointF? Location { get; set; }
    }

    public class MockupTemplate
    {
        public string Name { get; set; }
        public string Up { get; set; }
        public string Down { get; set; }
    }

    public abstract class BasePrintAreaDefinition : IModelComponent
    {
        public string Name { get; set; }
        public IEnumerable<SafetyLine> SafetyLines { get; set; }
        public IEnumerable<CropMark> CropMarks { get; set; }
        public IEnumerable<ContainerDefinition> Containers { get; set; }
        public Rendering.HiResOutputRendering HiResOutput { get; set; }
    }

    /// <summary>
    /// A print area made from a design file, placed at DesignLocation.
    /// </summary>
    public class PrintAreaTemplate : BasePrintAreaDefinition
    {
        public string DesignFile { get; set; }
        public PointF? DesignLocation { get; set; }
        public Margin Bleed { get; set; }
        public Margin Slug { get; set; }
    }

    /// <summary>
    /// An empty print area with the given bounds.
    /// </summary>
    public class PrintAreaDefinition : BasePrintAreaDefinition
    {
        public RectangleF Bounds { get; set; }
        public Margin Bleed { get; set; }
        public Margin Slug { get; set; }
    }

    public class ContainerDefinition : IModelComponent
    {
        public string Name { get; set; }
    }

    public class SpotColorContainerDefinition : ContainerDefinition
    {
        public RgbColor PreviewColor { get; set; }
        public string TranslationKey { get; set; }
    }

    public class TextureContainerDefinition : ContainerDefinition
    {
        public string Texture { get; set; }
        public string TranslationKey { get; set; }
    }
}
