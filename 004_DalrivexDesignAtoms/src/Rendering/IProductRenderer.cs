/*
 * Declares the rendering entry points that turn a product, a single print area, a surface or a set
 * of items into output. Output is either written to a caller's stream, handed to a stream
 * callback, returned as strings or returned as a GraphicsMill bitmap. The hi-res variants accept a
 * null RenderingConfig and carry an opaque notificationState object. Proof variants require a
 * RenderingConfig and can bound the output with a maximum size and resize mode.
 */
namespace Dalrivex.DesignAtoms.Rendering
{
    using ResizeInterpolationMode = Dalrivex.DesignAtoms.Configuration.RenderingConfig.ResizeInterpolationMode;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.GraphicsMill.Transforms;

    public interface IProductRenderer
    {
        /// <summary>
        /// The whole-product overload with no stream returns a list of strings instead of writing
        /// output.
        /// </summary>
        Task<IList<string>> RenderHiRes(Model.Product product, RenderingConfig renderingConfig = null, object notificationState = null);

        Task<string> RenderHiRes(PrintArea printArea, RenderingConfig renderingConfig = null, object notificationState = null);

        Task RenderHiRes(Stream stream, PrintArea printArea, RenderingConfig renderingConfig = null, object notificationState = null);

        /// <summary>
        /// Output streams come from the callback rather than from one stream passed up front.
        /// </summary>
        Task RenderHiRes(System.Func<Stream> getOutputStreamCallback, Model.Product product, RenderingConfig renderingConfig = null, object notificationState = null);

        Task<GraphicsMill.Bitmap> RenderHiResBitmap(PrintArea printArea, RenderingConfig renderingConfig = null, object notificationState = null);

        Task RenderHiRes(Stream stream, Model.Product product, RenderingConfig renderingConfig = null, object notificationState = null);

        Task<string> RenderProof(Surface surface, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null);

        Task RenderProof(Stream stream, Surface surface, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null);

        /// <summary>
        /// When given, surfaceIndexes names which surfaces of the product are rendered.
        /// </summary>
        Task RenderProof(Stream stream, Model.Product product, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null, ResizeInterpolationMode? interpolationMode = null, IEnumerable<int> surfaceIndexes = null);

        Task<WatermarkRenderingResult> RenderWatermarkToStorageId(RenderingConfig renderingConfig, Configuration.WatermarkConfig watermarkConfig, int width, int height);

        /// <summary>
        /// Besides writing the items to the stream, the result is a RectangleF.
        /// </summary>
        Task<RectangleF> RenderItems(Stream stream, Item[] items, RenderingConfig renderingConfig);
    }
}
