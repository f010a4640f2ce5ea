/*
 * Renders preview images of fonts identified by PostScript name, returning encoded streams or, for
 * a batch of items, a Bitmap. The simple form takes only size, text and scale, while the advanced
 * form adds width limits, alignment, background and output format, with PNG output and centered,
 * top-aligned text as its defaults.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Drawing;
using VerticalAlignment = Dalrivex.GraphicsMill.AdvancedDrawing.VerticalAlignment;
using Dalrivex.DesignEditor.Code.Model;
using System.IO;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;

namespace Dalrivex.DesignEditor.Code
{
    public interface IFontPreviewService
    {
        Stream GetFontPreview(string fontPsName, float fontSize, string previewText, float scale);
        Bitmap DrawBatchFontPreviewOnBitmap(IEnumerable<FontPreviewItem> items, float fontSize, int itemWidth, int itemHeight, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center, VerticalAlignment verticalAlignment = VerticalAlignment.Top, RgbColor background = null, IMethodMeasurer methodMeasurer = null);

        /// <summary>
        /// maxWidth, width and height default to zero and background to null; what zero means is
        /// left to the implementation.
        /// </summary>
        Stream GetAdvancedFontPreview(string fontPsName, float fontSize, string previewText,
            int maxWidth = 0, int width = 0, int height = 0,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment verticalAlignment = VerticalAlignment.Top,
            RgbColor background = null,
            FileFormat format = FileFormat.Png,
            IMethodMeasurer methodMeasurer = null);
    }
}
