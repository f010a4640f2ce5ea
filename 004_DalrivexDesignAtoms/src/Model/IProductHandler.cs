namespace Dalrivex.DesignAtoms.Model
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.VDP;
    using Dalrivex.GraphicsMill.AdvancedDrawing;
    using Dalrivex.GraphicsMill.Codecs;
    using Dalrivex.GraphicsMill.Transforms;

    using RenderingConfigurationProof = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig.ProofImageRendering;

    /// <summary>
    /// The IProductHandler interface declares operations common to supporting product variations.
    /// </summary>
    public interface IProductHandler
    {
        /// <summary>
        /// Caching surfaces of the product.
        /// </summary>
        /// <param name="renderingConfig">Rendering config.</param>
        void CacheSurfaces(Product product, RenderingConfig renderingConfig);

        /// <summary>
        /// Gets surface with a postscript pipeline attached from the cache.
        /// </summary>
        /// <param name="surfaceIndex">Surface index.</param>
        /// <returns>The surface with attached postscript pipeline</returns>
        Surface GetCachedSurface(Product product, RenderingConfig renderingConfig, int surfaceIndex);

        /// <summary>
        /// Builds the cache key under which a surface is stored for proof rendering, so the same
        /// surface and proof settings map to the same cached entry.
        /// </summary>
        string GetInitialSurfaceCacheId(Surface surface, RenderingConfigurationProof proofRendering);

        /// <summary>
        /// Gets an IEnumerable containing the fonts used in the product.
        /// </summary>
        IEnumerable<string> GetProductFonts(Product product);

        /// <summary>
        /// Gets an IEnumerable containing the fonts used in the product.
        /// </summary>
        IEnumerable<FontInfo> GetProductFontsExtended(Product product);

        /// <summary>
        /// Gets an IEnumerable containing the fonts used in the product surface.
        /// </summary>
        IEnumerable<string> GetSurfaceFonts(Surface surface);

        /// <summary>
        /// Gets an IEnumerable containing the font family names used in the product surface.
        /// </summary>
        IEnumerable<FontInfo> GetSurfaceFontsExtended(Surface surface);

        /// <summary>
        /// Gets an IEnumerable containing the fonts used in the text item.
        /// </summary>
        IEnumerable<string> GetItemFonts(BaseTextItem item);

        /// <summary>
        /// Gets an IEnumerable containing the fonts used in the text item.
        /// </summary>
        IEnumerable<FontInfo> GetItemFontsExtended(BaseTextItem item);

        /// <summary>
        /// Applies specified theme to the product.
        /// </summary>
        Task ApplyProductTheme(Product product, Dalrivex.DesignAtoms.Configuration.ProductThemeConfig theme, RenderingConfig renderingConfig);

        /// <summary>
        /// Apply itemsData to an existing product.
        /// </summary>
        Task ApplyProductData(Product product, ItemsData itemsData, VdpOptions options);

        /// <summary>
        /// Перенести содержимое плейсхолдеров в item'ы.
        /// Используется при выполнении VDP шаблонов.
        /// </summary>
        void ApplyPlaceholdersDataToItems(IEnumerable<BaseItem> productAllItems, Dictionary<string, string> itemsDataPlaceholders);

        /// <summary>
        /// Сделать замену в item'ах на новое значение.
        /// Используется при выполнении VDP шаблонов.
        /// </summary>
        Task ApplyItemsDataToItems(IEnumerable<BaseItem> items, IDictionary<string, ItemData> itemsData);

        /// <summary>
        /// Calculates print area geometry
        /// </summary>
        /// <returns>A sequence of rectangles, each element corresponds to position of a print area placed.</returns>
        IEnumerable<RectangleF> GetBoundsData(Product product);

        /// <summary>
        /// Applies layout to the product.
        /// </summary>
        void ApplyLayout(Product product);
    }
}
