/*
 * Renders a text item handler to a transparent RGB bitmap and, on request, to a PNG24 entry in a
 * file cache. Cache ids combine the handler's hash at the requested DPI with a flag for a stripped
 * color profile. An empty companion entry records that the text was cropped, so a cache hit can
 * still report the crop state. Rendering goes through the private GetTextBitmap, which measures
 * the text and sizes the bitmap. It then draws the text upright and fully opaque by briefly
 * changing the handler's angle and opacity.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using MathUtils = Dalrivex.DesignAtoms.Model.Math.Utils;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignAtoms.Canvas
{
    public class TextRenderer : ITextRenderer
    {
        private const FileFormat _fileFormat = FileFormat.Png24;
        private const Dalrivex.GraphicsMill.ColorSpace _colorSpace = Dalrivex.GraphicsMill.ColorSpace.Rgb;

        private readonly IFileCache _fileCache;
        private readonly IFontService _fontService;
        private readonly IColorManagement _colorManagement;

        public TextRenderer(IFileCache fileCache, IFontService fontService, IColorManagement colorManagement)
        {
            _fileCache = fileCache;
            _fontService = fontService;
            _colorManagement = colorManagement;
        }

        /// <summary>
        /// Exposes the fixed PNG24 output format to other code in the assembly.
        /// </summary>
        internal static FileFormat FileFormat => _fileFormat;

        public string RenderToFile(BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider)
        {
            return RenderToFile(itemHandler, dpi, colorSettings, profilesProvider, out _, false);
        }

        public string RenderToStreamAndFile(Stream stream, BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false)
        {
            // A hash h with removeColorProfile true gives an id of txth_noprofile plus the PNG
            // extension; the crop marker prefixes that id with [cropped].
            var fileId = CreateFileId(itemHandler.GetMD5(dpi), removeColorProfile);
            var croppedFileId = "[cropped]" + fileId;
            if (_fileCache.FileExists(fileId))
            {
                // The crop state is reported only when the handler asks for crop checks; otherwise
                // it is null even if a marker entry exists.
                textCropped = itemHandler.CheckTextCrop ? _fileCache.FileExists(croppedFileId) : (bool?)null;
                if (stream != null)
                {
                    using var cachedStream = _fileCache.GetReadStream(fileId);
                    cachedStream.CopyTo(stream);
                }
                return fileId;
            }

            try
            {
                using var tempStream = new MemoryStream();
                RenderToStream(tempStream, itemHandler, dpi, colorSettings, profilesProvider, out textCropped, removeColorProfile);
                if (textCropped.HasValue && textCropped.Value)
                {
                    _fileCache.AddFileWithId(croppedFileId, Stream.Null);
                }
                // Rendering leaves the memory stream at its end, so it is rewound before the cache
                // reads it and again before the copy to the caller's stream.
                tempStream.Seek(0, SeekOrigin.Begin);
                _fileCache.AddFileWithId(fileId, tempStream);
                if (stream != null)
                {
                    tempStream.Seek(0, SeekOrigin.Begin);
                    tempStream.CopyTo(stream);
                }
            }
            catch (global::System.Exception)
            {
                // Drops any partly written entry so a later FileExists check does not report a hit
                // for it; the exception is then rethrown unchanged.
                _fileCache.RemoveFile(fileId);
                throw;
            }
            
            return fileId;
        }

        public void RenderToStream(Stream stream, BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false)
        {
            using var textBitmap = GetTextBitmap(itemHandler, dpi, colorSettings, profilesProvider, out textCropped);
            if (removeColorProfile)
            {
                // The profile is dropped before encoding, so the saved PNG carries none.
                textBitmap.ColorProfile = null;
            }
            textBitmap.Save(stream, ImageUtils.GetWriterSettings(_fileFormat));
        }

        public string RenderToFile(BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false)
        {
            return RenderToStreamAndFile(null, itemHandler, dpi, colorSettings, profilesProvider, out textCropped, removeColorProfile);
        }

        public Bitmap RenderToBitmap(BaseTextItemHandler itemHandler, float dpi, bool removeColorProfile, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, out string cacheFileId)
        {
            // No cache lookup or write happens here; the caller owns the returned bitmap, and
            // cacheFileId is the id RenderToStreamAndFile would use for the same handler, DPI and
            // profile flag.
            var textBitmap = GetTextBitmap(itemHandler, dpi, colorSettings, profilesProvider, out textCropped);
            if (removeColorProfile)
            {
                textBitmap.ColorProfile = null;
            }

            cacheFileId = CreateFileId(itemHandler.GetMD5(dpi), removeColorProfile);
            return textBitmap;
        }

        private static string CreateFileId(string hash, bool removeColorProfile)
        {
            return string.Format(CultureInfo.InvariantCulture, "txt{0}{1}.{2}", hash, removeColorProfile ? "_noprofile" : "",
                _fileFormat.GetImageExtension());
        }

        /// <summary>
        /// Gets text bitmap for itemHandler 
        /// </summary>
        public Bitmap GetTextBitmap(BaseTextItemHandler itemHandler, float dpi,
            Point location, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool extendBitmap = false)
        {
            return GetTextBitmap(itemHandler, dpi, location, extendBitmap, colorSettings, profilesProvider, out _);
        }

        private Bitmap GetTextBitmap(BaseTextItemHandler itemHandler, float dpi,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped)
        {
            // Default drawing places the text at (1,1) without extending the bitmap, so its size
            // is just the ceiling of the measured size.
            return GetTextBitmap(itemHandler, dpi, new Point(1, 1), false, colorSettings, profilesProvider, out textCropped);
        }

        private Bitmap GetTextBitmap(BaseTextItemHandler itemHandler, float dpi, Point location,
            bool extendBitmap, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped)
        {
            if (itemHandler == null)
            {
                throw new ArgumentNullException(nameof(itemHandler));
            }

            if (dpi <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dpi));
            }
            var textRectangle = itemHandler.MeasureText(out textCropped, dpi, true);
            // With extendBitmap, location is added as a margin on both sides: width 100.2 with
            // location (1,1) gives ceil(102.2) = 103 pixels.
            var bitmapWidth = (int)Math.Ceiling(textRectangle.Width + (extendBitmap ? location.X * 2 : 0));
            var bitmapHeight = (int)Math.Ceiling(textRectangle.Height + (extendBitmap ? location.Y * 2 : 0));

            if (textRectangle.IsEmpty)
            {
                throw new InvalidOperationException("TextRenderer cannot write a text bitmap because it is empty");
            }

            // The ratio is the requested DPI over the handler's target DPI; with 144 and 72 it is
            // 2, and drawing is scaled by that factor.
            var dpiRatio = (float?)(dpi / itemHandler.TargetDpi) ?? 1;

            var bitmap = new Bitmap(bitmapWidth, bitmapHeight,
                    PixelFormatConverter.ToGm(_colorManagement.GetPixelFormat(_colorSpace.ToModel(), true)), RgbColor.Transparent)
            {
                // While drawing, the bitmap reports dpi / ratio, which equals the handler's target
                // DPI (72 in the example); the requested DPI is set once drawing is done.
                DpiX = dpi / dpiRatio,
                DpiY = dpi / dpiRatio,
                ColorProfile = _colorManagement.GetProfileOrDefault(_colorSpace.ToModel(), colorSettings.SourceProfiles)
            };

            DrawTextOnBitmap(bitmap, textRectangle, location, dpiRatio, itemHandler, colorSettings,
                profilesProvider);
            bitmap.DpiX = dpi;
            bitmap.DpiY = dpi;
            return bitmap;
        }

        private void DrawTextOnBitmap(Bitmap textBitmap, RectangleF rect, PointF location, float scale, BaseTextItemHandler itemHandler,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider)
        {
            using (var gr = textBitmap.GetAdvancedGraphics())
            {
                // Moves the measured rectangle's corner to location, so text measured from a
                // non-zero origin still starts inside the bitmap.
                gr.Transform.Translate(-rect.X + location.X, -rect.Y + location.Y);
                // Scaling is skipped when the ratio equals 1 within float tolerance.
                if (!MathUtils.EqualsOfFloatNumbers(scale, 1))
                {
                    gr.Transform.Scale(scale, scale);
                }

                //draw text without rotation and opacity
                var angle = (float)itemHandler.Angle;
                var opacity = itemHandler.Opacity;

                // Opacity and angle are neutralized for drawing and put back afterwards, leaving
                // the handler as it was once the call returns normally.
                itemHandler.Opacity = 1;
                RotateItemHandler(itemHandler, -angle);
                itemHandler.DrawText(gr, colorSettings, PixelFormatConverter.ToModel(textBitmap.PixelFormat), profilesProvider, false);
                itemHandler.Opacity = opacity;
                RotateItemHandler(itemHandler, angle);
            }
        }

        private static void RotateItemHandler(BaseTextItemHandler itemHandler, float angle)
        {
            itemHandler.Transform.Update(angle: itemHandler.Angle + angle);
            // For wrapped handlers, the wrapping path is rotated by the same delta about the
            // handler's drawing rotation center, so it turns together with the text.
            var buffer = itemHandler.GetDrawingRotationCenter(72);
            //Rotate background rectangle with text to test crop
            (itemHandler as IWrappedTextItemHandler)?.WrappingPath?.RotateAt(angle, buffer);
        }
    }
}
