namespace Dalrivex.DesignAtoms.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Configuration;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.GraphicsMill.AdvancedDrawing;

    using Font = Dalrivex.GraphicsMill.AdvancedDrawing.Font;
    using FontSettings = Dalrivex.DesignAtoms.Model.Items.FontSettings;

    /// <summary>
    /// Loads every font file of the font storage into one font registry and answers lookups by
    /// postscript name, family and style. The fonts are loaded again when the storage reports a
    /// change.
    /// </summary>
    public class FontService : IFontService, IFontServiceExtended, IDisposable
    {
        /// <summary>
        /// Font files above this size in bytes raise a warning when used as fallback fonts.
        /// </summary>
        private const long DefaultFontSizeWarningThreshold = 10 * 1024 * 1024;

        private readonly IConfiguration _configuration;
        private readonly IFontStorage _fontStorage;
        private readonly object _sync = new object();

        private Task _initialization;
        private CustomFontRegistry _fontRegistry;
        private IReadOnlyDictionary<string, FontData> _fontsByPsName = new Dictionary<string, FontData>();
        private IReadOnlyDictionary<string, string> _fontRemaps = new Dictionary<string, string>();

        public FontService(IConfiguration configuration, IFontStorage fontStorage)
        {
            _configuration = configuration;
            _fontStorage = fontStorage;
            _fontStorage.FontCollectionChanged += (sender, args) => Reload();
        }

        /// <summary>
        /// Style of a face as the editor groups it; faces whose style names none of the four are
        /// Other.
        /// </summary>
        public enum FontStyle
        {
            Regular,
            Bold,
            Italic,
            BoldItalic,
            Other
        }

        /// <summary>
        /// One face of the font storage. FileNames maps the font key used in URLs to the file path
        /// in the storage.
        /// </summary>
        public class FontData
        {
            public string PostScriptName { get; set; }

            public string Family { get; set; }

            public string Style { get; set; }

            public string FullName { get; set; }

            public Dictionary<string, string> FileNames { get; set; } = new Dictionary<string, string>();

            /// <summary>
            /// Size in bytes of the face's font file.
            /// </summary>
            public long FontSize { get; set; }
        }

        /// <summary>
        /// A face offered for a product, marked when it is the default font.
        /// </summary>
        public class ExtendedFontData : FontData
        {
            public bool Default { get; set; }
        }

        /// <summary>
        /// MIME type of a font file by its extension.
        /// </summary>
        public static string GetFontMimeType(string fileName)
        {
            switch (System.IO.Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
            {
                case ".ttf":
                    return "font/ttf";
                case ".otf":
                    return "font/otf";
                case ".ttc":
                    return "font/collection";
                case ".woff":
                    return "font/woff";
                case ".woff2":
                    return "font/woff2";
                default:
                    return "application/octet-stream";
            }
        }

        /// <summary>
        /// The configured substitution font, or the first loaded font when none is configured.
        /// </summary>
        public string DefaultPostscriptName
        {
            get
            {
                if (!string.IsNullOrEmpty(_configuration.SubstitutionFontPostScriptName))
                    return _configuration.SubstitutionFontPostScriptName;

                return AllFontsByPsName.Keys.OrderBy(name => name, StringComparer.Ordinal).FirstOrDefault();
            }
        }

        public long FontSizeWarningThreshold => DefaultFontSizeWarningThreshold;

        public FontRegistry FontRegistry => GetFontRegistry();

        public IReadOnlyDictionary<string, FontData> AllFontsByPsName
        {
            get
            {
                EnsureReady();
                return _fontsByPsName;
            }
        }

        public IReadOnlyDictionary<string, string> FontRemaps
        {
            get
            {
                EnsureReady();
                return _fontRemaps;
            }
        }

        public FontRegistry GetFontRegistry()
        {
            EnsureReady();
            return _fontRegistry;
        }

        public Task InitializeAsync()
        {
            lock (_sync)
            {
                if (_initialization == null || _initialization.IsFaulted)
                    _initialization = LoadFontsAsync();

                return _initialization;
            }
        }

        public Task WaitUntilReadyAsync()
        {
            return InitializeAsync();
        }

        /// <summary>
        /// The face of the family with the requested style name, else the one whose style matches
        /// bold and italic; a missing bold or italic face is made up by faux bold or italic on
        /// the regular face. An unknown family falls back to the default font.
        /// </summary>
        public FontSettings FindSuitableFont(string fontFamily, bool requestedBold = false, bool requestedItalic = false, string requestedStyle = null)
        {
            var faces = AllFontsByPsName.Values
                .Where(font => string.Equals(font.Family, fontFamily, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (faces.Count == 0)
            {
                return new FontSettings
                {
                    PostScriptName = DefaultPostscriptName,
                    FauxBold = requestedBold,
                    FauxItalic = requestedItalic
                };
            }

            if (!string.IsNullOrEmpty(requestedStyle))
            {
                var byStyleName = faces.FirstOrDefault(font => string.Equals(font.Style, requestedStyle, StringComparison.OrdinalIgnoreCase));
                if (byStyleName != null)
                    return new FontSettings { PostScriptName = byStyleName.PostScriptName, Family = byStyleName.Family, Style = byStyleName.Style };

                var recognized = RecognizeFontStyle(requestedStyle);
                requestedBold |= recognized == FontStyle.Bold || recognized == FontStyle.BoldItalic;
                requestedItalic |= recognized == FontStyle.Italic || recognized == FontStyle.BoldItalic;
            }

            var wanted = requestedBold
                ? (requestedItalic ? FontStyle.BoldItalic : FontStyle.Bold)
                : (requestedItalic ? FontStyle.Italic : FontStyle.Regular);

            var exact = faces.FirstOrDefault(font => RecognizeFontStyle(font.Style) == wanted);
            if (exact != null)
                return new FontSettings { PostScriptName = exact.PostScriptName, Family = exact.Family, Style = exact.Style };

            // A bold italic request keeps the bold or the italic face when only one of them exists.
            var partial = wanted == FontStyle.BoldItalic
                ? faces.FirstOrDefault(font => RecognizeFontStyle(font.Style) == FontStyle.Bold)
                  ?? faces.FirstOrDefault(font => RecognizeFontStyle(font.Style) == FontStyle.Italic)
                : null;
            var face = partial
                       ?? faces.FirstOrDefault(font => RecognizeFontStyle(font.Style) == FontStyle.Regular)
                       ?? faces.First();
            var faceStyle = RecognizeFontStyle(face.Style);

            return new FontSettings
            {
                PostScriptName = face.PostScriptName,
                Family = face.Family,
                Style = face.Style,
                FauxBold = requestedBold && faceStyle != FontStyle.Bold && faceStyle != FontStyle.BoldItalic,
                FauxItalic = requestedItalic && faceStyle != FontStyle.Italic && faceStyle != FontStyle.BoldItalic
            };
        }

        /// <summary>
        /// The postscript names of all loaded fonts in order, as UTF-8, so a change of the font
        /// set changes the bytes.
        /// </summary>
        public IEnumerable<byte> GetBytes()
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", AllFontsByPsName.Keys.OrderBy(name => name, StringComparer.Ordinal)));
        }

        /// <summary>
        /// The loaded fonts the product uses or the caller requests, grouped by family; the
        /// requested default font is marked.
        /// </summary>
        public async Task<Dictionary<string, IEnumerable<ExtendedFontData>>> CreateProductAvailableFontsAsync(IProductHandler productHandler,
            Product product, IList<string> requestedFonts, string requestedDefaultFont)
        {
            await WaitUntilReadyAsync().ConfigureAwait(false);
            return CreateProductAvailableFonts(productHandler, product, requestedFonts, requestedDefaultFont);
        }

        [Obsolete]
        public Dictionary<string, IEnumerable<ExtendedFontData>> CreateProductAvailableFonts1(IProductHandler productHandler,
            Product product, IList<string> requestedFonts, string requestedDefaultFont)
        {
            return CreateProductAvailableFonts(productHandler, product, requestedFonts, requestedDefaultFont);
        }

        public string GetCssPsName(FontData requestedFont)
        {
            return requestedFont.PostScriptName;
        }

        public string GetCssFamilyName(FontData requestedFont)
        {
            return requestedFont.Family;
        }

        public FontStyle RecognizeFontStyle(string style)
        {
            var words = (style ?? string.Empty).ToLowerInvariant()
                .Split(new[] { ' ', '-', '_' }, StringSplitOptions.RemoveEmptyEntries);
            var normalized = string.Concat(words);

            switch (normalized)
            {
                case "":
                case "regular":
                case "normal":
                case "roman":
                case "book":
                    return FontStyle.Regular;
                case "bold":
                    return FontStyle.Bold;
                case "italic":
                case "oblique":
                    return FontStyle.Italic;
                case "bolditalic":
                case "boldoblique":
                    return FontStyle.BoldItalic;
                default:
                    return FontStyle.Other;
            }
        }

        /// <summary>
        /// The requested postscript names that no loaded font has, after remapping.
        /// </summary>
        public IEnumerable<string> FilterMissedFonts(IEnumerable<string> requestedFontsByPsName)
        {
            var fonts = AllFontsByPsName;
            return requestedFontsByPsName
                .Where(psName => !string.IsNullOrEmpty(psName) && !fonts.ContainsKey(FixFontPsName(psName)))
                .Distinct()
                .ToList();
        }

        [Obsolete("This method is obsolete, use InitializeAsync instead.")]
        public void UpdateLocalFonts()
        {
            Reload();
            EnsureReady();
        }

        /// <summary>
        /// A null stream for a postscript name no loaded font has; the text handlers then leave the
        /// font to the viewer's fallback fonts.
        /// </summary>
        public Task<Stream> GetFontStreamByPostscriptNameAsync(string psName)
        {
            if (!AllFontsByPsName.TryGetValue(FixFontPsName(psName), out var font))
                return Task.FromResult<Stream>(null);

            return _fontStorage.GetFontStreamByPath(font.FileNames.Values.First());
        }

        [Obsolete("This method is obsolete, use GetFontStreamByPostscriptNameAsync instead.")]
        public Task<Stream> GetFontStreamByPostscriptName(string psName)
        {
            return GetFontStreamByPostscriptNameAsync(psName);
        }

        /// <summary>
        /// The font's file compressed with GZip, or null for a postscript name no loaded font has.
        /// </summary>
        public async Task<Stream> GetCompressedFontStreamAsync(string postscriptName)
        {
            using (var fontStream = await GetFontStreamByPostscriptNameAsync(postscriptName).ConfigureAwait(false))
            {
                if (fontStream == null)
                    return null;

                var compressed = new MemoryStream();
                using (var gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                    await fontStream.CopyToAsync(gzip).ConfigureAwait(false);

                compressed.Position = 0;
                return compressed;
            }
        }

        [Obsolete("This method is obsolete, use GetCompressedFontStreamAsync instead.")]
        public Task<Stream> GetCompressedFontStream(string postscriptName)
        {
            return GetCompressedFontStreamAsync(postscriptName);
        }

        /// <summary>
        /// The storage path of the file a font key names, or null for an unknown key.
        /// </summary>
        public string GetFontPath(string fontKey)
        {
            return AllFontsByPsName.Values
                .Select(font => font.FileNames.TryGetValue(fontKey ?? string.Empty, out var path) ? path : null)
                .FirstOrDefault(path => path != null);
        }

        public Task<Stream> GetFontStreamByPathAsync(string fontPath)
        {
            return _fontStorage.GetFontStreamByPath(fontPath);
        }

        [Obsolete("This method is obsolete, use GetFontStreamByPathAsync instead.")]
        public Task<Stream> GetFontStreamByPath(string fontPath)
        {
            return GetFontStreamByPathAsync(fontPath);
        }

        /// <summary>
        /// The remapped name where a remap names the font, else the name as given.
        /// </summary>
        public string FixFontPsName(string psName)
        {
            if (psName != null && FontRemaps.TryGetValue(psName, out var remapped))
                return remapped;

            return psName;
        }

        /// <summary>
        /// A font the registry does not hold raises the registry's font-missing error.
        /// </summary>
        public Font CreateFont(FontRegistry fontRegistry, string postScriptName, float size, float dpiX, float dpiY)
        {
            return fontRegistry.CreateFont(FixFontPsName(postScriptName), size, dpiX, dpiY);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _fontRegistry?.Dispose();
                _fontRegistry = null;
            }
        }

        private void Reload()
        {
            lock (_sync)
            {
                _initialization = LoadFontsAsync();
            }
        }

        private void EnsureReady()
        {
            WaitUntilReadyAsync().GetAwaiter().GetResult();
        }

        private Dictionary<string, IEnumerable<ExtendedFontData>> CreateProductAvailableFonts(IProductHandler productHandler,
            Product product, IList<string> requestedFonts, string requestedDefaultFont)
        {
            var fonts = AllFontsByPsName;
            var psNames = productHandler.GetProductFonts(product)
                .Concat(requestedFonts ?? Enumerable.Empty<string>())
                .Concat(string.IsNullOrEmpty(requestedDefaultFont) ? Enumerable.Empty<string>() : new[] { requestedDefaultFont })
                .Select(FixFontPsName)
                .Where(psName => psName != null && fonts.ContainsKey(psName))
                .Distinct();

            return psNames
                .Select(psName => fonts[psName])
                .Select(font => new ExtendedFontData
                {
                    PostScriptName = font.PostScriptName,
                    Family = font.Family,
                    Style = font.Style,
                    FullName = font.FullName,
                    FileNames = font.FileNames,
                    Default = font.PostScriptName == FixFontPsName(requestedDefaultFont)
                })
                .GroupBy(font => font.Family)
                .ToDictionary(group => group.Key, group => (IEnumerable<ExtendedFontData>)group.ToList());
        }

        private async Task LoadFontsAsync()
        {
            var registry = new CustomFontRegistry();
            var fileByPsName = new Dictionary<string, string>();
            var sizeByFile = new Dictionary<string, long>();

            foreach (var file in await _fontStorage.GetFontFilesAsync(string.Empty, true).ConfigureAwait(false))
            {
                using (var stream = await _fontStorage.GetFontStreamByPath(file).ConfigureAwait(false))
                {
                    sizeByFile[file] = stream.CanSeek ? stream.Length : 0;
                    // One file may hold several faces; the first file seen for a postscript name
                    // wins.
                    foreach (var added in registry.Add(stream))
                    {
                        if (!fileByPsName.ContainsKey(added.PostscriptName))
                            fileByPsName.Add(added.PostscriptName, file);
                    }
                }
            }

            var fontsByPsName = new Dictionary<string, FontData>();
            foreach (var info in registry.Fonts)
            {
                if (fontsByPsName.ContainsKey(info.PostscriptName) || !fileByPsName.TryGetValue(info.PostscriptName, out var file))
                    continue;

                fontsByPsName.Add(info.PostscriptName, new FontData
                {
                    PostScriptName = info.PostscriptName,
                    Family = info.Family,
                    Style = info.Style,
                    FullName = info.FullName,
                    FileNames = new Dictionary<string, string> { { info.PostscriptName, file } },
                    FontSize = sizeByFile[file]
                });
            }

            lock (_sync)
            {
                var previous = _fontRegistry;
                _fontRegistry = registry;
                _fontsByPsName = fontsByPsName;
                previous?.Dispose();
            }
        }
    }
}
