using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Color = Dalrivex.GraphicsMill.Color;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;
using BlendMode = Dalrivex.DesignAtoms.Model.BlendMode;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using ResizeMode = Dalrivex.GraphicsMill.Transforms.ResizeMode;
using Size = System.Drawing.Size;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// What a thumbnail is made of: a source image in the file cache or a template file, the target
    /// size and format, effects and overlay. The thumbnail id is built from all of them, so equal
    /// options find the thumbnail already in the cache.
    /// </summary>
    public class ResizeOptions : IResizeOptions
    {
        /// <summary>
        /// Vector sources are read at 72 dpi, or at the high resolution the resizer upscales to
        /// when the effect needs it.
        /// </summary>
        private const float DefaultDpi = 72f;
        private const float HiresDpi = 300f;

        private readonly IFileCache _fileCache;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly FileInfo _sourceFile;
        private readonly string _resultName;

        /// <summary>
        /// A thumbnail of a file-cache source. The resizer converts every thumbnail to the
        /// destination of its colour settings, so without settings (a preview or not) those of
        /// colour management's previews apply.
        /// </summary>
        public ResizeOptions(IConfiguration configuration, IFileCache fileCache, ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader, string sourceImageId, Size size,
            IColorManagement colorManagement, IRenderingColorSettings colorSettings = null,
            bool squared = false, bool keepProportions = true, ImageEffect effect = ImageEffect.None,
            List<BaseImageEffect> effects = null, bool isChrome = false, Color overlayColor = null,
            BlendMode? overlayBlendMode = null, float? overlayOpacity = null, int pageIndex = 0, bool alphaMask = false,
            Color colorizeColor = null, FileFormat? targetFileFormat = null, bool shouldUpscale = false,
            float? rectWidth = null, float? rectHeight = null, bool preview = false)
        {
            _fileCache = fileCache;
            _imageParamsReader = imageParamsReader;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            SourceImageId = sourceImageId;
            Size = size;
            ColorSettings = colorSettings ?? colorManagement?.DefaultPreviewColorSettings;
            ResizeMode = squared ? ResizeMode.Fill : keepProportions ? ResizeMode.Fit : ResizeMode.Resize;
            Effect = effect;
            Effects = effects ?? new List<BaseImageEffect>();
            RemoveColorProfile = isChrome;
            OverlayColor = overlayColor;
            OverlayBlendMode = overlayBlendMode;
            OverlayOpacity = overlayOpacity;
            PageIndex = pageIndex;
            AlphaMask = alphaMask;
            ColorizeColor = colorizeColor;
            FileFormat = targetFileFormat ?? FileFormat.Png;
            Dpi = shouldUpscale ? HiresDpi : DefaultDpi;
            RectWidth = rectWidth;
            RectHeight = rectHeight;
            PixelFormat = GetPixelFormat(colorManagement, FileFormat);
        }

        /// <summary>
        /// A thumbnail of a template file; the caller names the result.
        /// </summary>
        public ResizeOptions(IConfiguration configuration, ISourceImageParamsReader imageParamsReader, FileInfo template, Size size,
            string resultFileName, IColorManagement colorManagement)
        {
            _imageParamsReader = imageParamsReader;
            _sourceFile = template;
            _resultName = resultFileName;
            SourceImageId = template.Name;
            Size = size;
            ColorSettings = colorManagement?.DefaultPreviewColorSettings;
            ResizeMode = ResizeMode.Fit;
            Effect = ImageEffect.None;
            Effects = new List<BaseImageEffect>();
            FileFormat = FileFormat.Png;
            Dpi = DefaultDpi;
            PixelFormat = GetPixelFormat(colorManagement, FileFormat);
        }

        public string SourceImageId { get; }

        public IRenderingColorSettings ColorSettings { get; }

        public Size Size { get; }

        public FileFormat FileFormat { get; }

        public PixelFormat PixelFormat { get; }

        public ResizeMode ResizeMode { get; }

        public ImageEffect Effect { get; }

        public List<BaseImageEffect> Effects { get; }

        public bool RemoveColorProfile { get; }

        public Color OverlayColor { get; }

        public BlendMode? OverlayBlendMode { get; }

        public float? OverlayOpacity { get; }

        public float Dpi { get; }

        public int PageIndex { get; }

        public bool AlphaMask { get; }

        public Color ColorizeColor { get; }

        public float? RectWidth { get; }

        public float? RectHeight { get; }

        /// <summary>
        /// The result name given for a template, else the source id with the size and a hash of
        /// every option, with the extension of the target format.
        /// </summary>
        public string ThumbnailId
        {
            get
            {
                var extension = "." + ImageUtils.GetImageExtension(FileFormat);
                if (_resultName != null)
                    return _resultName + extension;

                var key = string.Join("|", new object[]
                {
                    SourceImageId, Size.Width, Size.Height, FileFormat, PixelFormat, ResizeMode, Effect,
                    string.Join(",", Effects.Select(DescribeEffect)), RemoveColorProfile,
                    OverlayColor?.ToString(), OverlayBlendMode, OverlayOpacity, Dpi, PageIndex, AlphaMask,
                    ColorizeColor?.ToString(), RectWidth, RectHeight,
                    ColorSettings?.SourceProfiles?.Rgb?.Description, ColorSettings?.SourceProfiles?.Cmyk?.Description,
                    ColorSettings?.SourceProfiles?.Grayscale?.Description, ColorSettings?.DestinationProfile?.Description,
                    ColorSettings?.TargetDeviceProfile?.Description
                }.Select(value => System.Convert.ToString(value, CultureInfo.InvariantCulture)));

                return $"{Path.GetFileNameWithoutExtension(SourceImageId)}[{Size.Width}x{Size.Height}_{Md5Utils.ComputeStringId(key)}]{extension}";
            }
        }

        public Stream GetSourceImageReadStream()
        {
            return _sourceFile != null
                ? (Stream)_sourceFile.OpenRead()
                : _fileCache.GetReadStream(SourceImageId);
        }

        public FileFormat GetSourceImageFileFormat()
        {
            return _sourceFile != null
                ? _imageParamsReader.GetSourceImageParams(_sourceFile, PageIndex).FileFormat
                : _fileCacheImageParamsReader.GetSourceImageParams(SourceImageId, PageIndex).FileFormat;
        }

        /// <summary>
        /// Readers that need a file get the template itself, or a copy of the cached source in the
        /// temporary folder.
        /// </summary>
        public string GetSourceImageFilePath()
        {
            if (_sourceFile != null)
                return _sourceFile.FullName;

            var path = Path.Combine(Path.GetTempPath(), SourceImageId);
            if (!File.Exists(path))
            {
                using (var source = _fileCache.GetReadStream(SourceImageId))
                using (var target = File.Create(path))
                {
                    source.CopyTo(target);
                }
            }

            return path;
        }

        private static PixelFormat GetPixelFormat(IColorManagement colorManagement, FileFormat fileFormat)
        {
            // Formats that cannot store transparency get a format without alpha.
            var withAlpha = fileFormat != FileFormat.Jpeg && fileFormat != FileFormat.Bmp;
            return colorManagement.GetPixelFormat(ColorSpace.Rgb, withAlpha);
        }

        private static string DescribeEffect(BaseImageEffect effect)
        {
            switch (effect)
            {
                case ColorizeEffect colorize:
                    return $"colorize:{colorize.Color}:{colorize.DestinationPixelFormat}";
                case FiltersEffect filters:
                    return $"filters:{filters.Brightness}:{filters.Contrast}:{filters.Hue}:{filters.Saturation}:{filters.Grayscale}:{filters.Sepia}:{filters.SepiaAlgorithm}";
                default:
                    return effect?.GetType().Name;
            }
        }
    }
}
