/*
 * Builds the overlay items that watermark a canvas of a given width and height in points.
 * GetWatermarkItems returns nothing for a null config, for CanvasType.None, or when the visibility
 * flag for Proof or ClientCanvas is off. Otherwise it adds at most one text item, rotated about
 * the canvas centre, followed by image items. The image source is chosen from, in order, static
 * storage, the file cache, a named file in the watermark folder, and a drawn stub. The image is
 * then shrunk to fit and either tiled or centred. The text size is fitted by measuring the item
 * through a handler from the factory.
 */
using Dalrivex.DesignAtoms.Canvas;
using static Dalrivex.DesignAtoms.Canvas.ImageLoader;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Storage.StaticStorage;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NLog;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;
using RgbColor = Dalrivex.DesignAtoms.Model.Color.RgbColor;
using Path = System.IO.Path;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;

namespace Dalrivex.DesignAtoms.Model
{
    public class WatermarkItemsBuilder : IWatermarkItemsBuilder
    {
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IStaticStorage _staticStorage;
        private readonly IFileCache _fileCache;
        private readonly IImageLoader _imageLoader;
        private readonly IFontService _fontService;
        private readonly ISourceImageParamsReader _imageParamsReader;
        /// <summary>
        /// Used only to report a watermark image that could not be found before the stub is used.
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger(nameof(WatermarkItemsBuilder));

        public WatermarkItemsBuilder(IItemHandlerFactory itemHandlerFactory,
            IStaticStorage staticStorage,
            IFileCache fileCache,
            IImageLoader imageLoader, IFontService fontService, ISourceImageParamsReader sourceImageParamsReader
        )
        {
            _itemHandlerFactory = itemHandlerFactory;
            _staticStorage = staticStorage;
            _fileCache = fileCache;
            _imageLoader = imageLoader;
            _fontService = fontService;
            _imageParamsReader = sourceImageParamsReader;
        }

        public IEnumerable<Item> GetWatermarkItems(
            float width,
            float height,
            WatermarkConfig watermarkConfig,
            CanvasType canvasType,
            bool upscaleEnabled = true)
        {
            var result = new List<Item>();
            if (watermarkConfig == null)
            {
                return result;
            }

            if (canvasType == CanvasType.None)
            {
                return result;
            }

            // Only Proof and ClientCanvas are checked here, so every other non-None canvas type
            // always gets watermarks.
            if (canvasType == CanvasType.Proof && !watermarkConfig.Visibility.Proof ||
                canvasType == CanvasType.ClientCanvas && !watermarkConfig.Visibility.Canvas)
            {
                return result;
            }

            // Text comes first, so it precedes the image items in the returned list.
            result.AddRange(GetWatermarkTextItem(width, height, watermarkConfig.Text));
            result.AddRange(GetWatermarkImageItems(width, height, watermarkConfig.Image,
                watermarkConfig.WatermarkFolderPath, upscaleEnabled));

            return result;
        }

        private IEnumerable<PlainTextItem> GetWatermarkTextItem(
            float width,
            float height,
            WatermarkConfig.WatermarkTextConfig watermarkTextConfig)
        {
            if (watermarkTextConfig == null)
                yield break;

            // The colour is black with alpha 255 * Opacity. Convert.ToByte rounds and throws
            // outside 0..255, so Opacity must stay within 0..1. Example: 0.5 gives 127.5, which
            // becomes 128. A null PostScriptName falls back to the service's default font.
            var watermarkItem = new PlainTextItem
            {
                Text = watermarkTextConfig.Text,
                Font =
                {
                    PostScriptName = watermarkTextConfig.FontSettings.PostScriptName ?? _fontService.DefaultPostscriptName,
                    FauxBold = watermarkTextConfig.FontSettings.FauxBold,
                    FauxItalic = watermarkTextConfig.FontSettings.FauxItalic,
                    Size = watermarkTextConfig.FontSettings.Size
                },
                Color = new RgbColor(0, 0, 0, System.Convert.ToByte(255 * watermarkTextConfig.Opacity)),
                BaselineLocation = new PointF(0, 0)
            };
            // The font size is fitted before the transform is assigned, with the baseline at the
            // origin.
            SetWatermarkTextSize(watermarkItem, width, height, watermarkTextConfig);
            // Rotates the text by -45 degrees and moves it to the canvas centre.
            watermarkItem.Transform = new Model.Math.Transform
            {
                Angle = -45,
                TranslateX = width / 2,
                TranslateY = height / 2
            };

            // As an iterator, the item is built and measured only when AddRange enumerates it.
            yield return watermarkItem;
        }

