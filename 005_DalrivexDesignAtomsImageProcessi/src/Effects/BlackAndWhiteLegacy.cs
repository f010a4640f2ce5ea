/*
 * Builds a thresholding chain that reduces an image to pure black and white, starting from the
 * state the current pipeline leaves it in. The chain flattens alpha onto white, expands indexed
 * formats to 24bpp RGB, smooths with a median filter and raises contrast. It then applies a step
 * lookup table whose cut point is the image's mean luminosity, and finally converts to 1bpp. To
 * find that mean, CreateLutTransform renders a preview through the current pipeline plus the
 * elements gathered so far, so the cut point adapts to each image.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.ImageProcessing.Effects
{
    /// <summary>The class is needed to convert an image to black and white with live contour.</summary>
    public class BlackAndWhiteLegacy
    {
        /// <summary>
        /// Get the pipeline elements
        /// </summary>
        /// <param name="source">Source image</param>
        /// <param name="currentPipeline">Source image currently applied pipeline</param>
        /// <param name="transparent">Is a live contour need</param>
        /// <returns>Pipeline elements</returns>
        public static IEnumerable<PipelineElement> GetPipelineElements(IImageParams source, Pipeline currentPipeline, bool transparent)
        {
            var result = new List<PipelineElement>();
            // The pixel format the image has after currentPipeline decides which of the
            // normalising steps below are needed.
            var lastPixelformat = currentPipeline.GetLastPixelFormat(source, out var profile);
            if (lastPixelformat.HasAlpha)
            {
                result.Add(new RemoveAlpha(RgbColor.White));
            }

            if (lastPixelformat.IsIndexed)
            {
                var cc = new ColorConverter(PixelFormat.Format24bppRgb);
                result.Add(cc);
            }

            result.Add(new Median(1));
            result.Add(new Contrast(0.35F));
            // CreateLutTransform is called before the LUT is added, so the preview it renders
            // passes through exactly the steps up to and including Contrast.
            result.Add(CreateLutTransform(source, currentPipeline, result));
            result.Add(new ColorConverter(PixelFormat.Format1bppIndexed) { DitheringIntensity = 0.5F });
            
            if (transparent)
            {
                // When transparent is set, the 1-bit output is widened to 32bpp Argb so that
                // Transparentize has an alpha channel to write.
                result.Add(new ColorConverter(PixelFormat.Format32bppArgb));
                result.Add(new Transparentize(RgbColor.Transparent) { Threshold = 0 });
            }

            return result;
        }

        private static LutTransform CreateLutTransform(IImageParams source, Pipeline currentPipeline, List<PipelineElement> result)
        {
            var lt = new LutTransform();
            var lut = new Lut();

            using (var beforeLutBitmap = GetBeforeLutBitmap(source, currentPipeline, result))
            {
                // This cut point is used when the histograms hold no pixels.
                int half = 128;

                //middle gray
                double v = 0;
                long count = 0;
                var hi = beforeLutBitmap.Statistics.GetSumHistogram();

                for (var i = 0; i < hi.Length; i++)
                {
                    count += hi[i];
                    v += i * hi[i];
                }

                if (count > 0)
                {
                    half = System.Convert.ToInt32(v / count);
                }



                // luminosity                
                var histogram = beforeLutBitmap.Statistics.GetLuminosityHistogram();

                count = 0;
                v = 0;
                // The mean is the sum of each level times its pixel count, divided by the total
                // count. For example, three pixels at 50 and one at 250 give 400 / 4 = 100.
                for (var i = 0; i < histogram.Length; i++)
                {
                    count += histogram[i];
                    v += i * histogram[i];
                }

                if (count > 0)
                {
                    half = System.Convert.ToInt32(v / count);
                }

                // Step curve: inputs 0 to half map to 0, and half+1 to 255 map to 255. With half
                // at 100, level 100 turns black and level 101 turns white.
                lut.SetPoint(0, 0);
                lut.SetPoint(half, 0);
                lut.SetPoint(half + 1, 255);
                lut.SetPoint(255, 255);

                lut.InterpolationMode = LutInterpolationMode.Default;

                lt.Lut = lut;
                return lt;
            }
        }

        /// <summary>
        /// Renders the preview used for the histograms; the caller disposes the returned bitmap.
        /// </summary>
        private static Bitmap GetBeforeLutBitmap(IImageParams source, Pipeline currentPipeline, List<PipelineElement> currentResult)
        {
            var bitmap = new Bitmap();

            var pipeline = new Pipeline();
            foreach (PipelineElement e in currentPipeline)
            {
                pipeline.Add(e);
            }

            var sourcePixelFormat = currentPipeline.GetLastPixelFormat(source, out var profile);
            currentResult.ForEach(pipeline.Add);

            // Non-RGB output is converted to 24bpp RGB before rendering, so the histograms are
            // taken from RGB data.
            if (!sourcePixelFormat.IsRgb)
            {
                pipeline.Add(new ColorConverter(PixelFormat.Format24bppRgb));
            }

            Pipeline.Run(pipeline + bitmap);
            return bitmap;
        }
    }
}
