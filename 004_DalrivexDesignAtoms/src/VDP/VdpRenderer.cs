/*
 * Renders variable-data products to hi-res output and proof images: it obtains a filled product
 * and passes it to the product renderer. Filled products come either from IVdpProductBuilder,
 * given a product or surface plus data, or from IVdpService, given a state. Each rendering call
 * creates its own context through CreateRenderingContext, uses it for every surface or product it
 * renders, and disposes it when done. The shorter overloads only wrap a single SurfaceData into a
 * one-element DataSet or pass null options, so argument checks and behavior live in the longest
 * overload of each family.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Resources;
using Dalrivex.DesignAtoms.Rendering;
using RenderingContext = Dalrivex.DesignAtoms.Canvas.RenderingContext;

namespace Dalrivex.DesignAtoms.VDP
{
    public class VdpRenderer : IVdpRenderer
    {
        private readonly IVdpService _vdpService;
        private readonly ProductRenderer _productRenderer;
        private readonly IVdpProductBuilder _vdpProductBuilder;
        /// <summary>
        /// Copied onto every rendering context this class creates.
        /// </summary>
        private readonly bool _forceLegacyTextRendering;
        /// <summary>
        /// When true, CreateRenderingContext turns on the content drawing cache for image sources
        /// used more than once. When false, the cache is switched off.
        /// </summary>
        private readonly bool _reuseGraphicsContainerEnabled;

        /// <summary>
        /// Defaults are legacy text rendering off and graphics container reuse on.
        /// </summary>
        public VdpRenderer(IProductRenderer productRenderer, IVdpProductBuilder vdpProductBuilder, IVdpService vdpService)
            : this(productRenderer, vdpProductBuilder, vdpService, false, true)
        {
        }

        public VdpRenderer(IProductRenderer productRenderer, IVdpProductBuilder vdpProductBuilder, IVdpService vdpService, bool forceLegacyTextRendering, bool reuseGraphicsContainerEnabled)
        {
            _vdpService = vdpService;
            // The renderer must be the concrete ProductRenderer; any other IProductRenderer makes
            // this cast throw InvalidCastException.
            _productRenderer = (ProductRenderer)productRenderer;
            _vdpProductBuilder = vdpProductBuilder;
            _forceLegacyTextRendering = forceLegacyTextRendering;
            _reuseGraphicsContainerEnabled = reuseGraphicsContainerEnabled;
        }

        #region IVdpRenderer Members

        public Task<IList<string>> RenderHiRes(Product product, SurfaceData data, RenderingConfig renderingConfig)
        {
            return RenderHiRes(product, data, null, renderingConfig);
        }
        public Task<IList<string>> RenderHiRes(Product product, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig)
        {
            return RenderHiRes(product, new DataSet { SurfacesData = new SurfaceDataCollection { data } }, options, renderingConfig);
        }

        public Task<IList<string>> RenderHiRes(Product product, DataSet data, RenderingConfig renderingConfig)
        {
            return RenderHiRes(product, data, null, renderingConfig);
        }

        /// <summary>
        /// Returns the renderer's list of results for the filled product. Unlike the stream
        /// overload, this one builds the product synchronously and passes renderingConfig on as
        /// given, with no fallback to the default when it is null.
        /// </summary>
        public async Task<IList<string>> RenderHiRes(Product product, DataSet data, VdpOptions options, RenderingConfig renderingConfig)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Product filledProduct = _vdpProductBuilder.BuildProduct(product, data, options);

            // The context is built from the built product, so the image-caching decision counts
            // the sources that product actually contains.
            using (RenderingContext renderingContext = CreateRenderingContext(filledProduct))
            {
                // Awaiting inside the using block keeps the context alive until rendering ends.
                // Returning the task without awaiting would dispose the context while rendering
                // still runs.
                return await _productRenderer.RenderHiRes(renderingContext, filledProduct, renderingConfig).ConfigureAwait(false);
            }
        }

        public async Task RenderHiResAsync(Stream stream, State state, RenderingConfig renderingConfig)
        {
            // The service combines the state into one product, which is rendered into the single
            // output stream. A null config falls back to RenderingConfig.GetDefault().
            var product = await _vdpService.GetCombinedVdpProductFromStateAsync(state).ConfigureAwait(false);
            using (RenderingContext renderingContext = CreateRenderingContext(product))
            {
                await _productRenderer.RenderHiRes(
                    renderingContext, 
                    stream, 
                    product,  
                    renderingConfig ?? RenderingConfig.GetDefault()
                ).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Renders each product the service splits the state into, asking the callback for output
        /// streams as they are needed. A null config falls back to the state's own config, not to
        /// the global default. The one shared context is built from state.Product rather than from
        /// each split product, so image caching is decided once for the whole run.
        /// </summary>
        public async Task RenderHiResAsync(Func<HiResRenderingContext, Stream> getOutputStreamCallback, State state, SplitOptions splitOptions, RenderingConfig renderingConfig)
        {
            var vdpProducts = await _vdpService.GetVdpProductsFromStateAsync(state, splitOptions).ConfigureAwait(false);
            renderingConfig = renderingConfig ?? state.RenderingConfig;
            using (var renderingContext = CreateRenderingContext(state.Product))
            {
                var vdpProductIndex = 0;
                foreach (var vdpProductData in vdpProducts)
                {
                    // Each product is awaited in turn, so products render one at a time and
                    // vdpProductIndex runs 0, 1, 2 in the order the service returned them.
                    await RenderVdpProductItem(renderingContext, getOutputStreamCallback, vdpProductData, renderingConfig, vdpProductIndex).ConfigureAwait(false);
                    vdpProductIndex++;
                }
            }
        }

        /// <summary>
        /// The lambda captures insideProductIndex, so each request for an output stream for this
        /// product gets the next ProductFileIndex. The first stream gets 0 and the second gets 1,
        /// and the count starts again at 0 for the next product. Every request carries this
        /// product's FirstItemsData and its index within the run.
        /// </summary>
        private async Task RenderVdpProductItem(RenderingContext renderingContext, Func<HiResRenderingContext, Stream> getOutputStreamCallback, VdpProductData vdpProductData, RenderingConfig renderingConfig, int vdpProductIndex)
        {
            var insideProductIndex = 0;
            Func<Stream> getOutputStream = () => getOutputStreamCallback(new HiResRenderingContext
            {
                ItemsData = vdpProductData.FirstItemsData,
                VdpProductIndex = vdpProductIndex,
                ProductFileIndex = insideProductIndex++
            });

            await _productRenderer.RenderHiRes(renderingContext, getOutputStream, vdpProductData.Product, renderingConfig).ConfigureAwait(false);
        }

        public Task RenderHiRes(Stream stream, Product product, SurfaceData data, RenderingConfig renderingConfig)
        {
            return RenderHiRes(stream, product, data, null, renderingConfig);
        }

        public Task RenderHiRes(Stream stream, Product product, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig)
        {
            return RenderHiRes(stream, product, new DataSet { SurfacesData = new SurfaceDataCollection { data } }, options, renderingConfig);
        }

        public Task RenderHiRes(Stream stream, Product product, DataSet data, RenderingConfig renderingConfig)
        {
            return RenderHiRes(stream, product, data, null, renderingConfig);
        }

        public async Task RenderHiRes(

            Stream stream, Product product, DataSet data, VdpOptions options, RenderingConfig renderingConfig)
        {
            // All three arguments are required; options and renderingConfig may be null.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // This overload builds asynchronously and falls back to RenderingConfig.GetDefault()
            // when no config is given.
            Product filledProduct = await _vdpProductBuilder.BuildProductAsync(product, data, options).ConfigureAwait(false);

            using (RenderingContext renderingContext = CreateRenderingContext(filledProduct))
            {
                await _productRenderer.RenderHiRes(
                    renderingContext,
                    stream,
                    filledProduct, 
                    renderingConfig ?? RenderingConfig.GetDefault()
                ).ConfigureAwait(false);
            }
        }

        public Task RenderProof(Func<ProofRenderingContext, Stream> getOutputStreamCallback, Surface surface, SurfaceData data, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null)
        {
            return RenderProof(getOutputStreamCallback, surface, data, null, renderingConfig, maxSize, resizeMode);
        }

        /// <summary>
        /// Builds one product from a surface and its data and renders a proof for each of its
        /// surfaces into a stream supplied by the callback. renderingConfig, maxSize and resizeMode
        /// pass through unchanged.
        /// </summary>
        public async Task RenderProof(Func<ProofRenderingContext, Stream> getOutputStreamCallback, Surface surface, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null)
        {
            if (getOutputStreamCallback == null)
            {
                throw new ArgumentNullException("getOutputStreamCallback");
            }

            if (surface == null)
            {
                throw new ArgumentNullException("surface");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Product vdpProduct = _vdpProductBuilder.BuildProduct(surface, data, options);

            using (RenderingContext renderingContext = CreateRenderingContext(vdpProduct))
            {
                for (var i = 0; i < vdpProduct.Surfaces.Count; i++)
                {
                    var vdpSurface = vdpProduct.Surfaces[i];
                    // DataIndex is the surface's position in the built product, so the callback
                    // can tell outputs apart; with two surfaces it sees 0, then 1. The stream the
                    // callback returns is not closed here, so the caller keeps ownership of it.
                    var proofRenderingContext = new ProofRenderingContext { DataIndex = i };
                    var outputStream = getOutputStreamCallback(proofRenderingContext);
                    await _productRenderer.RenderProof(renderingContext, outputStream, vdpSurface, renderingConfig, maxSize, resizeMode).ConfigureAwait(false);
                }
            }
        }

        public Task<IList<string>> RenderProof(Surface surface, SurfaceData data, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null)
        {
            return RenderProof(surface, data, null, renderingConfig, maxSize, resizeMode);
        }

        /// <summary>
        /// Works like the callback version but collects each proof's string result, one per surface
        /// in surface order. A product with no surfaces gives an empty list.
        /// </summary>
        public async Task<IList<string>> RenderProof(Surface surface, SurfaceData data, VdpOptions options, RenderingConfig renderingConfig, Size? maxSize = null, ResizeMode? resizeMode = null)
        {
            if (surface == null)
            {
                throw new ArgumentNullException("surface");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Product vdpProduct = _vdpProductBuilder.BuildProduct(surface, data, options);

            using (RenderingContext renderingContext = CreateRenderingContext(vdpProduct))
            {
                var results = new List<string>();
                foreach (var vdpSurface in vdpProduct.Surfaces)
                {
                    results.Add(await _productRenderer.RenderProof(renderingContext, vdpSurface, renderingConfig, maxSize, resizeMode).ConfigureAwait(false));
                }
                return results;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes a fresh context from the product renderer and sets it up for this product. With
        /// reuse enabled, it gathers every image item, including children of group and placeholder
        /// items. It keeps the items whose source is a storage id, groups them by that id, and
        /// enables caching only for ids that occur more than once. For example, items using ids a,
        /// a and b enable caching for a but not for b.
        /// </summary>
        private RenderingContext CreateRenderingContext(Product product)
        {
            var renderingContext = _productRenderer.CreateRenderingContext();
            if (_reuseGraphicsContainerEnabled)
            {
                renderingContext.ContentDrawingCache.Enabled = true;
                var allItems = product.GetAllItems(new GetAllItemsOptions { IncludeGroupItemChildren = true, IncludePlaceholderItemChildren = true });
                var allImageItems = allItems.OfType<ImageItem>();
                var sources = allImageItems.Select(x => x.Source).Where(x => x.Type == ImageItem.ImageSource.SourceType.StorageId);
                var sourceGroupsByImage = sources.GroupBy(x => x.StorageId);
                foreach (var srcGroup in sourceGroupsByImage)
                {
                    if (srcGroup.Count() > 1)
                    {
                        renderingContext.ContentDrawingCache.EnableCachingForSourceId(srcGroup.Key);
                    }
                }
            }
            else
            {
                renderingContext.ContentDrawingCache.Enabled = false;
            }
            // Set in both branches, whatever the caching choice.
            renderingContext.ForceLegacyTextRendering = _forceLegacyTextRendering;
            return renderingContext;
        }

        #endregion
    }

    /// <summary>
    /// Tells the hi-res callback which output is being requested. ItemsData is the product's first
    /// data, VdpProductIndex is the product's position in the run, and ProductFileIndex counts the
    /// streams already requested for that product.
    /// </summary>
    public class HiResRenderingContext
    {
        public ItemsData ItemsData { get; set; }
        public int VdpProductIndex { get; set; }
        public int ProductFileIndex { get; set; }
    }

    /// <summary>
    /// Passed to the proof callback; DataIndex is the surface's position in the built product.
    /// </summary>
    public class ProofRenderingContext
    {
        public int DataIndex { get; set; }
    }
}
