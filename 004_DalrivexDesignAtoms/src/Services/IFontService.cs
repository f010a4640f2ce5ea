/*
 * Serves fonts to the rest of the model. It holds its own FontRegistry, lookup tables by
 * PostScript name and a remap table, and answers queries for suitable fonts, font streams, paths
 * and CSS names. InitializeAsync starts setup and WaitUntilReadyAsync lets callers await it before
 * using the lookups. Several synchronous or older members are marked obsolete in favor of async
 * counterparts.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.GraphicsMill.AdvancedDrawing;

    using Font = Dalrivex.GraphicsMill.AdvancedDrawing.Font;
    using FontSettings = Dalrivex.DesignAtoms.Model.Items.FontSettings;

    public interface IFontService
    {
        string DefaultPostscriptName { get; }

        long FontSizeWarningThreshold { get; }

        /// <summary>
        /// Сервис использует собственный экземпляр класса FontRegistry,
        /// который нельзя использовать в качестве статики в приложении через Dispose.
        /// </summary>
        FontRegistry FontRegistry { get; }

        /// <summary>
        /// Gets collection with all fonts by PsName.
        /// </summary>
        IReadOnlyDictionary<string, FontService.FontData> AllFontsByPsName { get; }

        /// <summary>
        /// Gets collection for font remaps.
        /// </summary>
        IReadOnlyDictionary<string, string> FontRemaps { get; }

        FontRegistry GetFontRegistry();

        Task InitializeAsync();

        Task WaitUntilReadyAsync();

        /// <summary>
        /// Bold and italic default to false and style to null, so a bare family name asks for the
        /// regular face; the match comes back as FontSettings.
        /// </summary>
        FontSettings FindSuitableFont(
            string fontFamily,
            bool requestedBold = false,
            bool requestedItalic = false,
            string requestedStyle = null);

        IEnumerable<byte> GetBytes();

        /// <summary>
        /// Takes the product handler so fonts in use can be gathered from the product together with
        /// the requested fonts and a default. The result groups ExtendedFontData under string keys.
        /// </summary>
        Task<Dictionary<string, IEnumerable<FontService.ExtendedFontData>>> CreateProductAvailableFontsAsync(IProductHandler productHandler,
            Product product, IList<string> requestedFonts, string requestedDefaultFont);

        /// <summary>
        /// Obsolete synchronous form of the method above, with the same parameters and result.
        /// </summary>
        [Obsolete]
        Dictionary<string, IEnumerable<FontService.ExtendedFontData>> CreateProductAvailableFonts1(IProductHandler productHandler,
            Product product, IList<string> requestedFonts, string requestedDefaultFont);

        /// <summary>
        /// Both CSS name methods derive their string from a FontData entry such as those in
        /// AllFontsByPsName.
        /// </summary>
        string GetCssPsName(FontService.FontData requestedFont);

        string GetCssFamilyName(FontService.FontData requestedFont);

        FontService.FontStyle RecognizeFontStyle(string style);

        /// <summary>
        /// Фильтрует входные данные, оставляя только шрифты существующие в системе.
        /// </summary>
        IEnumerable<string> FilterMissedFonts(IEnumerable<string> requestedFontsByPsName);

        /// <summary>
        /// Its Obsolete message points to InitializeAsync as the replacement.
        /// </summary>
        [Obsolete("This method is obsolete, use InitializeAsync instead.")]
        void UpdateLocalFonts();

        Task<Stream> GetFontStreamByPostscriptNameAsync(string psName);

        [Obsolete("This method is obsolete, use GetFontStreamByPostscriptNameAsync instead.")]
        Task<Stream> GetFontStreamByPostscriptName(string psName);

        /// <summary>
        /// Pairs with GetFontStreamByPathAsync: the first resolves a font key to a path, the second
        /// opens that path.
        /// </summary>
        string GetFontPath(string fontKey);

        Task<Stream> GetFontStreamByPathAsync(string fontPath);

        [Obsolete("This method is obsolete, use GetFontStreamByPathAsync instead.")]
        Task<Stream> GetFontStreamByPath(string fontPath);

        string FixFontPsName(string psName);

        /// <summary>
        /// Uses the registry passed in, not necessarily the service's own, with separate horizontal
        /// and vertical dpi.
        /// </summary>
        Font CreateFont(FontRegistry fontRegistry, string postScriptName, float size, float dpiX, float dpiY);
    }
}
