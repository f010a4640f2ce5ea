/*
 * Renders one surface as a proof image into a stream the caller supplies. The caller's rendering
 * config is merged over the defaults, and the surface's proof image file format is read from the
 * merged config. An image writer for that format is then created, and the surface is rendered
 * through it.
 */
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Transforms;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using ResizeMode = Dalrivex.GraphicsMill.Transforms.ResizeMode;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        #region IProductRenderer implementation (Stream)
        public async Task RenderSurfacesToStreamAsync(RenderingContext renderingContext, Surface surface, Stream stream,
            RenderingConfig.RenderingConfig renderingConfig = null, Size? maxSize = null,
            ResizeMode? resizeMode = null)
        {
            // Defaults go first so that settings the caller leaves unset fall back to them, which
            // the later FileFormat.Value lookup depends on.
            renderingConfig = _mergeUtil.Merge(RenderingConfig.RenderingConfig.GetDefault(), renderingConfig);

            var watermarkConfig = surface?.ParentProduct.WatermarkConfig;

            var fileFormat = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage.FileFormat.Value;

            // The lambda defers RenderSurface until the writer for the chosen format exists.
            // ConfigureAwait(false) keeps the continuation off the caller's context.
            await CreateImageWriterAndRender(fileFormat, stream, null, null, true, null, (imageWriter) => RenderSurface(renderingContext, surface, renderingConfig,
                watermarkConfig, imageWriter, maxSize, resizeMode)).ConfigureAwait(false);
        }
        #endregion
    }
}
