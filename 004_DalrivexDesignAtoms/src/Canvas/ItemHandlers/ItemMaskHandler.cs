/*
 * Turns a vector clipping path into a grayscale mask pipeline element. The path is filled white on
 * black over the page, then cropped to the image rectangle and passed to ScaleAlpha. Every
 * disposable created is added to deps so the caller can dispose of them after the pipeline runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using Rectangle = System.Drawing.Rectangle;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;


namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ItemMaskHandler
    {
        public static PipelineElement ConvertClippingPathToRasterMask(Path clippingPath, Rectangle imageRectangle,
            IImageParams destImageParams, float dpi, IList<IDisposable> deps)
        {
            var pageRectangle = new Rectangle(0, 0, destImageParams.Width, destImageParams.Height);

            // Example: imageRectangle at X = -20 on a 100-wide page gives a union 120 wide; dx =
            // 20 shifts the path and image right so everything fits the 0–120 canvas. Only Width
            // and Height of the union are used below.
            if (!pageRectangle.Contains(imageRectangle)) //check for large bleeds
            {
                pageRectangle = Rectangle.Union(pageRectangle, imageRectangle);
                int dx = 0;
                int dy = 0;
                if (imageRectangle.X < 0)
                    dx = Math.Abs(imageRectangle.X);
                if (imageRectangle.Y < 0)
                    dy = Math.Abs(imageRectangle.Y);
                if (dx != 0 || dy != 0)
                {
                    clippingPath.Translate(dx, dy);
                    imageRectangle.Offset(dx, dy);
                }
            }

            var clippingGc = new GraphicsContainer(pageRectangle.Width, pageRectangle.Height, dpi, dpi);
            var g = clippingGc.GetGraphics();
            g.FillPath(new SolidBrush(RgbColor.White), clippingPath);
            // Black background with a white-filled path: pixels inside the path are 255 and pixels
            // outside are 0.
            var imgGen = new ImageGenerator(clippingGc, PixelFormat.Format8bppGrayscale, RgbColor.Black);

            var cropTransform = new Crop(imageRectangle);
            imgGen.Receivers.Add(cropTransform);

            var alphaMask = new ScaleAlpha(imgGen);

            deps.Add(clippingGc);
            deps.Add(g);
            deps.Add(imgGen);
            deps.Add(cropTransform);
            deps.Add(alphaMask);

            return alphaMask;
        }
    }
}