        private IEnumerable<ImageItem> GetWatermarkImageItems(
            float width,
            float height,
            WatermarkConfig.WatermarkImageConfig watermarkImageConfig,
            string watermarkFolderPath,
            bool upscaleEnabled)
        {
            var result = new List<ImageItem>();
            if (watermarkImageConfig != null)
            {
                // The upscale factor is at least 1 and grows as the canvas gets smaller than
                // 1920x1080.
                float upScale = upscaleEnabled
                    ? CalculateWatermarkUpscaleDimensions(width, height)
                    : 1;
                float imageWidth = 0;
                float imageHeight = 0;

                ImageItem.ImageSource imageSource = null;
                // The sources are tried in priority order: StaticStorageId, then StorageId in the
                // file cache, then Name in the watermark folder.
                if ((watermarkImageConfig.StaticStorageId != null)
                    && _staticStorage.FileExists(watermarkImageConfig.StaticStorageId))
                {
                    using (var stream = _staticStorage.GetReadStream(watermarkImageConfig.StaticStorageId))
                    {

                        var imageParams = _imageParamsReader.GetSourceImageParams(stream, 0);
                        // Reading the parameters advances the stream, so the stream is rewound
                        // before the file cache copies it.
                        stream.Seek(0L, SeekOrigin.Begin);

                        // The stream is stored in the file cache under the detected format, and
                        // the returned id becomes the image source.
                        imageSource = new ImageItem.ImageSource(
                            _fileCache.AddFile(
                                imageParams.FileFormat.ToString(), stream),
                            0);

                        // This branch uses the native size without the upscale factor, as the
                        // cache branch does.
                        imageWidth = Model.Math.Utils.ConvertPixelsToPoints(
                            imageParams.DpiX, imageParams.Width);
                        imageHeight = Model.Math.Utils.ConvertPixelsToPoints(
                            imageParams.DpiY, imageParams.Height);
                    }

                }
                else if ((watermarkImageConfig.StorageId != null)
                    && _fileCache.FileExists(watermarkImageConfig.StorageId))
                {
                    // The size is read from the cached file, without the upscale factor.
                    imageSource = new ImageItem.ImageSource(watermarkImageConfig.StorageId, 0);

                    using (var cacheStream = _fileCache.GetReadStream(watermarkImageConfig.StorageId))
                    using (var imageReader = new CcImageReader(cacheStream))
                    {
                        imageWidth = Model.Math.Utils.ConvertPixelsToPoints(
                            imageReader.DpiX, imageReader.Width);
                        imageHeight = Model.Math.Utils.ConvertPixelsToPoints(
                            imageReader.DpiY, imageReader.Height);
                    }
                }
                else
                 if (watermarkImageConfig.Name != null)
                {
                    // If the file does not exist, imageSource stays null and the stub is used
                    // below.
                    var wmFilePath = Path.Combine(watermarkFolderPath, watermarkImageConfig.Name);
                    if (File.Exists(wmFilePath))
                    {
                        // The file is loaded into the cache with allowImageFileDelete set to
                        // false, and the returned storage id is read back to get the size.
                        var storageId = _imageLoader.LoadImage(new FileInfo(wmFilePath), allowImageFileDelete: false);
                        imageSource = new ImageItem.ImageSource(storageId, 0);

                        using (var wmStream = _fileCache.GetReadStream(storageId))
                        using (var imageReader = new CcImageReader(wmStream))
                        {
                            // Only this branch multiplies the pixel size by upScale before
                            // converting it to points.
                            imageWidth = Model.Math.Utils.ConvertPixelsToPoints(
                                imageReader.DpiX, imageReader.Width * upScale);
                            imageHeight = Model.Math.Utils.ConvertPixelsToPoints(
                                imageReader.DpiY, imageReader.Height * upScale);
                        }
                    }
                }

                // Reached when no branch found a file, including when Name is null, in which case
                // the logged name is empty.
                if (imageSource == null)
                {
                    _logger.Error($"Watermark file {watermarkImageConfig.Name} not found.");
                    // The stub is built with the same upScale, and its size is read back from the
                    // loader's extended source.
                    imageSource = CreateStubWatermarkImage(upScale);
                    ExtendedImageSource imageParams = _imageLoader.GetExtendedImageSource(imageSource);
                    imageWidth =
                        Model.Math.Utils.ConvertPixelsToPoints(imageParams.HorizontalResolution,
                            imageParams.Width.Value);
                    imageHeight =
                        Model.Math.Utils.ConvertPixelsToPoints(imageParams.VerticalResolution,
                            imageParams.Height.Value);
                }

                // Shrinks the image to fit the canvas while keeping its aspect ratio. Example: an
                // 800x200 image on a 400x400 canvas gives factors 2 and 0.5, so dividing by 2
                // yields 400x100.
                if (imageWidth > width || imageHeight > height)
                {
                    var normFactor = System.Math.Max(imageWidth / width, imageHeight / height);
                    imageWidth /= normFactor;
                    imageHeight /= normFactor;
                }

                if (watermarkImageConfig.Repeat)
                {
                    // Ceiling adds a partial tile so the grid covers the whole canvas, and the
                    // last row and column may extend past it. Example: a width of 400 with
                    // 150-wide tiles gives 3 columns.
                    int countX = System.Convert.ToInt32(System.Math.Ceiling(width / imageWidth));
                    int countY = System.Convert.ToInt32(System.Math.Ceiling(height / imageHeight));

                    for (int x = 0; x < countX; x++)
                    {
                        for (int y = 0; y < countY; y++)
                        {
                            // Every tile shares the same image source and differs only in
                            // position.
                            var watermarkItem = new ImageItem(
                                imageSource,
                                new PointF(x * imageWidth, y * imageHeight),
                                imageWidth, imageHeight)
                            {
                                Opacity = watermarkImageConfig.Opacity
                            };
                            result.Add(watermarkItem);
                        }
                    }
                }
                else
                {
                    // After the fit above, the image is no larger than the canvas, so the centring
                    // offsets are never negative.
                    var watermarkItem = new ImageItem(
                        imageSource,
                        new PointF(
                            (width - imageWidth) / 2,
                            (height - imageHeight) / 2),
                        imageWidth, imageHeight)
                    {
                        Opacity = watermarkImageConfig.Opacity
                    };
                    result.Add(watermarkItem);
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the canvas with a 1920x1080 reference and returns the larger ratio, floored at
        /// 1. Example: a 960x1080 canvas gives 2 and 1, so 2. Any canvas at least 1920x1080 gives
        /// 1.
        /// </summary>
        private float CalculateWatermarkUpscaleDimensions(float width, float height)
        {
            float imageWidth = 1920;
            float imageHeight = 1080;
            float xScale = imageWidth / width;
            float yScale = imageHeight / height;
            return System.Math.Max(System.Math.Max(xScale, yScale), 1.0f);
        }

        public ImageItem.ImageSource CreateStubWatermarkImage(float upScale)
        {
            // The bitmap is 175x100 pixels times upScale, rounded, with a transparent 32-bit ARGB
            // background. Its DPI is set to 72 times upScale.
            using (var image = new Bitmap(System.Convert.ToInt32(175f * upScale), System.Convert.ToInt32(100f * upScale),
                PixelFormat.Format32bppArgb, GraphicsMill.RgbColor.Transparent))
            {
                image.DpiY = image.DpiX = 72 * upScale;
                using (GraphicsMill.AdvancedDrawing.Graphics g = image.GetAdvancedGraphics())
                using (FontRegistry fontRegistry = _fontService.GetFontRegistry())
                {
                    g.FontRegistry = fontRegistry;
                    var brush = new SolidBrush(GraphicsMill.RgbColor.Black);
                    var fontSize = 18;

                    var text = new PlainText("Watermark",
                        g.CreateFont(_fontService.DefaultPostscriptName, fontSize), brush);

                    RectangleF blackBox = text.GetBlackBox(fontRegistry, g.DpiX, g.DpiY);
                    // The text is centred horizontally. The Y coordinate adds the black-box height
                    // to the centred top, so with Position as the baseline the glyphs sit
                    // vertically centred.
                    text.Position = new PointF(
                        (image.Width - blackBox.Width) / 2, (image.Height - blackBox.Height) / 2 + blackBox.Height);
                    g.DrawText(text);
                }

                // The bitmap is encoded as PNG into an image source while it is still alive,
                // before the using block disposes it.
                return _imageLoader.CreateImageSource(image, Model.Configuration.FileFormat.Png);
            }
        }

        /// <summary>
        /// Multiplies the font size by the smaller of the two ratios between Scale times the canvas
        /// extent and the measured text extent, so the tighter axis decides. Example: text
        /// measuring 200x50 on an 800x600 canvas with Scale 0.5 gives 2 and 6, so the size doubles.
        /// </summary>
        private void SetWatermarkTextSize(BaseTextItem watermarkItem, float width, float height,
            WatermarkConfig.WatermarkTextConfig watermarkTextConfig)
        {
            using (var textHandler = _itemHandlerFactory.CreateItemHandler(watermarkItem))
            {
                var watermarkBounds = textHandler.Bounds;

                float xScale = watermarkTextConfig.Scale / (watermarkBounds.Width / width);
                float yScale = watermarkTextConfig.Scale / (watermarkBounds.Height / height);

                watermarkItem.Font.Size *= System.Math.Min(xScale, yScale);
            }
        }
    }
}
