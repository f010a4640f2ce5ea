/*
 * Rewrites the colors of a graphics container's items in place before rendering. Text and shapes
 * have their brush and pen colors adjusted, while images are replaced by new bitmaps built through
 * a transform pipeline. The constructor fixes every setting: opacity, profile stripping, spot
 * conversion, destination format and profiles, and single-ink mode. ProcessContainerItems records
 * the container's preferred pixel format in _pixelFormat, which spot bitmaps are later converted
 * to, and then walks the items, recursing into nested containers with the same settings.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.ImageProcessing.Effects;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class GraphicsContainerItemsProcessor
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly float _opacity;
        private readonly bool _pdfRenderDeviceProfileEnabled;
        private readonly bool _convertSpotColor;
        private readonly IColorManagement _colorManagement;
        private readonly IRenderingColorSettings _colorSettings;
        private readonly PixelFormat? _destinationPixelFormat;
        private readonly bool _singleColorTargetContainer;
        private readonly Dalrivex.GraphicsMill.Color _singleTargetColor;

        /// <summary>
        /// The only mutable field. Each ProcessContainerItems call overwrites it, and
        /// ProcessImageItem reads it for spot bitmaps.
        /// </summary>
        private PixelFormat _pixelFormat;

        /// <summary>
        /// A null colorSettings or destinationPixelFormat turns color conversion off in
        /// IsColorConversionRequired. singleTargetColor is read only when
        /// singleColorTargetContainer is true.
        /// </summary>
        public GraphicsContainerItemsProcessor(float opacity, bool pdfRenderDeviceProfileEnabled, bool convertSpotColor, IColorManagement colorManagement, IRenderingColorSettings colorSettings = null, PixelFormat? destinationPixelFormat = null, bool singleColorTargetContainer = false, Dalrivex.GraphicsMill.Color singleTargetColor = null)
        {
            _opacity = opacity;
            _pdfRenderDeviceProfileEnabled = pdfRenderDeviceProfileEnabled;
            _colorManagement = colorManagement;
            _convertSpotColor = convertSpotColor;
            // color settings can be null in PDF rendering
            _colorSettings = colorSettings;

            _destinationPixelFormat = destinationPixelFormat;

            _singleColorTargetContainer = singleColorTargetContainer;
            _singleTargetColor = singleTargetColor;
        }

        public void ProcessContainerItems(GraphicsContainer container, CancellationToken cancellationToken = default)
        {
            // This is set before any item is visited because spot bitmaps in this container and
            // its nested containers are converted to it.
            _pixelFormat = container.GetPreferredPixelFormat().ToModel();
            foreach (Item item in container.Items)
            {
                // Cancellation is checked before each item, so an item already being processed
                // runs to completion.
                cancellationToken.ThrowIfCancellationRequested();
                ProcessItem(item, cancellationToken);
            }
        }

        /// <summary>
        /// Sends the item to the processing of its kind; the items of a nested container are
        /// processed the same way.
        /// </summary>
        private void ProcessItem(Item item, CancellationToken cancellationToken)
        {
            // Items of any other kind are left as they are. Nested containers are walked
            // depth-first with no depth limit.
            switch (item)
            {
                case TextItem textItem:
                    ProcessTextItem(textItem);
                    break;
                case ImageItem imageItem:
                    ProcessImageItem(imageItem);
                    break;
                case ShapeItem shapeItem:
                    ProcessShapeItem(shapeItem);
                    break;
                case ContainerItem containerItem:
                    foreach (Item child in containerItem.GraphicsContainer.Items)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        ProcessItem(child, cancellationToken);
                    }
                    break;
            }
        }

        /// <summary>
        /// Brushes and pens are left untouched unless single-ink output, opacity, profile stripping,
        /// spot conversion or a full destination color setup gives something to do.
        /// </summary>
        private bool NeedToProcess => _singleColorTargetContainer || _opacity < 1f || _pdfRenderDeviceProfileEnabled || _convertSpotColor || (_colorSettings != null && _destinationPixelFormat.HasValue);

        private void ProcessTextItem(TextItem textItem)
        {
            ProcessBrush(textItem.Text.Brush);
            ProcessPen(textItem.Text.Pen);
        }

        private void ProcessImageItem(ImageItem imageItem)
        {
            // These three locals hold the disposable transforms so they can be released at the
            // end, whichever branch added them.
            Transform transform = null;
            IColorConverter grayScaleToIndexedConverter = null;
            IColorConverter converter = null;
            var bitmap = imageItem.Bitmap;
            var transforms = new List<Transform>();
            var hasAlpha = bitmap.HasAlpha;
            var sourcePixelFormat = bitmap.PixelFormat.ToModel();
            // Single-ink mode returns before the alpha and color steps, so opacity and profile
            // conversion are not applied to bitmaps in this mode.
            if (_singleColorTargetContainer)
            {
                // post processing bitmap because vector effects on bitmaps looks terribly

                imageItem.Bitmap = BlackAndWhite.GetBitmap(
                    bitmap,
                    ditheringType: DitheringType.FloydSteinberg,
                    intensity: 0.7f,
                    transparent: false,
                    finalColor: _singleTargetColor);
                return;
            }
            if (bitmap.PixelFormat.IsSpot)
            {
                // The bitmap is converted in place, and sourcePixelFormat is re-read so the
                // conversion check below compares the converted format, not the spot one.
                bitmap.ColorManagement.Convert(_pixelFormat.ToGm());
                sourcePixelFormat = bitmap.PixelFormat.ToModel();
            }
            else
            {
                // An indexed bitmap is first expanded through a converter into the non-indexed
                // format that GetPixelFormat returns. Because that converter is added to the list
                // first, the later transforms see expanded pixels. hasAlpha is then forced to true
                // so ScaleAlpha is chosen.
                if (bitmap.PixelFormat.IsIndexed)
                {
                    sourcePixelFormat = _colorManagement.GetPixelFormat(bitmap.PixelFormat.ColorSpace.ToModel(), true);
                    grayScaleToIndexedConverter = GetColorConverter(bitmap.PixelFormat.ToModel(), bitmap.ColorProfile, sourcePixelFormat);
                    grayScaleToIndexedConverter.AddTo(transforms);
                    hasAlpha = true;
                }
                // An alpha transform is added even when opacity is 1, so on this path transforms
                // is never empty and a new bitmap is always produced. ScaleAlpha is used when the
                // bitmap already has alpha and SetAlpha when it has none.
                if (hasAlpha)
                {
                    var scaleAlpha = new ScaleAlpha(_opacity);
                    transforms.Add(scaleAlpha);
                    transform = scaleAlpha;
                }
                else
                {
                    var setAlpha = new SetAlpha(_opacity);
                    transforms.Add(setAlpha);
                    transform = setAlpha;
                }
            }

            if (IsColorConversionRequired(sourcePixelFormat, bitmap.ColorProfile))
            {
                var colorSpace = bitmap.PixelFormat.ColorSpace;
                // Only RGB and CMYK sources get a converter. Other color spaces are logged and
                // left in their source space, though the alpha step still runs.
                if (colorSpace == GraphicsMill.ColorSpace.Rgb || colorSpace == GraphicsMill.ColorSpace.Cmyk)
                {
                    converter = GetColorConverter(sourcePixelFormat, bitmap.ColorProfile);
                    converter.AddTo(transforms);
                }
                else
                {
                    _logger.Warn($"Failed to convert unsupported colorSpace '${colorSpace}' to '${_destinationPixelFormat}'.");
                }
            }

            if (transforms.Count > 0)
            {
                // dest takes the source's size, pixel format and resolution, and is tagged with
                // the destination profile, or with null when there are no color settings.
                var dest = new Bitmap(bitmap.Width, bitmap.Height, bitmap.PixelFormat) {
                    DpiX =  bitmap.DpiX,
                    DpiY = bitmap.DpiY,
                    ColorProfile = _colorSettings?.DestinationProfile
                };
				var pipeline = new Pipeline(bitmap);
                // Transforms run in list order: indexed expansion, then alpha, then color
                // conversion, with dest as the final sink.
                transforms.ForEach(x => pipeline.Add(x));
                pipeline.Add(dest);
                pipeline.Run();

                // With the PDF device profile option on, the profile is removed from the rendered
                // bitmap.
                if (dest.ColorProfile != null && _pdfRenderDeviceProfileEnabled)
                {
                    dest.ColorProfile = null;
                }

                imageItem.Bitmap = dest;

                // The original is disposed only when it has been replaced; otherwise the item
                // keeps its bitmap.
                bitmap.Dispose();
            }

            // These are disposed only after the pipeline has run, because the pipeline uses them.
            transform?.Dispose();
            grayScaleToIndexedConverter?.Dispose();
            converter?.Dispose();
        }

        /// <summary>
        /// For example, a CMYK source with an RGB destination returns true without comparing
        /// profiles. When the formats match, conversion is needed only if the two profiles differ.
        /// </summary>
        private bool IsColorConversionRequired(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile)
        {
            if (_colorSettings == null || !_destinationPixelFormat.HasValue)
            {
                return false;
            }

            if (sourcePixelFormat != _destinationPixelFormat.Value)
            {
                return true;
            }

            return !_colorManagement.CompareProfiles(sourceColorProfile, _colorSettings.DestinationProfile);
        }

        private void ProcessShapeItem(ShapeItem shapeItem)
        {
            ProcessBrush(shapeItem.Brush);
            ProcessPen(shapeItem.Pen);
        }

        private void ProcessBrush(Brush brush)
        {
            if (brush == null)
            {
                return;
            }

            if (!NeedToProcess)
            {
                return;
            }

            // Only solid brushes that have a color are changed; other brush kinds pass through
            // untouched. Alpha is scaled before conversion, and the profile is cleared last so the
            // converted color also loses it.
            if (brush is SolidBrush solidBrush && solidBrush.Color != null)
            {
                if (_opacity < 1f)
                {
                    solidBrush.Color = solidBrush.Color.ScaleAlpha(_opacity);
                }

                // A setter is passed so that ConvertColor can put a new color object into the
                // brush instead of changing the old one.
                ConvertColor(solidBrush.Color, (convertedColor) => solidBrush.Color = convertedColor);

                if (_pdfRenderDeviceProfileEnabled)
                {
                    solidBrush.Color.Profile = null;
                }
            }
        }

        private void ProcessPen(Pen pen)
        {
            // A missing pen and a pen without a color are both skipped. The steps then follow the
            // same order as in ProcessBrush.
            if (pen?.Color == null)
            {
                return;
            }

            if (!NeedToProcess)
            {
                return;
            }

            if (_opacity < 1f)
            {
                pen.Color = pen.Color.ScaleAlpha(_opacity);
            }

            ConvertColor(pen.Color, (convertedColor) => pen.Color = convertedColor);

            if (_pdfRenderDeviceProfileEnabled)
            {
                pen.Color.Profile = null;
            }
        }

        private void ConvertColor(Dalrivex.GraphicsMill.Color color, Action<Dalrivex.GraphicsMill.Color> setColor)
        {
            // Single-ink mode maps every color and skips both the conversion check and the
            // color-space check.
            if (_singleColorTargetContainer)
            {
                var convertedColor = GetSingleDestinationColor(color);
                setColor.Invoke(convertedColor);
                return;
            }

            if (!IsColorConversionRequired(color.PixelFormat.ToModel(), color.Profile))
            {
                return;
            }

            if (!IsValidColor(color))
            {
                _logger.Warn($"Failed to convert unsuported color space '${color.ColorSpace}'.");
                return;
            }

            // A profile with an empty description is treated as broken and dropped, so the profile
            // used below is the one GetProfile returns for the color.
            if (color.Profile?.Description == "")
            {
                _logger.Warn("Invalid color profile in brush");
                color.Profile = null;
            }

            var profile = _colorManagement.GetProfile(color);

            // When no converter is returned, the color stays as it was.
            using (var converter = GetColorConverter(color.PixelFormat.ToModel(), profile))
            {
                if (converter != null)
                {
                    var convertedColor = converter.ConvertColor(color, profile);
                    setColor.Invoke(convertedColor);
                }
            }
        }

        private Dalrivex.GraphicsMill.Color GetSingleDestinationColor(Dalrivex.GraphicsMill.Color sourceColor)
        {
            var bwConverter = _colorManagement.GetBlackAndWhiteColorConverter(sourceColor.PixelFormat.ToModel(), _colorSettings?.SourceProfiles);
            var destinationColor =  bwConverter.ConvertColor(sourceColor);
            // Only an exact black result is replaced by the target ink; any other result is
            // returned as the black-and-white converter gave it.
            if (destinationColor == RgbColor.Black)
            {
                destinationColor = _singleTargetColor;
            }

            return destinationColor;
        }

        /// <summary>
        /// This overload is used to expand indexed bitmaps into an explicit format. It carries only
        /// the source and target device profiles from the settings, passing null as the third
        /// setting.
        /// </summary>
        private IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile, PixelFormat destinationPixelFormat) =>
            _colorManagement.GetColorConverter(sourcePixelFormat, sourceColorProfile, new RenderingColorSettings(_colorSettings?.SourceProfiles, _colorSettings?.TargetDeviceProfile, null), destinationPixelFormat);

        /// <summary>
        /// This overload converts to the configured destination format using the full color
        /// settings, as set in the constructor.
        /// </summary>
        private IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile) =>
            _colorManagement.GetColorConverter(sourcePixelFormat, sourceColorProfile, _colorSettings, _destinationPixelFormat);

        /// <summary>
        /// Use colors of RGB, Grayscale or CMYK color space only. Other spaces are not supported.
        /// </summary>
        private bool IsValidColor(Dalrivex.GraphicsMill.Color color) => color is RgbColor || color is CmykColor || color is GrayscaleColor;
    }
}
