using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;

namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Settings for the whole application: profiles, paths, fonts and import and render switches.
    /// </summary>
    public interface IConfiguration
    {
        string GrayscaleColorProfileFileName { get; }

        string RgbColorProfileFileName { get; }
        
        string CmykColorProfileFileName { get; }

        /// <summary>
        /// Whether images may be downloaded into the local cache.
        /// </summary>
        bool AllowDownloadImageToCache { get; }

        string TempDirectory { get; }

        string ColorProfilesDirectory { get; }

        string FontDirectory { get; }

        bool FontSubstitutionEnabled { get; }

        bool NotFoundGlyphRemovalEnabled { get; }

        bool LoadFontListAsPostScriptNames { get; }

        /// <summary>
        /// Specifies whether the Configuration has Pdf Rendering Device profile implicitly ON.
        /// </summary>
        bool PdfRenderDeviceProfileEnabled { get; }

        /// <summary>
        /// Specifies whether the Configuration has Pdf Rendering Keep original colors parameter implicitly ON.
        /// </summary>
        bool PdfRenderKeepOriginalColors { get; }

        /// <summary>
        /// Turns on special handling for PSD text boxes.
        /// </summary>
        bool PsdTextBoxWorkaroundEnabled { get; }

        bool GetDefaultRichTextStyleFromLastChar { get; }

        List<ConverterElement> Converters { get; }

        /// <summary>
        /// Whether vector layers are rasterized in hi-res PDF output.
        /// </summary>
        bool PdfHiResRasterizeVectorLayers { get; }

        string StaticStoragePath { get; }

        /// <summary>
        /// Specifies the post-script name to substitute LessPrivilegedPDF font.
        /// This parameter is used to convert PDF file, it does not affect the AdvancedDrawing rendering.
        /// </summary>
        string SubstitutionFontPostScriptName { get; }

        /// <summary>
        /// Specifies the code for the algorithm to use when creating Sepia preview for an image.
        /// </summary>
        SepiaAlgorithm SepiaAlgorithm { get; }

        bool UseAnisotropic9ResizeMode { get; }

        bool DefaultPlaceholderCoverModeEnabled { get; }

        /// <summary>
        /// Global default for rasterizing vector content placed in a smart frame.
        /// </summary>
        bool RasterizeVectorInSmartFrame { get; }

        BlendMode DefaultColorOverlayBlendMode { get; }

        /// <summary>
        /// Opacity for colour overlays that do not set their own.
        /// </summary>
        float DefaultColorOverlayOpacity { get; }

        /// <summary>
        /// When true, InDesign links whose target is missing do not stop the import.
        /// </summary>
        bool IgnoreInDesignMissingLinks { get; }

        bool UseInDesignLockedState { get; }

        bool UseInDesignVisibleState { get; }

        /// <summary>
        /// When true, the InDesign page bounds become the print area.
        /// </summary>
        bool UseInDesignPageAsPrintArea { get; }

        /// <summary>
        /// If true, will read bleed and bleed offsets from idml designmap.  
        /// Otherwise, will parse it from a spread item using a height offset and a complex path offset. 
        /// </summary>
        bool LegacyIdmlBleedParsingEnabled { get; }

        bool IdmlFixDescenderEnabled { get; }

        bool FlattenGroups { get; }

        /// <summary>
        /// Null means no global margin, so each item keeps its own.
        /// </summary>
        float? GlobalWrappingMargin { get; }

        bool LegacyTextEngineEnabled { get; }

        bool ForceLegacyTextRendering { get; }

        string PreferredFallbackFonts { get; }
        /// <summary>
        /// Limit for a rendering memory stream; larger output needs another storage.
        /// </summary>
        long RenderingMemoryStreamMaxSize { get; }

        bool UseHiResDpiForPdfResize { get; }

        PdfTextOutputMode PdfTextOutputMode { get; }

        bool LegacyBlackAndWhiteEffectEnabled { get; }

        /// <summary>
        /// When true, an empty InDesign graphic frame is imported as an image placeholder.
        /// </summary>
        bool InterpretEmptyGraphicFrameAsImagePlaceholder { get; }
    }
}
