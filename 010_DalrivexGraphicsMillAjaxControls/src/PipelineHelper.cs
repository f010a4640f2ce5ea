/*
 * Builds a mask stage for an image pipeline. It generates a blank canvas of the given size in a
 * layout that suits the colour space, fills the callback's clip path onto it, and wraps the result
 * in an intersect Combiner placed at the origin. The callback runs in each drawer's BeginDraw, and
 * the path is disposed in EndDraw, so the callback must return a new path on every call. RGB and
 * grayscale draw one image, while CMYK builds five one-channel pipelines and merges them.
 */
using System;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using CombineMode = Dalrivex.GraphicsMill.Transforms.CombineMode;

    static class PipelineHelper
    {
        /// <summary>
        /// Only the pipeline objects are set up here, so getClipPath is not called until the
        /// pipeline runs.
        /// </summary>
        public static Combiner MaskTransform(int width, int height, ColorSpace colorSpace, Func<GraphicsPath> getClipPath)
        {
            Pipeline maskPipeline = new Pipeline();
            // For RGB, a fully transparent 32bpp ARGB canvas gets the path filled in opaque white,
            // so the mask is opaque only inside the path.
            if (colorSpace == ColorSpace.Rgb) 
            {
                maskPipeline.Add(new ImageGenerator(width, height, PixelFormat.Format32bppArgb, System.Drawing.Color.Empty));
                var drawer = new GdiPlusGraphicsDrawer();
                // The three handlers of this drawer share this variable, which holds a path only
                // between BeginDraw and EndDraw.
                GraphicsPath clipPath = null;
                drawer.BeginDraw += (object sender, BeginDrawEventArgs e) => 
                {
                    clipPath = getClipPath();
                };
                drawer.Draw += (object sender, GdiPlusGraphicsDrawEventArgs e) =>
                {
                    // High-quality smoothing and pixel offset antialias the path edge, so border
                    // pixels get partial coverage instead of a hard step.
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    using (var clipBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
                    {
                        e.Graphics.FillPath(clipBrush, clipPath);
                    }
                };
                drawer.EndDraw += (object sender, EndDrawEventArgs e) => 
                {
                    // Each draw owns the path it took from the callback, so a callback that
                    // returns one cached instance would hand back a disposed path on the next run.
                    if (clipPath != null)
                    {
                        clipPath.Dispose();
                        clipPath = null;
                    }
                };
                maskPipeline.Add(drawer);
            }
            else if (colorSpace == ColorSpace.Cmyk) 
            {
                // There are five planes: index 0 feeds alpha, and 1 to 4 feed C, M, Y and K, as
                // assigned below.
                const int ChannelCount = 5;
                var channelPipelines = new Pipeline[ChannelCount];
                for (var i = 0; i < channelPipelines.Length; ++i) 
                {
                    var channelPipeline = new Pipeline();
                    // Each plane starts white and gets the path in black, so after the grayscale
                    // conversion the path area is 0 and the rest is 255.
                    channelPipeline.Add(new ImageGenerator(width, height, PixelFormat.Format24bppRgb, System.Drawing.Color.FromArgb(0, 255, 255, 255)));
                    var drawer = new GdiPlusGraphicsDrawer();
                    channelPipeline.Add(drawer);
                    // Declared inside the loop, so each drawer captures its own variable and
                    // getClipPath is called once per plane, five times per run.
                    GraphicsPath clipPath = null;
                    drawer.BeginDraw += (object sender, BeginDrawEventArgs e) =>
                    {
                        clipPath = getClipPath();
                    };
                    drawer.Draw += (object sender, GdiPlusGraphicsDrawEventArgs e) =>
                    {
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        using (var clipBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black))
                        {
                            e.Graphics.FillPath(clipBrush, clipPath);
                        }
                    };
                    drawer.EndDraw += (object sender, EndDrawEventArgs e) =>
                    {
                        if (clipPath != null)
                        {
                            clipPath.Dispose();
                            clipPath = null;
                        }
                    };
                    channelPipeline.Add(new ColorConverter(PixelFormat.Format8bppGrayscale));
                    // Only the alpha plane is inverted, which makes its path area 255 and the
                    // outside 0, while the C, M, Y and K planes stay 0 inside the path.
                    if (i == 0)
                    {
                        channelPipeline.Add(new Invert());
                    }
                    channelPipelines[i] = channelPipeline;
                }
                var pipeline = new CmykChannelCombiner();
                pipeline.A = channelPipelines[0];
                pipeline.C = channelPipelines[1];
                pipeline.M = channelPipelines[2];
                pipeline.Y = channelPipelines[3];
                pipeline.K = channelPipelines[4];
                pipeline.AutoDisposeSources = true;
                maskPipeline.Add(pipeline);
            }
            else if (colorSpace == ColorSpace.Grayscale)
            {
                // Grayscale repeats the RGB drawing, then converts to 16bpp alpha-grayscale so the
                // transparency outside the path is kept.
                maskPipeline.Add(new ImageGenerator(width, height, PixelFormat.Format32bppArgb, System.Drawing.Color.Empty));
                var drawer = new GdiPlusGraphicsDrawer();
                maskPipeline.Add(drawer);
                GraphicsPath clipPath = null;
                drawer.BeginDraw += (object sender, BeginDrawEventArgs e) =>
                {
                    clipPath = getClipPath();
                };
                drawer.Draw += (object sender, GdiPlusGraphicsDrawEventArgs e) =>
                {
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    using (var clipBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
                    {
                        e.Graphics.FillPath(clipBrush, clipPath);
                    }
                };
                drawer.EndDraw += (object sender, EndDrawEventArgs e) =>
                {
                    if (clipPath != null)
                    {
                        clipPath.Dispose();
                        clipPath = null;
                    }
                };
                maskPipeline.Add(new ColorConverter(PixelFormat.Format16bppAgrayscale));
            }
            else
            {
                // Any colour space other than RGB, CMYK or grayscale ends here.
                throw new UnsupportedPixelFormatException();
            }
            return new Combiner(CombineMode.Intersect, maskPipeline, true) { X = 0, Y = 0 };
        }
    }
}
