/*
 * Declares the VDP rendering contract for products and surfaces, in two families: high-resolution
 * output and proof output. Each family has overloads with and without VdpOptions. Results come
 * back in one of three ways: as a list of strings, written into a Stream the caller passes, or
 * written into streams that a callback returns for a rendering context.
 */
namespace Dalrivex.DesignAtoms.VDP
{
	using System.Collections.Generic;
	using System.IO;
	using System.Threading.Tasks;

	using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
	using Dalrivex.DesignAtoms.Model;


	/// <summary>
	/// Provides methods for VDP-rendering designs.
	/// </summary>
	public interface IVdpRenderer
    {
        /// <summary>
        /// Without a stream, the result is the returned list of strings; the optional
        /// renderingConfig defaults to null.
        /// </summary>
        Task<IList<string>> RenderHiRes(Product product, SurfaceData data, RenderingConfig renderingConfig = null);

        Task<IList<string>> RenderHiRes(Product product, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig = null);

        Task<IList<string>> RenderHiRes(Product product, DataSet data, RenderingConfig renderingConfig = null);

        Task<IList<string>> RenderHiRes(Product product, DataSet data, VdpOptions options, RenderingConfig renderingConfig = null);

        /// <summary>
        /// Overloads that take a Stream return a plain Task, so their output goes to the caller's
        /// stream instead of a returned list.
        /// </summary>
        Task RenderHiRes(Stream stream, Product product, DataSet data, RenderingConfig renderingConfig = null);

        Task RenderHiRes(Stream stream, Product product, DataSet data, VdpOptions options, RenderingConfig renderingConfig = null);

        /// <summary>
        /// Takes a State instead of a product and data pair.
        /// </summary>
        Task RenderHiResAsync(Stream stream, State state, RenderingConfig renderingConfig = null);

        /// <summary>
        /// The callback maps a HiResRenderingContext to the Stream to write; splitOptions has no
        /// default and must be passed.
        /// </summary>
        Task RenderHiResAsync(System.Func<HiResRenderingContext, Stream> getOutputStreamCallback, State state, SplitOptions splitOptions, RenderingConfig renderingConfig = null);

        Task RenderHiRes(Stream stream, Product product, SurfaceData data, RenderingConfig renderingConfig = null);

        Task RenderHiRes(Stream stream, Product product, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig = null);

        /// <summary>
        /// Here renderingConfig has no default and must be passed; maxSize and resizeMode are
        /// nullable and default to null.
        /// </summary>
        Task RenderProof(
            System.Func<ProofRenderingContext, Stream> getOutputStreamCallback,
            Surface surface,
            SurfaceData data,
            RenderingConfig renderingConfig,
            System.Drawing.Size? maxSize = null,
            Dalrivex.GraphicsMill.Transforms.ResizeMode? resizeMode = null);

        Task RenderProof(
            System.Func<ProofRenderingContext, Stream> getOutputStreamCallback,
            Surface surface,
            SurfaceData data,
            VdpOptions options,
            RenderingConfig renderingConfig,
            System.Drawing.Size? maxSize = null,
            Dalrivex.GraphicsMill.Transforms.ResizeMode? resizeMode = null);

        /// <summary>
        /// Returns a list of strings instead of writing through a callback.
        /// </summary>
        Task<IList<string>> RenderProof(
            Surface surface,
            SurfaceData data,
            RenderingConfig renderingConfig,
            System.Drawing.Size? maxSize = null,
            Dalrivex.GraphicsMill.Transforms.ResizeMode? resizeMode = null);

        Task<IList<string>> RenderProof(
            Surface surface,
            SurfaceData data,
            VdpOptions options,
            RenderingConfig renderingConfig,
            System.Drawing.Size? maxSize = null,
            Dalrivex.GraphicsMill.Transforms.ResizeMode? resizeMode = null);
	}
}
