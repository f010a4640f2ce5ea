/*
 * Serves the library's settings as typed values, reading each one by name as a raw string through
 * an IConfigurationReader and turning it into a bool, enum, number, string or path with a default
 * per setting. Path settings pass through IApplicationEnvironment.GetAbsolutePath and are read
 * again on every access, as are AllowDownloadImageToCache and Converters. Most other settings are
 * parsed once on first get and cached in a nullable field, and a setter writes that field
 * directly, so a value assigned in code replaces the configured one. The static Setup method wires
 * the injector factory, Web API and the default Json.NET settings at startup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web.Http;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Serialization;
using Autofac;
using Autofac.Integration.WebApi;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Configuration
{
    public class Configuration : IConfiguration
    {
        /// <summary>
        /// Turns every path-valued setting into an absolute path; the getters below call it on each
        /// access and keep no cached result.
        /// </summary>
        private readonly IApplicationEnvironment _applicationEnvironment;
        /// <summary>
        /// Supplies every raw setting string through GetParameter, and the converter list through
        /// GetConvertersConfiguration.
        /// </summary>
        private readonly IConfigurationReader _configurationReader;

        /// <summary>
        /// In these nullable caches, null means the setting has not been read yet. The first get
        /// parses the setting and stores the result, and a setter overwrites it, so the reader is
        /// not consulted again for that setting.
        /// </summary>
        private bool? _fontSubstitutionEnabled;
        private bool? _notFoundGlyphRemovalEnabled;
        private bool? _pdfRenderDeviceProfileEnabled;
        private bool? _pdfRenderKeepOriginalColors;
        private bool? _psdTextBoxWorkaroundEnabled;
        private bool? _getDefaultRichTextStyleFromLastChar;
        private bool? _idmlFixDescenderEnabled;
        private bool? _interpretEmptyGraphicFrameAsImagePlaceholder;
        private bool? _useHiResDpiForPdfResize;
        private SepiaAlgorithm? _sepiaAlgorithm;
        private bool? _useAnisotropic9ResizeMode;
        public static readonly string MAIN_CONTAINER_NAME = "Main";
        public static readonly string BG_CONTAINER_NAME = "Background";
        public static readonly string FG_CONTAINER_NAME = "Foreground";
        public static readonly string BG_SOLIDCOLOR = "solidColor";
        public static readonly string SPINE_AND_FOLDING_CONTAINER_NAME = "Spine&Folding";
        private bool? _pdfHiResRasterizeVectorLayers;
        private bool? _ignoreInDesignMissingLinks;
        private string _substitutionFontPostScriptName;
        private BlendMode? _defaultColorOverlayBlendMode;
        private bool? _useInDesignLockedState;
        private bool? _useInDesignVisibleState;
        private bool? _useInDesignPageAsPrintArea;
        private bool? _legacyIdmlBleedParsingEnabled;
        private bool? _flattenGroups;
        /// <summary>
        /// Unlike the bool? caches, this Lazy also keeps a null result, so a missing or unparsable
        /// margin is looked up only once.
        /// </summary>
        private Lazy<float?> _globalWrappingMargin;

        private bool? _legacyTextEngineEnabled;
        private bool? _forceLegacyTextRendering;
        private string _preferredFallbackFonts;
        private float? _defaultColorOverlayOpacity;
        private long? _renderingMemoryStreamMaxSize;
        private PdfTextOutputMode? _pdfTextOutputMode;
        private bool? _legacyBlackAndWhiteEffectEnabled;

        /// <summary>
        /// Chains to the environment constructor, which then adds the default reader, so both
        /// collaborators are default instances.
        /// </summary>
        public Configuration() : this(new DefaultApplicationEnvironment())
        {
        }

        /// <summary>
        /// Falls back to a reader scoped to the "Dalrivex.DesignAtoms" settings.
        /// </summary>
        public Configuration(IApplicationEnvironment applicationEnvironment)
            : this(applicationEnvironment, new DefaultConfigurationReader(@"Dalrivex.DesignAtoms"))
        {
        }

        /// <summary>
        /// Neither argument is checked here, so a null reader or environment only fails with a
        /// NullReferenceException when a setting that uses it is first read.
        /// </summary>
        public Configuration(IApplicationEnvironment applicationEnvironment, IConfigurationReader configurationReader)
        {
            _configurationReader = configurationReader;
            _applicationEnvironment = applicationEnvironment;
        }

        /// <summary>
        /// Every getter treats a null return as "not configured" and falls back to its own default.
        /// </summary>
        private string GetParameter(string name)
        {
            return _configurationReader.GetParameter(name);
        }

        // Color profiles

        public string GrayscaleColorProfileFileName
        {
            // The directory falls back to ~/Resources/ColorProfiles when it is not configured. The
            // file name is passed on unchecked. Nothing is cached, so a changed setting shows up
            // on the next get.
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("ColorProfilesDirectory") ?? "~/Resources/ColorProfiles", GetParameter("GrayscaleColorProfileFileName")); }
        }

        public string RgbColorProfileFileName
        {
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("ColorProfilesDirectory") ?? "~/Resources/ColorProfiles", GetParameter("RgbColorProfileFileName")); }
        }

        public string CmykColorProfileFileName
        {
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("ColorProfilesDirectory") ?? "~/Resources/ColorProfiles", GetParameter("CmykColorProfileFileName")); }
        }

        public bool AllowDownloadImageToCache
        {
            get
            {
                // Read on every get, with no cache field.
                string param = GetParameter("AllowDownloadImageToCache");

                // A missing setting stays true. Present but unparsable text such as "yes" gives
                // false, because bool.TryParse sets its out value to false when it fails. An empty
                // string also gives false, since only null is skipped.
                bool allowDownloadImageToCache = true;
                if (param != null)
                {
                    bool.TryParse(param, out allowDownloadImageToCache);
                }

                return allowDownloadImageToCache;
            }
        }

        public bool FontSubstitutionEnabled
        {
            // Default false; see LazyReadParameter for how text such as "True", "false" or "1" is
            // handled.
            get { return LazyReadParameter(@"FontSubstitutionEnabled", ref _fontSubstitutionEnabled); }
            set { _fontSubstitutionEnabled = value; }
        }

        public bool NotFoundGlyphRemovalEnabled
        {
            get { return LazyReadParameter(@"NotFoundGlyphRemovalEnabled", ref _notFoundGlyphRemovalEnabled); }
            set { _notFoundGlyphRemovalEnabled = value; }
        }

        public bool PdfRenderDeviceProfileEnabled
        {
            get { return LazyReadParameter(@"PdfRenderDeviceProfileEnabled", ref _pdfRenderDeviceProfileEnabled); }
            set { _pdfRenderDeviceProfileEnabled = value; }
        }

        public bool PdfRenderKeepOriginalColors
        {
            get { return LazyReadParameter(@"PdfRenderKeepOriginalColors", ref _pdfRenderKeepOriginalColors); }
            set { _pdfRenderKeepOriginalColors = value; }
        }

        public bool PsdTextBoxWorkaroundEnabled
        {
            get { return LazyReadParameter(@"PsdTextBoxWorkaroundEnabled", ref _psdTextBoxWorkaroundEnabled); }
            set { _psdTextBoxWorkaroundEnabled = value; }
        }

        public bool GetDefaultRichTextStyleFromLastChar
        {
            get { return LazyReadParameter(@"GetDefaultRichTextStyleFromLastChar", ref _getDefaultRichTextStyleFromLastChar); }
            set { _getDefaultRichTextStyleFromLastChar = value; }
        }

        public bool IdmlFixDescenderEnabled
        {
            get { return LazyReadParameter(@"IdmlFixDescenderEnabled", ref _idmlFixDescenderEnabled); }
            set { _idmlFixDescenderEnabled = value; }
        }

        public bool InterpretEmptyGraphicFrameAsImagePlaceholder
        {
            get { return LazyReadParameter(@"InterpretEmptyGraphicFrameAsImagePlaceholder", ref _interpretEmptyGraphicFrameAsImagePlaceholder); }
            set { _interpretEmptyGraphicFrameAsImagePlaceholder = value; }
        }

        public bool UseHiResDpiForPdfResize
        {
            get { return LazyReadParameter(@"UseHiResDpiForPdfResize", ref _useHiResDpiForPdfResize); }
            set { _useHiResDpiForPdfResize = value; }
        }

        /// <summary>
        /// Fills the caller's backing field through ref on the first call and returns the cached
        /// value after that. Missing setting: defaultValue. Parsable text: "True"/"false" in any
        /// letter case. Unparsable text: false, even when defaultValue is true, because
        /// bool.TryParse overwrites value on failure; for example "1" gives false.
        /// </summary>
        private bool LazyReadParameter(string name, ref bool? currentValue, bool defaultValue = false)
        {
            if (!currentValue.HasValue)
            {
                string param = GetParameter(name);
                bool value = defaultValue;
                if (param != null)
                {
                    bool.TryParse(param, out value);
                }

                currentValue = value;
            }

            return currentValue.Value;
        }

        public SepiaAlgorithm SepiaAlgorithm
        {
            get
            {
                // Parsed once and cached, like the other nullable settings.
                if (!_sepiaAlgorithm.HasValue)
                {
                    var sepiaAlgorithmStr = GetParameter("SepiaAlgorithm");
                    // GIMP_FINITE applies only when the setting is missing. Unparsable text leaves
                    // Enum.TryParse's failure result, default(SepiaAlgorithm). This overload
                    // compares names case-sensitively and also accepts numeric strings such as
                    // "7", even when no member has that value.
                    var sepiaAlgorithm = SepiaAlgorithm.GIMP_FINITE;
                    if (sepiaAlgorithmStr != null)
                    {
                        Enum.TryParse(sepiaAlgorithmStr, out sepiaAlgorithm);
                    }

                    _sepiaAlgorithm = sepiaAlgorithm;
                }

                return _sepiaAlgorithm.Value;
            }
            set { _sepiaAlgorithm = value; }
        }

        public bool UseAnisotropic9ResizeMode
        {
            get
            {
                // Same logic as LazyReadParameter with a false default, written out inline.
                if (!_useAnisotropic9ResizeMode.HasValue)
                {
                    string param = GetParameter("UseAnisotropic9ResizeMode");
                    bool value = false;
                    if (param != null)
                    {
                        bool.TryParse(param, out value);
                    }

                    _useAnisotropic9ResizeMode = value;
                }

                return _useAnisotropic9ResizeMode.Value;
            }
            set { _useAnisotropic9ResizeMode = value; }
        }

        public string TempDirectory
        {
            get
            {
                // GetAbsolutePath is called even when TempDirectory is not configured. A null,
                // empty or whitespace-only result falls back to the system temp path. The Trim is
                // used only for the test, so a non-blank path is returned as it came back.
                string result = _applicationEnvironment.GetAbsolutePath(GetParameter("TempDirectory"));
                if (string.IsNullOrEmpty(result?.Trim()))
                {
                    result = System.IO.Path.GetTempPath();
                }

                return result;
            }
        }

        /// <summary>
        /// Same default directory as the three color profile file properties.
        /// </summary>
        public string ColorProfilesDirectory
        {
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("ColorProfilesDirectory") ?? "~/Resources/ColorProfiles"); }
        }

        public string FontDirectory
        {
            // Falls back to ~/Fonts when FontDirectory is not set, then resolves it to an absolute
            // path on every get.
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("FontDirectory") ?? @"~/Fonts"); }
        }

        public List<ConverterElement> Converters
        {
            get
            {
                // A new list is built on each get, so the caller never receives null: a null from
                // the reader yields an empty list.
                var list = new List<ConverterElement>();
                var converters = _configurationReader.GetConvertersConfiguration();
                if (converters != null)
                {
                    list.AddRange(converters);
                }

                return list;
            }
        }

        public bool PdfHiResRasterizeVectorLayers
        {
            get
            {
                // Cached after the first read; a missing setting gives false, and unparsable text
                // also gives false.
                if (!_pdfHiResRasterizeVectorLayers.HasValue)
                {
                    string pdfHiResRasterize = GetParameter("PdfHiResRasterizeVectorLayers");
                    bool value = false;
                    if (pdfHiResRasterize != null)
                    {
                        bool.TryParse(pdfHiResRasterize, out value);
                    }

                    _pdfHiResRasterizeVectorLayers = value;
                }

                return _pdfHiResRasterizeVectorLayers.Value;
            }
            set { _pdfHiResRasterizeVectorLayers = value; }
        }

        public bool IgnoreInDesignMissingLinks
        {
            get
            {
                if (!_ignoreInDesignMissingLinks.HasValue)
                {
                    string param = GetParameter("IgnoreInDesignMissingLinks");
                    // Defaults to true. Here an empty string counts as missing and keeps true,
                    // while other unparsable text becomes false through bool.TryParse.
                    bool value = true;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _ignoreInDesignMissingLinks = value;
                }

                return _ignoreInDesignMissingLinks.Value;
            }

            set { _ignoreInDesignMissingLinks = value; }
        }

        public string StaticStoragePath
        {
            // There is no default directory, so an unset StaticStoragePath reaches GetAbsolutePath
            // as null.
            get { return _applicationEnvironment.GetAbsolutePath(GetParameter("StaticStoragePath")); }
        }

        public string SubstitutionFontPostScriptName
        {
            get
            {
                // The cache test is null, so a missing setting is looked up again on every get,
                // and assigning null forces a fresh read.
                if (_substitutionFontPostScriptName != null)
                    return _substitutionFontPostScriptName;

                _substitutionFontPostScriptName = GetParameter("SubstitutionFontPostScriptName");
                return _substitutionFontPostScriptName;
            }
            set { _substitutionFontPostScriptName = value; }
        }

        public BlendMode DefaultColorOverlayBlendMode
        {
            get
            {
                if (!_defaultColorOverlayBlendMode.HasValue)
                {
                    string blendModeStr = GetParameter("DefaultColorOverlayBlendMode");
                    BlendMode result = BlendMode.BlendOverlay;
                    // The reset is needed because Enum.TryParse overwrites result with
                    // default(BlendMode) on failure. With it, both a missing setting and
                    // unrecognised text end as BlendOverlay.
                    if (blendModeStr != null && !Enum.TryParse(blendModeStr, out result))
                    {
                        result = BlendMode.BlendOverlay;
                    }

                    _defaultColorOverlayBlendMode = result;
                }

                return _defaultColorOverlayBlendMode.Value;
            }
            set { _defaultColorOverlayBlendMode = value; }
        }

        public bool UseInDesignLockedState
        {
            get
            {
                if (!_useInDesignLockedState.HasValue)
                {
                    string param = GetParameter("UseInDesignLockedState");
                    // Defaults to true. Empty text keeps true, and unparsable text becomes false.
                    bool value = true;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _useInDesignLockedState = value;
                }

                return _useInDesignLockedState.Value;
            }
            set { _useInDesignLockedState = value; }
        }

        public bool UseInDesignVisibleState
        {
            get
            {
                if (!_useInDesignVisibleState.HasValue)
                {
                    string param = GetParameter("UseInDesignVisibleState");
                    // Same rule as UseInDesignLockedState: true unless the setting holds text that
                    // does not parse as true.
                    bool value = true;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _useInDesignVisibleState = value;
                }

                return _useInDesignVisibleState.Value;
            }
            set { _useInDesignVisibleState = value; }
        }

        public bool UseInDesignPageAsPrintArea
        {
            get
            {
                if (!_useInDesignPageAsPrintArea.HasValue)
                {
                    string param = GetParameter("UseInDesignPageAsPrintArea");
                    // Defaults to false. Empty text is treated as missing.
                    bool value = false;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _useInDesignPageAsPrintArea = value;
                }

                return _useInDesignPageAsPrintArea.Value;
            }
            set { _useInDesignPageAsPrintArea = value; }
        }

        public bool LegacyIdmlBleedParsingEnabled
        {
            get
            {
                if (!_legacyIdmlBleedParsingEnabled.HasValue)
                {
                    string param = GetParameter("LegacyIdmlBleedParsingEnabled");
                    // Defaults to false. Empty text is treated as missing.
                    bool value = false;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _legacyIdmlBleedParsingEnabled = value;
                }

                return _legacyIdmlBleedParsingEnabled.Value;
            }
            set { _legacyIdmlBleedParsingEnabled = value; }
        }

        public bool FlattenGroups
        {
            get
            {
                if (!_flattenGroups.HasValue)
                {
                    string param = GetParameter("FlattenGroups");
                    // Defaults to true. Empty text keeps true, and unparsable text such as "no"
                    // gives false.
                    bool value = true;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _flattenGroups = value;
                }

                return _flattenGroups.Value;
            }
            set { _flattenGroups = value; }
        }
        public float? GlobalWrappingMargin
        {
            get
            {
                // The Lazy is created on the first get and parses with the invariant culture.
                // Because there is no setter, this value can only come from the configuration.
                if (_globalWrappingMargin == null)
                    _globalWrappingMargin = new Lazy<float?>(() => TryParseFloat(GetParameter(@"GlobalWrappingMargin")));
                return _globalWrappingMargin.Value;
            }
        }

        public bool LegacyTextEngineEnabled
        {
            get
            {
                if (!_legacyTextEngineEnabled.HasValue)
                {
                    string param = GetParameter("LegacyTextEngineEnabled");
                    // Defaults to false; empty or unparsable text also gives false.
                    bool value = false;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _legacyTextEngineEnabled = value;
                }

                return _legacyTextEngineEnabled.Value;
            }
            set { _legacyTextEngineEnabled = value; }
        }

        public bool ForceLegacyTextRendering
        {
            get
            {
                if (!_forceLegacyTextRendering.HasValue)
                {
                    string param = GetParameter("ForceLegacyTextRendering");
                    // Defaults to false; empty or unparsable text also gives false.
                    bool value = false;
                    if (!string.IsNullOrEmpty(param))
                    {
                        bool.TryParse(param, out value);
                    }

                    _forceLegacyTextRendering = value;
                }

                return _forceLegacyTextRendering.Value;
            }
            set { _forceLegacyTextRendering = value; }
        }

        public string PreferredFallbackFonts
        {
            // Caches only non-null values, so an unset PreferredFallbackFonts is read from the
            // reader again on every get.
            get { return _preferredFallbackFonts ?? (_preferredFallbackFonts = GetParameter(@"PreferredFallbackFonts")); }
            set { _preferredFallbackFonts = value; }
        }

        /// <summary>
        /// Runs once at application start. The injector factory is assigned first, before the Web
        /// API callback and the Json settings in this method refer to Injector.Instance.
        /// </summary>
        public static void Setup(
            bool enableCors = false,
            IEnumerable<Assembly> controllerAssemblies = null,
            TypeRegistrationOrderedDict additionalBindings = null,
            bool enableMappingAttributeRoutes = true)
        {
            // Stores a delegate, so DefaultInjectorFactory.Create runs only when the factory is
            // invoked, not here.
            Injector.CurrentFactory = new Injector.Factory(() => DefaultInjectorFactory.Create(null, controllerAssemblies, additionalBindings));

            GlobalConfiguration.Configure(
                webApiConfigurtion =>
                {
                    // CORS is switched on before routes are registered, and only when the caller
                    // asks for it.
                    if (enableCors)
                    {
                        webApiConfigurtion.EnableCors();
                    }

                    // Registers routes and controllers with the shared container. Attribute route
                    // mapping is controlled by enableMappingAttributeRoutes.
                    WebApiConfig.Register(webApiConfigurtion, Injector.Instance, enableMappingAttributeRoutes);
                    // Sets the resolver after registration, so Web API takes controllers and
                    // services from the same Autofac container.
                    webApiConfigurtion.DependencyResolver = new AutofacWebApiDependencyResolver(Injector.Instance);
                });

            // configure Newtonsoft.Json settings to serialize/deserialize model objects
            JsonConvert.DefaultSettings = () => DefaultJsonSettings.Get(Injector.Instance.Resolve<IConfiguration>());
        }

        /// <summary>
        /// Parsed once and clamped to the range 0 to 1. The setter stores its value without
        /// clamping.
        /// </summary>
        public float DefaultColorOverlayOpacity
        {
            get
            {
                if (_defaultColorOverlayOpacity.HasValue)
                    return _defaultColorOverlayOpacity.Value;

                // A missing or unparsable setting gives 0.8. The text must use '.' as the decimal
                // point, because TryParseFloat uses the invariant culture.
                _defaultColorOverlayOpacity = TryParseFloat(GetParameter("DefaultColorOverlayOpacity")) ?? 0.8f;
                // Clamps into the range 0 to 1: "1.5" becomes 1, "-0.2" becomes 0, and "0.35"
                // stays 0.35.
                _defaultColorOverlayOpacity = Math.Min(Math.Max(0, _defaultColorOverlayOpacity.Value), 1);
                return _defaultColorOverlayOpacity.Value;
            }
            set
            { _defaultColorOverlayOpacity = value; }
        }

        /// <summary>
        /// These three settings never come from the reader; each stays false until code sets it.
        /// </summary>
        public bool DefaultPlaceholderCoverModeEnabled { get; set; }

        public bool RasterizeVectorInSmartFrame { get; set; }
        
        public bool LoadFontListAsPostScriptNames { get; set; }

        /// <summary>
        /// Returns null for null, empty or unparsable text. Thousands separators and surrounding
        /// whitespace are accepted, and the culture is fixed so that results do not depend on the
        /// server's locale.
        /// </summary>
        private static float? TryParseFloat(string str)
        {
            if (!float.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out var resultF))
                return null;

            return resultF;
        }

        public long RenderingMemoryStreamMaxSize
        {
            get
            {
                if (_renderingMemoryStreamMaxSize.HasValue)
                    return _renderingMemoryStreamMaxSize.Value;

                // Uses long.TryParse with default styles, so only a plain integer byte count is
                // accepted. Text such as "200MB", or a value beyond the range of long, falls back
                // to 209715200, which is 200 × 1024 × 1024.
                _renderingMemoryStreamMaxSize = long.TryParse(GetParameter("RenderingMemoryStreamMaxSize"), out var renderingMemoryStreamMaxSize)
                    ? renderingMemoryStreamMaxSize
                    : 209715200; // 200MB by default
                
                return _renderingMemoryStreamMaxSize.Value;
            }
            set { _renderingMemoryStreamMaxSize = value; }
        }
        
        /// <summary>
        /// Read once and cached. There is no setter, so only the configuration can change it.
        /// </summary>
        public PdfTextOutputMode PdfTextOutputMode
        {
            get
            {
                if (_pdfTextOutputMode.HasValue)
                    return _pdfTextOutputMode.Value;

                // VectorPath is the fallback when the value is missing or unrecognised.
                _pdfTextOutputMode = EnumParser.TryParse<PdfTextOutputMode>(
                    GetParameter("PdfTextOutputMode"),
                    PdfTextOutputMode.VectorPath);
                
                return _pdfTextOutputMode.Value;
            }
        }

        public bool LegacyBlackAndWhiteEffectEnabled
        {
            // Defaults to false through LazyReadParameter, and there is no setter to override it.
            get { return LazyReadParameter(@"LegacyBlackAndWhiteEffectEnabled", ref _legacyBlackAndWhiteEffectEnabled); }
        }
    }
}
