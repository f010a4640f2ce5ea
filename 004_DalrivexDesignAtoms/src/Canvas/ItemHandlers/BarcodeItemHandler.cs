/*
 * Turns a barcode item into a cached image file and hands that file to the base content-rendering
 * path. The three render entry points (GetImageStreamAsync, DrawContent and GetImageCombiner)
 * build a cache key from the item's content, format, color, options and, for Databar, resolution.
 * They call Encode only when that file is missing. Encode writes a PDF through ImbHelper for IMB,
 * a PNG through ZintNet for Databar, or an SVG through ZXing for every other format. SVG files are
 * read back through the SVG reader factory as vector content, and other files go to the base
 * class. CreateStubTextImage separately builds a pinned PNG of overlaid text in the barcode's
 * proportions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.IMB;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Color = Dalrivex.GraphicsMill.Color;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using MathUtils = Dalrivex.DesignAtoms.Model.Math.Utils;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using PointF = System.Drawing.PointF;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Content handler for BarcodeItem. It generates its image on demand instead of loading an
    /// uploaded file, and it reports through IPipelineExtender that it can add its own pipeline
    /// elements.
    /// </summary>
    public class BarcodeItemHandler : ContentItemHandler, IPipelineExtender
    {
        /// <summary>
        /// Used twice in the SVG: as the profile name inside the icc-color() fill and as the name
        /// and href of the color-profile element that AppendColorProfile inserts.
        /// </summary>
        public const string BarcodeSvgCmykProfileName = "cmykprofile";
        /// <summary>
        /// Static, so it is shared by every handler instance and serializes all ZintNet use across
        /// threads.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Fallback IMB content used by GetContent and by GetEmptyImbBarcodeSize, so an empty item
        /// and the measured empty size describe the same symbol.
        /// </summary>
        private const string _imbDefaultValue = "00000000000000000000";
        /// <summary>
        /// Margin passed to ImbHelper both when encoding and when measuring, which keeps the PDF
        /// and the reported size consistent.
        /// </summary>
        private const float _imbDefaultMargin = 5f;

        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ImbHelper _imbHelper;
        private readonly ISvgReaderFactory _svgReaderFactory;
        private readonly IColorPreviewService _colorPreviewService;

        #region Constructors

        public BarcodeItemHandler(
            IConfiguration configuration,
            IFileCache fileCache,
            IColorManagement colorManagement,
            IFontService fontService,
            ILogger ccLogger,
            BarcodeItem item,
            IItemHandlerFactory itemHandlerFactory,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            ISvgReaderFactory svgReaderFactory,
            IGmColorConverter gmColorConverter,
            IColorPreviewService colorPreviewService)
            : base(configuration, fileCache, colorManagement, ccLogger, itemHandlerFactory, fontService, svgReaderFactory, gmColorConverter, item, item.SourceRectangle)
        {
            _imbHelper = new ImbHelper();
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _svgReaderFactory = svgReaderFactory;
            _colorPreviewService = colorPreviewService;
        }

        #endregion Constructors

        #region Properties

        public string StubTextImageFileId { set; get; }

        public string ErrorTextImageFileId { set; get; }

        /// <summary>
        /// Cleared at the start of every Encode call and set from the exception message when
        /// encoding fails.
        /// </summary>
        public string ErrorMessage { get; set; }

        public BarcodeItem Item => base.Item as BarcodeItem;

        #endregion Properties

        #region Overrids

        /// <summary>
        /// The object id is the 72 dpi, RGB-variant cache key, so it changes whenever any hashed
        /// property of the barcode changes.
        /// </summary>
        protected override string GetObjectId()
        {
            return GetEncodedFileId(72f, true);
        }

        /// <summary>
        /// Always true because the image is generated on demand and is never fetched from
        /// elsewhere.
        /// </summary>
        protected override Task<bool> IsImageAvailableAsync() => Task.FromResult(true);

        /// <summary>
        /// isPreview is passed as the RGB flag, so preview and print renders get separate cache
        /// files. dpi only changes the key for Databar.
        /// </summary>
        protected override async Task<Stream> GetImageStreamAsync(float dpi, bool isPreview, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings)
        {
            var fileId = GetEncodedFileId(dpi, isPreview);

            if (!_fileCache.FileExists(fileId))
            {
                Encode(dpi, profilesProvider, colorSettings, isPreview);
            }

            return _fileCache.GetReadStream(fileId, false);
        }

        /// <summary>
        /// Same ensure-then-delegate pattern as GetImageStreamAsync, with the graphics' horizontal
        /// resolution as the encoding dpi.
        /// </summary>
        protected override void DrawContent(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams, IRenderingColorSettings colorSettings, 
            IColorProfilesProvider profilesProvider, 
            bool rasterizeVectorLayers, 
            Configuration.RenderingConfig.CompressionType? pdfCompression, 
            bool isPreview, 
            bool isSingleColorTargetContainer, 
            bool isPdfRenderDeviceProfileEnabled, 
            ImageEffect effect
        )
        {

            if (!_fileCache.FileExists(GetEncodedFileId(graphics.DpiX, isPreview)))
            {
                Encode(graphics.DpiX, profilesProvider, colorSettings, isPreview);
            }

            base.DrawContent(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, pdfCompression, isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled, effect);
        }

        /// <summary>
        /// Non-SVG files (IMB PDF, Databar PNG) go to the base implementation. SVG is loaded as a
        /// vector graphics container so it keeps its vector form when drawn.
        /// </summary>
        internal override ContentDrawObject CreateContentDrawObject(
           Stream stream,
           float dpi,
           IRenderingColorSettings colorSettings,
           PixelFormat destinationPixelFormat,
           bool reuseEnabled,
           bool isPdfRenderDeviceProfileEnabled)
        {
            var format = ImageReader.RecognizeFormat(stream);
            if (format != FileFormat.Svg)
            {
                return base.CreateContentDrawObject(stream, dpi, colorSettings, destinationPixelFormat, reuseEnabled, isPdfRenderDeviceProfileEnabled);
            }

            using (var fontRegistry = _fontService.GetFontRegistry())
            {
                using (var content = _svgReaderFactory.Create(stream, fontRegistry, dpi))
                {
                    var graphicsContainer = content.GetContent();

                    // When the SVG carries no embedded profile, the destination profile from the
                    // color settings is assumed as its source profile.
                    var sourceImageParams = new ColorManagement.ColorManagement.ImageParams(
                        PixelFormatConverter.ToModel(content.PixelFormat),
                        content.ColorProfile ?? colorSettings.DestinationProfile );

                    return new VectorContentDrawObject(graphicsContainer, false, false, sourceImageParams);
                }
            }
        }

        /// <summary>
        /// For SVG, adds a rasterising element sized to destSize. The reader and font registry are
        /// handed to disposables instead of being disposed here because the pipeline uses them
        /// later, and the reader itself is returned as the source image params.
        /// </summary>
        protected override IImageParams AddVectorImageToPipeline(
            Pipeline pipeline,
            Stream stream, 
            float destDpi,
            Size destSize,
            bool isPreview,
            bool isSingleColorTargetContainer,
            IList<IDisposable> disposables)
        {
            var format = ImageReader.RecognizeFormat(stream);
            if (format != FileFormat.Svg)
            {
                return base.AddVectorImageToPipeline(pipeline, stream, destDpi, destSize, isPreview, isSingleColorTargetContainer, disposables);
            }

            float scale;

            var fontRegistry = _fontService.GetFontRegistry();

            // Saved so the second reader can start from the same point after the first reader has
            // consumed the stream.
            var startPosition = stream.Position;
            using (var content = _svgReaderFactory.Create(stream, fontRegistry, destDpi))
            {
                // A first reader measures the natural size to find the scale, and the second
                // reader is created at dpi times scale so that vector content is rasterised at the
                // final resolution. Stream position is reset between the two reads.
                scale = ImageResizer.CalculateScale(content.Size, destSize);
            }
            stream.Position = startPosition;

            // Only pure (label-less) barcodes take the explicit Resize path. All others rely on
            // the reader already rendering at the scaled dpi.
            var scaleWorkaroundRequired = IsScaleWorkaroundRequired();

            var reader = _svgReaderFactory.Create(stream, fontRegistry, destDpi * scale);
            disposables.Add(reader);
            disposables.Add(fontRegistry);

            // skipScale is the inverse of the workaround flag: normally the container is not
            // rescaled because the scaled dpi already gives the target size. In workaround mode it
            // is scaled and then resized again below.
            pipeline.Add(ImageResizer.GraphicsContainerToPipelineElement(
                _colorManagement, 
                reader.GetContent(), 
                destSize, 
                ResizeMode.FitSize,
                skipScale: !scaleWorkaroundRequired));

            if (scaleWorkaroundRequired)
            {
                // Final resize to exactly destSize with triangle interpolation, appended only in
                // workaround mode.
                pipeline.Add(new Resize(destSize.Width, destSize.Height, ResizeInterpolationMode.Triangle));
            }

            return reader;
        }

        /// <summary>
        /// True only when PureBarcode is explicitly true. Null options or an unset PureBarcode give
        /// false.
        /// </summary>
        private bool IsScaleWorkaroundRequired()
        {
            if (Item.BarcodeOptions?.PureBarcode != null && Item.BarcodeOptions.PureBarcode.Value)
            {
                return true;
            }
            
            return false;
        }

        public bool CanExtendPipeline => true;

        /// <summary>
        /// Ensures the cache file exists at the destination resolution before the base combiner
        /// reads it.
        /// </summary>
        protected internal override Transform GetImageCombiner(IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, float scale, IEnumerable<IDisposable> deps, ScaleAlpha alpha, Dalrivex.DesignAtoms.Model.Math.PointF offset, bool isPreview, bool isSingleColorTargetContainer = false)
        {
            if (!_fileCache.FileExists(GetEncodedFileId(destImageParams.DpiX, isPreview)))
            {
                Encode(destImageParams.DpiX, profilesProvider, colorSettings, isPreview);
            }
            return base.GetImageCombiner(destImageParams, colorSettings, profilesProvider, scale, deps, alpha, offset, isPreview, isSingleColorTargetContainer);
        }

        #endregion Overrids

        public override ItemHandlerData GetItemHandlerData()
        {
            return new BarcodeHandlerData(this);
        }

        public override string GetItemHandlerDataType()
        {
            return nameof(BarcodeHandlerData);
        }

        /// <summary>
        /// Builds the cache hash by concatenating bytes: content (null is hashed like ""), format,
        /// the color's hash code and the RGB flag. Each option is appended only when it is set.
        /// dpi, Width and Height are included only for Databar, because only the Databar PNG
        /// depends on pixel resolution and item size. The SVG and PDF outputs are
        /// resolution-independent.
        /// </summary>
        internal string GetMD5(float dpi, bool useRgbColorSpace)
        {
            var separatedByteArray = new List<byte>();

            separatedByteArray.AddRange(Encoding.UTF8.GetBytes(Item.BarcodeContent ?? ""));
            separatedByteArray.AddRange(BitConverter.GetBytes((int)Item.BarcodeFormat));
            separatedByteArray.AddRange(BitConverter.GetBytes(Item.Color.GetHashCode()));
            separatedByteArray.AddRange(BitConverter.GetBytes(useRgbColorSpace));

            if (Item.BarcodeFormat == WritableBarcodeFormat.Databar)
            {
                separatedByteArray.AddRange(BitConverter.GetBytes(dpi));
                separatedByteArray.AddRange(BitConverter.GetBytes(Width));
                separatedByteArray.AddRange(BitConverter.GetBytes(Height));
            }

            // A labelled, non-square barcode has its SVG size derived from the item size, so that
            // size must be part of the key.
            var barcodeSize = GetSvgBarcodeSize();
            if (barcodeSize != null)
            {
                separatedByteArray.AddRange(BitConverter.GetBytes(barcodeSize.Value.Width));
                separatedByteArray.AddRange(BitConverter.GetBytes(barcodeSize.Value.Height));
            }

            var encodingOptions = Item.BarcodeOptions;
            if (encodingOptions != null)
            {
                if (encodingOptions.Width != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.Width.Value));
                }

                if (encodingOptions.Height != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.Height.Value));
                }

                if (encodingOptions.Margin != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.Margin.Value));
                }

                if (encodingOptions.PureBarcode != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.PureBarcode.Value));
                }

                if (encodingOptions.ErrorCorrection != null)
                {
                    separatedByteArray.AddRange(Encoding.UTF8.GetBytes(encodingOptions.ErrorCorrection));
                }

                if (encodingOptions.CharacterSet != null)
                {
                    separatedByteArray.AddRange(Encoding.UTF8.GetBytes(encodingOptions.CharacterSet));
                }

                if (encodingOptions.Pdf417Compact != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.Pdf417Compact.Value));
                }

                if (encodingOptions.Pdf417Compaction != null)
                {
                    separatedByteArray.AddRange(Encoding.UTF8.GetBytes(encodingOptions.Pdf417Compaction));
                }

                if (encodingOptions.Pdf417Dimensions != null)
                {
                    separatedByteArray.AddRange(Encoding.UTF8.GetBytes(encodingOptions.Pdf417Dimensions.ToString()));
                }

                if (encodingOptions.DisableEci != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.DisableEci.Value));
                }

                if (encodingOptions.Code128ForceCodesetB != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.Code128ForceCodesetB.Value));
                }

                if (encodingOptions.AztecLayers != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.AztecLayers.Value));
                }

                if (encodingOptions.QrVersion != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.QrVersion.Value));
                }

                if (encodingOptions.XDimension != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.XDimension.Value));
                }

                if (encodingOptions.DatabarExpandedSegments != null)
                {
                    separatedByteArray.AddRange(BitConverter.GetBytes(encodingOptions.DatabarExpandedSegments.Value));
                }
            }

            return Md5Utils.CalculateMD5(separatedByteArray.ToArray());
        }

        /// <summary>
        /// The extension follows the writer Encode will choose: pdf for IMB, png for Databar, svg
        /// otherwise, for example "bcd&lt;md5&gt;.svg".
        /// </summary>
        private string GetEncodedFileId(float dpi, bool useRgbColorSpace)
        {
            var isImb = Item.BarcodeFormat == WritableBarcodeFormat.Imb;
            var isDatabar = Item.BarcodeFormat == WritableBarcodeFormat.Databar;
            var fileExtension = isImb ? "pdf" : (isDatabar ? "png" : "svg");

            return $"bcd{GetMD5(dpi, useRgbColorSpace)}.{fileExtension}";
        }

        /// <summary>
        /// Encodes the barcode in cached image.
        /// </summary>
        /// <title>Encode</title>
        /// <param name="dpi">Resolution of the barcode image.</param>
        /// <param name="useRgbColorSpace">Whether to use device RGB color space or to use correct colors</param>
        /// <returns>File identifier of the final image.</returns>
        public string Encode(float dpi, IColorProfilesProvider profilesProvider,
            IRenderingColorSettings colorSettings, bool useRgbColorSpace = false, bool updateSize = false)
        {
            // These format flags decide which writer runs. They must agree with the extension
            // chosen in GetEncodedFileId.
            var isImb = Item.BarcodeFormat == WritableBarcodeFormat.Imb;
            var isDatabar = Item.BarcodeFormat == WritableBarcodeFormat.Databar;

            var fileId = GetEncodedFileId(dpi, useRgbColorSpace);
            // Reset before the cache check, so a cached hit never reports an earlier failure.
            ErrorMessage = null;

            if (!_fileCache.FileExists(fileId))
            {
                var content = GetContent();

                // Print renders (the RGB flag false) ignore the caller's settings and use the
                // default preview settings. These settings drive the hex fallback in the SVG fill
                // and the Databar bar color.
                if (!useRgbColorSpace)
                {
                    colorSettings = _colorManagement.DefaultPreviewColorSettings;
                }

                try
                {
                    // The file cache owns the stream and calls back to fill it. Unlike stub text
                    // images, barcode files are written unpinned.
                    _fileCache.WriteToStream(fileId, stream =>
                    {
                        if (isImb)
                        {
                            WriteImbToStream(stream, content, profilesProvider);
                        }
                        else if (isDatabar)
                        {
                            WriteDatabarToStream(stream, content, dpi, profilesProvider, colorSettings);
                        }
                        else
                        {
                            WriteZXingToStream(stream, content, useRgbColorSpace, profilesProvider, colorSettings);
                        }
                    },
                    isPinned: false);
                }
                catch (global::System.Exception e)
                {
                    // The partly written file is removed so that the next FileExists check
                    // triggers a fresh encode. The inner exception's message is preferred because
                    // the ZintNet and cache layers may wrap the real cause. A null fileId is then
                    // returned.
                    _fileCache.RemoveFile(fileId);

                    ErrorMessage = e.InnerException?.Message ?? e.Message;
                    fileId = null;
                }
            }

            // Without updateSize only the file id is returned, and the item rectangle is left
            // unchanged.
            if (!updateSize)
            {
                return fileId;
            }

            // The larger truncated side of the current rectangle is the new width. For example,
            // 300.7 x 120 gives 300, so a non-square format becomes 300 x 120 and a square one
            // becomes 300 x 300.
            var maxDimension = Math.Max((int)Rectangle.Width, (int)Rectangle.Height);

            SizeF newSize;
            // IMB keeps the item's own Width:Height aspect, fitted into a maxDimension square.
            if (Item.BarcodeFormat == WritableBarcodeFormat.Imb)
            {
                newSize = MathUtils.GetFitSize(Width, Height, maxDimension, maxDimension).ToSize();
            }
            else if (Item.BarcodeFormat == WritableBarcodeFormat.Databar && fileId != null)
            {
                // Databar uses the real pixel size of the generated PNG. If encoding failed
                // (fileId null), Databar falls through to the generic 2.5:1 branch.
                var barcodeImageParams = _fileCacheImageParamsReader.GetSourceImageParams(fileId);
                newSize = MathUtils.GetFitSize(barcodeImageParams.Width, barcodeImageParams.Height, maxDimension, maxDimension).ToSize();
            }
            else
            {
                // all barcode should be either square or have size of 2,5:1
                if (!IsSquareBarcodeFormat(Item.BarcodeFormat))
                {
                    newSize = new SizeF(maxDimension, maxDimension / 2.5f);
                }
                else
                {
                    newSize = new SizeF(maxDimension, maxDimension);
                }
            }

            // A changed clone is assigned back instead of mutating Rectangle in place, so the
            // property setter runs.
            var newRect = Rectangle.Clone();

            newRect.Width = newSize.Width;
            newRect.Height = newSize.Height;
            Rectangle = newRect;

            return fileId;
        }

        private Dalrivex.DesignAtoms.Model.Color.RgbColor GetPreviewColor(IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider)
        {
            return _colorPreviewService.GetPreview(Item.Color, colorSettings, profilesProvider);
        }

        /// <summary>
        /// Generates the SVG with ZXing, then patches its text. The background style is removed and
        /// black fills are recoloured, and a color-profile element is added when the fill uses
        /// icc-color.
        /// </summary>
        private void WriteZXingToStream(Stream stream, string content, bool useRgbColorSpace, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings)
        {
            bool appendColorProfile;
            // appendColorProfile comes back true only when the fill references the CMYK profile by
            // name, which then requires the profile element in the SVG.
            var fillColor = GetSvgFillColor(useRgbColorSpace, profilesProvider, colorSettings, out appendColorProfile);

            var barcodeWriter = new ZXing.BarcodeWriterSvg
            {
                Format = ToZXingBarcodeFormat(Item.BarcodeFormat),
                Options = ToZXingEncodingOptions(Item.BarcodeOptions)
            };

            // Labelled linear barcodes override any width/height taken from the options with a
            // size that leaves room for the label.
            var barcodeSize = GetSvgBarcodeSize();
            if (barcodeSize != null)
            {
                barcodeWriter.Options.Width = barcodeSize.Value.Width;
                barcodeWriter.Options.Height = barcodeSize.Value.Height;
            }

            // Code 128 content that starts with a bracketed application identifier is encoded as
            // GS1.
            if (IsGS1Barcode128(Item.BarcodeFormat, content))
            {
                barcodeWriter.Options.GS1Format = true;
            }

            // Set after ToZXingEncodingOptions, so this replaces any CharacterSet copied from the
            // item options. Data Matrix is always forced to a square symbol.
            barcodeWriter.Options.Hints[ZXing.EncodeHintType.CHARACTER_SET] = "utf-8";
            barcodeWriter.Options.Hints[ZXing.EncodeHintType.DATA_MATRIX_SHAPE] = ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE;

            // The replacements match the exact text the writer emits. Removing the background
            // style leaves the background transparent, and every black fill becomes the computed
            // fill. If the emitted text differs, nothing is replaced.
            var svg = barcodeWriter.Write(content).Content
                .Replace("style=\"background-color:rgb(255,255,255);background-color:rgba(1);\"", "")
                .Replace("fill=\"rgb(0,0,0)\"", $"fill=\"{fillColor}\"");

            if (appendColorProfile)
            {
                svg = AppendColorProfile(svg);
            }

            // Disposing the StreamWriter flushes the text and also closes the cache stream it
            // wraps.
            using (var sw = new StreamWriter(stream))
            {
                sw.Write(svg);
            }
        }

        /// <summary>
        /// Splits the SVG at "&lt;svg" and at the first "&gt;" after it. The xlink namespace goes
        /// inside the opening tag, and the color-profile element goes right after it. For example,
        /// "&lt;svg width=\"9\"&gt;…" becomes "&lt;svg xmlns:xlink=…
        /// width=\"9\"&gt;&lt;color-profile …/&gt;…". The three parts are logged at trace level.
        /// </summary>
        private string AppendColorProfile(string svg)
        {
            var svgTag = "<svg";
            var svgTagStartIndex = svg.IndexOf(svgTag, StringComparison.InvariantCultureIgnoreCase);
            var svgTagEndIndex = svgTagStartIndex + svgTag.Length;
            var closingSvgTagIndex = svg.IndexOf(">", svgTagStartIndex, StringComparison.InvariantCultureIgnoreCase);

            var part0 = svg.Substring(0, svgTagEndIndex);
            var part1 = svg.Substring(svgTagEndIndex, closingSvgTagIndex+1 - svgTagEndIndex);
            var part2 = svg.Substring(closingSvgTagIndex + 1);

            _logger.TraceExt("AppendColorProfile part0: \n\r" + part0);
            _logger.TraceExt("AppendColorProfile part1: \n\r" + part1);
            _logger.TraceExt("AppendColorProfile part2: \n\r" + part2);

            var namespaceRes = " xmlns:xlink=\"http://www.w3.org/1999/xlink\" ";
            var colorProfileTag = $"<color-profile name=\"{BarcodeSvgCmykProfileName}\" xlink:href=\"{BarcodeSvgCmykProfileName}\"/>";

            var modifiedSvg = part0 + namespaceRes + part1 + colorProfileTag + part2;

            return modifiedSvg;
        }

        /// <summary>
        /// For print rendering of a CMYK item color, returns a hex fallback followed by icc-color()
        /// with channels scaled to 0..1. Every other case, including RGB rendering and non-CMYK
        /// colors, gets rgb(R, G, B) from the preview color.
        /// </summary>
        private string GetSvgFillColor(bool useRgbColorSpace, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings, out bool appendColorProfile)
        {
            appendColorProfile = false;
            var itemColor = ColorExtensionMethods.ToGmColor(Item.Color, profilesProvider);
            if (!useRgbColorSpace)
            { // for printing rendering
                if (itemColor is Dalrivex.GraphicsMill.CmykColor)
                {
                    var c = itemColor as Dalrivex.GraphicsMill.CmykColor;
                    var backupColor = ColorUtils.ConvertToHexColor(GetPreviewColor(colorSettings, profilesProvider));

                    // r, g and b hold cyan, magenta and yellow, and k holds black, each divided by
                    // 255. For example, C=255, M=128, Y=0, K=0 gives 1.000, 0.502, 0.000, 0.000
                    // after the f3 formatting.
                    float r = c.C / 255.0f, g = c.M / 255.0f, b = c.Y / 255.0f, k = c.K / 255.0f;

                    // Invariant culture keeps the decimal point a dot whatever the server locale
                    // is, as the icc-color syntax requires.
                    var svgColorDescription = string.Format(CultureInfo.InvariantCulture, "{0} icc-color({1}, {2:f3}, {3:f3}, {4:f3}, {5:f3})", backupColor, BarcodeSvgCmykProfileName, r, g, b, k);
                    appendColorProfile = true;
                    return svgColorDescription;
                }
            }

            // for UI rendering and if itemColor is some exotic color like e.g. LabColor
            var rgbColor = GetPreviewColor(colorSettings, profilesProvider);
            return $"rgb({rgbColor.R}, {rgbColor.G}, {rgbColor.B})";
        }

        /// <summary>
        /// IMB is written as PDF using the item color converted to a Graphics Mill color and the
        /// shared default margin.
        /// </summary>
        private void WriteImbToStream(Stream stream, string content, IColorProfilesProvider profilesProvider)
        {
            _imbHelper.EncodeToPdfStream(content, ColorExtensionMethods.ToGmColor(Item.Color, profilesProvider), stream, _imbDefaultMargin);
        }

        /// <summary>
        /// Draws a GS1 Databar symbol with ZintNet into a PNG at the requested dpi. The symbol is
        /// scaled so that it covers the item's Width x Height.
        /// </summary>
        private void WriteDatabarToStream(Stream stream, string content, float dpi, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings)
        {
            // ZintNet takes a GDI+ color, so the RGB preview color is used even for print output.
            var barcodeColor = GetPreviewColor(colorSettings, profilesProvider).ToGdiPlusColor();

            // Generally, this object is not thread safe; Lock section was added to work thread safety around zint object
            lock (_lock)
            {
                using (var zint = new ZintNet.ZintNetLib())
                {
                    zint.EncodingMode = ZintNet.EncodingMode.GS1;
                    // A multiplier of 1 makes the first SymbolSize call return the natural symbol
                    // size, from which the real multiplier is derived.
                    zint.Multiplier = 1;

                    zint.BarcodeColor = barcodeColor;

                    zint.TextVisible = false;

                    if (Item.BarcodeOptions.XDimension != null) zint.ElementXDimension = Item.BarcodeOptions.XDimension.Value;
                    if (Item.BarcodeOptions.DatabarExpandedSegments != null) zint.DatabarExpandedSegments = Item.BarcodeOptions.DatabarExpandedSegments.Value;

                    // Only an explicit false shows the human-readable text. A null PureBarcode
                    // keeps the text hidden.
                    if (Item.BarcodeOptions.PureBarcode == false)
                    {
                        zint.TextVisible = true;
                        zint.TextAlignment = ZintNet.TextAlignment.Left;
                        zint.TextPosition = ZintNet.TextPosition.Below;
                        zint.BarcodeTextColor = barcodeColor;
                    }

                    try
                    {
                        zint.CreateBarcode(ZintNet.Symbology.DATABAR, content);

                        // The 1x1 bitmap exists only to obtain a Graphics object for measuring:
                        // first at 72 dpi to relate the symbol to item units, then at the target
                        // dpi.
                        using (var realBitmap = new System.Drawing.Bitmap(1, 1))
                        {
                            realBitmap.SetResolution(72f, 72f);
                            using (var realGraphics = System.Drawing.Graphics.FromImage(realBitmap))
                            {
                                var symbolSize = zint.SymbolSize(realGraphics);
                                // The larger ratio is taken so that the symbol covers both
                                // dimensions. For example, an item of 200 x 50 and a symbol of 100
                                // x 40 give max(2, 1.25) = 2.
                                var multiplier = Math.Max(Width / symbolSize.Width, Height / symbolSize.Height);

                                zint.Multiplier = multiplier;
                            }

                            realBitmap.SetResolution(dpi, dpi);
                            using (var bitmapGraphics = System.Drawing.Graphics.FromImage(realBitmap))
                            {
                                var bitmapSymbolSize = zint.SymbolSize(bitmapGraphics);
                                // Adds 2 pixels of padding on every side. This matches the (2, 2)
                                // draw origin, so the symbol is centred in the padding.
                                using (var gfx = new System.Drawing.Bitmap(bitmapSymbolSize.Width + 4, bitmapSymbolSize.Height + 4))
                                {
                                    gfx.SetResolution(dpi, dpi);
                                    using (var graphics = System.Drawing.Graphics.FromImage(gfx))
                                    {
                                        zint.DrawBarcode(graphics, new Point(2, 2));
                                    }

                                    gfx.Save(stream, ImageFormat.Png);
                                }
                            }
                        }
                    }
                    catch (ZintNet.ZintNetDLLException e)
                        when (e.InnerException != null)
                    {
                        throw e.InnerException;
                    }
                }
            }
        }

        /// <summary>
        /// Empty or whitespace content is replaced by a per-format placeholder so that something
        /// can still be drawn. A format absent from the table would make the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private string GetContent()
        {
            var barcodeContent = Item.BarcodeContent;

            if (string.IsNullOrWhiteSpace(barcodeContent))
            {
                var barcodeByFormatDefaultFallbackTextValues = new Dictionary<WritableBarcodeFormat, string>()
                {
                    {WritableBarcodeFormat.EAN_8, "0000000"},
                    {WritableBarcodeFormat.EAN_13, "000000000000"},
                    {WritableBarcodeFormat.UPC_A, "00000000000"},
                    {WritableBarcodeFormat.UPC_E, "0000000"},
                    {WritableBarcodeFormat.CODE_128, "0000000000" },
                    {WritableBarcodeFormat.QR_CODE, "samplecontent"},
                    {WritableBarcodeFormat.DATA_MATRIX, "samplecontent"},
                    {WritableBarcodeFormat.Imb, _imbDefaultValue},
                    {WritableBarcodeFormat.AZTEC, "0"},
                    {WritableBarcodeFormat.PDF_417, "0"},
                    {WritableBarcodeFormat.CODE_39, "0"},
                    {WritableBarcodeFormat.CODE_93, "0"},
                    {WritableBarcodeFormat.ITF, "00"},
                    {WritableBarcodeFormat.CODABAR, "0"},
                    {WritableBarcodeFormat.MSI, "0"},
                    {WritableBarcodeFormat.PLESSEY, "0"},
                    {WritableBarcodeFormat.Databar, "[00]000000000000000000"},
                };

                barcodeContent = barcodeByFormatDefaultFallbackTextValues[Item.BarcodeFormat];
            }

            // ITF needs an even number of digits, so odd-length content gets a leading zero, for
            // example "123" becomes "0123".
            if (Item.BarcodeFormat == WritableBarcodeFormat.ITF && barcodeContent.Length % 2 == 1)
            {
                // pad extensions with "0"
                barcodeContent = "0" + barcodeContent;
            }

            return barcodeContent;
        }

        /// <summary>
        /// Renders text over a semi-transparent panel in the barcode's proportions and caches it as
        /// a pinned PNG. The id is the MD5 of text, font, dpi, size and color with a "bcds" prefix,
        /// and an existing file is returned immediately.
        /// </summary>
        public string CreateStubTextImage(int dpi, float size, string stubText, RgbColor color, string stubPsName = null)
        {
            var hashSeparatedBuffer = new List<byte>();

            if (stubPsName == null)
            {
                stubPsName = _fontService.DefaultPostscriptName;
            }

            // Size in 72 dpi units with the same aspect rules as the barcode itself. It is
            // converted to pixels below.
            var imageSize = GetBarcodeSize(size);

            hashSeparatedBuffer.AddRange(Encoding.UTF8.GetBytes(stubText));
            hashSeparatedBuffer.AddRange(Encoding.UTF8.GetBytes(stubPsName));
            hashSeparatedBuffer.AddRange(BitConverter.GetBytes(dpi));
            hashSeparatedBuffer.AddRange(BitConverter.GetBytes(imageSize.Width));
            hashSeparatedBuffer.AddRange(BitConverter.GetBytes(imageSize.Height));
            hashSeparatedBuffer.AddRange(BitConverter.GetBytes(((Color)color).ToInt32()));

            // Temporary prefix to avoid conflicts with new versions of stubtextphotos
            var fileId = "bcds" + Md5Utils.CalculateMD5(hashSeparatedBuffer.ToArray()) + ".png";

            if (_fileCache.FileExists(fileId))
            {
                return fileId;
            }

            // At 72 dpi the size is used directly. Otherwise each side is scaled by dpi/72 and
            // rounded up, for example 100 x 40 at 300 dpi gives 417 x 167.
            var pixelSize = MathUtils.EqualsOfFloatNumbers(dpi, 72d, MathUtils.DefaultTolerance)
                ? imageSize.ToSize()
                : new Size(
                    ((int)Math.Ceiling(imageSize.Width * dpi / 72f)),
                    ((int)Math.Ceiling(imageSize.Height * dpi / 72f)));

            var bitmap = new Bitmap(pixelSize.Width, pixelSize.Height, PixelFormatConverter.ToGm(PixelFormat.Format32bppArgb), RgbColor.Transparent);

            using (var gfx = bitmap.GetAdvancedGraphics())
            using (var fontRegistry = _fontService.GetFontRegistry())
            {
                gfx.FontRegistry = fontRegistry;

                var text = new PlainText(stubText, gfx.CreateFont(stubPsName, 30), new SolidBrush(RgbColor.White));
                var textSize = text.GetBlackBox(fontRegistry, gfx.DpiX, gfx.DpiY);

                // Scales the 30-point text so that its black box fills 70% of the tighter
                // dimension. For example, a 417 x 167 bitmap and a 200 x 40 box give min(2.085,
                // 4.175) x 0.7 ≈ 1.46.
                var textScaling = Math.Min(bitmap.Width / textSize.Width, bitmap.Height / textSize.Height) * 0.7f;
                text.Transform.Scale(textScaling, textScaling);

                // Measured again because the scale transform changes the black box used for
                // centring below.
                textSize = text.GetBlackBox(fontRegistry, gfx.DpiX, gfx.DpiY);

                gfx.FillRectangle(new SolidBrush(new RgbColor(255, 255, 255, 128)), new RectangleF(0, 0, bitmap.Width, bitmap.Height));
                // The coloured band is the scaled text height divided by 0.7, centred vertically,
                // and drawn at half the colour's alpha.
                gfx.FillRectangle(new SolidBrush(((Color)color).ScaleAlpha(0.5f)), new RectangleF(0, (bitmap.Height - textSize.Height / 0.7f) / 2, bitmap.Width, textSize.Height / 0.7f));

                // Both coordinates are divided by textScaling because the scale transform also
                // applies to the position. The y value is the lower edge of the vertically centred
                // black box.
                text.Position = new PointF((bitmap.Width - textSize.Width) / 2 / textScaling, ((bitmap.Height - textSize.Height) / 2 + textSize.Height) / textScaling);
                gfx.DrawText(text);

                // Saved pinned, and the bitmap is disposed inside the callback once it has been
                // written.
                _fileCache.WriteToStream(fileId, stream =>
                {
                    bitmap.Save(stream, new PngSettings());
                    bitmap.Dispose();
                },
                isPinned: true);
            }

            return fileId;
        }

        /// <summary>
        /// IMB and Databar keep the item's Width:Height fitted into a size square. Square formats
        /// get size x size, and the rest get 2.5:1, for example size 100 gives 100 x 40.
        /// </summary>
        private SizeF GetBarcodeSize(float size)
        { // all barcodes should be either square or have size of 2,5:1
            if (Item.BarcodeFormat == WritableBarcodeFormat.Imb || Item.BarcodeFormat == WritableBarcodeFormat.Databar)
            {
                return MathUtils.GetFitSize(Width, Height, size, size).ToSize();
            }
            else
            {
                if (IsSquareBarcodeFormat(Item.BarcodeFormat))
                {
                    return new SizeF(size, size);
                }
                else return new SizeF(size, size / 2.5f);
            }
        }

        /// <summary>
        /// Returns a pixel size only for labelled (PureBarcode explicitly false) non-square
        /// formats, reserving about 13 units of height for the text. Otherwise it returns null and
        /// the options or ZXing defaults apply.
        /// </summary>
        private Size? GetSvgBarcodeSize()
        {
            if (Item.BarcodeOptions.PureBarcode == false && !IsSquareBarcodeFormat(Item.BarcodeFormat))
            {
                // Above 26 the label is taken off the height, for example 200 x 60 gives 200 x 47.
                // Smaller heights scale up by 26/Height and fix the bar height at 13, for example
                // 200 x 20 gives a factor of 1.3, so 260 x 13.
                if (Height > 26)
                {
                    // Text label will take, approximately, 13 pixels in height
                    return new Size((int)Width, (int)Height - 13);
                }
                else
                {
                    var coef = 26 / Height;
                    return new Size((int)(Width * coef), 13);
                }
            }
            return null;
        }

        /// <summary>
        /// Static, so it builds its own ImbHelper. It measures the placeholder IMB content with the
        /// default margin.
        /// </summary>
        public static SizeF GetEmptyImbBarcodeSize()
        {
            return new ImbHelper().GetSize(_imbDefaultValue, _imbDefaultMargin);
        }

        /// <summary>
        /// The base shape fill is drawn only for the normal rendering type.
        /// </summary>
        protected internal override void FillShape(Graphics graphics, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, bool renderOnPdf)
        {
            if (IsNormalRenderingType() == false)
            {
                return;
            }

            base.FillShape(graphics, colorSettings, destinationPixelFormat, profilesProvider, renderOnPdf);
        }

        /// <summary>
        /// Copies only the options that are set. XDimension and DatabarExpandedSegments are not
        /// mapped here because only the ZintNet Databar path reads them.
        /// </summary>
        public ZXing.Common.EncodingOptions ToZXingEncodingOptions(BarcodeItem.EncodingOptions encodingOptions)
        {
            var result = new ZXing.Common.EncodingOptions();

            if (encodingOptions.Width != null)
            {
                result.Width = encodingOptions.Width.Value;
            }

            if (encodingOptions.Height != null)
            {
                result.Height = encodingOptions.Height.Value;
            }

            if (encodingOptions.Margin != null)
            {
                result.Margin = encodingOptions.Margin.Value;
            }

            if (encodingOptions.PureBarcode != null)
            {
                result.PureBarcode = encodingOptions.PureBarcode.Value;
            }

            if (encodingOptions.ErrorCorrection != null)
            {
                result.Hints[ZXing.EncodeHintType.ERROR_CORRECTION] = encodingOptions.ErrorCorrection;
            }

            if (encodingOptions.CharacterSet != null)
            {
                result.Hints[ZXing.EncodeHintType.CHARACTER_SET] = encodingOptions.CharacterSet;
            }

            if (encodingOptions.Pdf417Compact != null)
            {
                result.Hints[ZXing.EncodeHintType.PDF417_COMPACT] = encodingOptions.Pdf417Compact.Value;
            }

            if (encodingOptions.Pdf417Compaction != null)
            {
                result.Hints[ZXing.EncodeHintType.PDF417_COMPACTION] = encodingOptions.Pdf417Compaction;
            }

            if (encodingOptions.Pdf417Dimensions != null)
            {
                result.Hints[ZXing.EncodeHintType.PDF417_DIMENSIONS] = encodingOptions.Pdf417Dimensions;
            }

            if (encodingOptions.DisableEci != null)
            {
                result.Hints[ZXing.EncodeHintType.DISABLE_ECI] = encodingOptions.DisableEci.Value;
            }

            if (encodingOptions.Code128ForceCodesetB != null)
            {
                result.Hints[ZXing.EncodeHintType.CODE128_FORCE_CODESET_B] = encodingOptions.Code128ForceCodesetB.Value;
            }

            if (encodingOptions.AztecLayers != null)
            {
                result.Hints[ZXing.EncodeHintType.AZTEC_LAYERS] = encodingOptions.AztecLayers.Value;
            }

            if (encodingOptions.QrVersion != null)
            {
                result.Hints[ZXing.EncodeHintType.QR_VERSION] = encodingOptions.QrVersion.Value;
            }

            return result;
        }

        /// <summary>
        /// Maps by enum member name, so each WritableBarcodeFormat passed here needs a ZXing member
        /// with the same name. Enum.Parse throws ArgumentException otherwise. Encode sends IMB and
        /// Databar to other writers.
        /// </summary>
        public static ZXing.BarcodeFormat ToZXingBarcodeFormat(WritableBarcodeFormat writableBarcodeFormat)
        {
            return (ZXing.BarcodeFormat)Enum.Parse(typeof(ZXing.BarcodeFormat), writableBarcodeFormat.ToString());
        }

        /// <summary>
        /// These three formats are drawn square. Every other format uses the 2.5:1 or item-aspect
        /// rules.
        /// </summary>
        private static bool IsSquareBarcodeFormat(WritableBarcodeFormat writableBarcodeFormat)
        {
            return writableBarcodeFormat == WritableBarcodeFormat.QR_CODE
                || writableBarcodeFormat == WritableBarcodeFormat.AZTEC
                || writableBarcodeFormat == WritableBarcodeFormat.DATA_MATRIX;
        }

        //Copied from ZXing
        private static bool IsGS1Barcode128(WritableBarcodeFormat format, string content)
        {
            // Matches Code 128 content that starts with a 2–4 digit identifier in brackets
            // followed by at least one allowed character. For example, "[01]12345" matches, while
            // "01 12345" does not.
            return format == WritableBarcodeFormat.CODE_128 && System.Text.RegularExpressions.Regex.IsMatch(content, @"^\[(\d{2,4})\]([\x21-\x22\x25-\x2F\x30-\x39\x3A-\x3F\x41-\x5A\x5F\x61-\x7A]+)");
        }
    }
}
