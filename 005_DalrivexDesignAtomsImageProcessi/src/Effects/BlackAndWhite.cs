/*
 * Turns an image into a two-tone, dithered picture using GraphicsMill pipelines. The larger
 * GetPipelineElements overload builds the shared chain: flatten alpha onto white, dither to a
 * 1-bit palette, convert to a target pixel format and optionally make white transparent.
 * GetProcessedBitmap runs that chain over a Bitmap. GetBitmap appends it to an existing pipeline,
 * then recolors the output when the final color is a spot or CMYK color. Each call builds and runs
 * its own Pipeline, so calls share no state.
 */
using System.Collections;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.ImageProcessing.Effects
{
    using Color = Dalrivex.GraphicsMill.Color;

    /// <summary>The class is needed to convert an image to black and white.</summary>
    public class BlackAndWhite
    {
        /// <summary>
        /// Get bitmap with black and white transform effect
        /// </summary>
        /// <param name="bitmap">Input image</param>
        /// <param name="ditheringType">Dithering type</param>
        /// <param name="intensity">Dithering intensity</param>
        /// <param name="transparent">Result image will be Argb</param>
        /// <returns>Image</returns>
        public static Bitmap GetProcessedBitmap(Bitmap bitmap, DitheringType ditheringType, float intensity, bool transparent)
        {
            // This empty bitmap is the pipeline's sink; the run fills it, and it becomes the
            // returned image.
            var result = new Bitmap();
            var source = bitmap;

            var pipeline = new Pipeline(source);
            // The elements use the source bitmap's own pixel format, so the output keeps that
            // format rather than the Argb format used by the shorter overload.
            var pipelineElements = GetPipelineElements(pipeline, bitmap.PixelFormat, ditheringType, intensity, transparent);

            foreach (var e in pipelineElements)
            {
                pipeline.Add(e);
            }

            // The sink must be added last so that it receives the output of every transform.
            pipeline.Add(result);

            try
            {
                pipeline.Run();
                bitmap = result;
            }
            catch
            {
                // On failure the half-filled result is released before the exception reaches the
                // caller.
                result.Dispose();
                throw;
            }
            finally
            {
                // Source and result are removed first so that DisposeAllElements frees only the
                // transforms built here, leaving the caller's bitmap and the returned bitmap
                // alive.
                pipeline.Remove(source);
                pipeline.Remove(result);
                pipeline.DisposeAllElements();
            }

            return result;
        }

        /// <summary>
        /// Get the pipeline elements.
        /// </summary>
        /// <param name="pipeline">Execution pipeline.</param>
        /// <param name="ditheringType">Dithering type.</param>
        /// <param name="intensity">Dithering intensity.</param>
        /// <param name="transparent">Is a live contour need.</param>
        /// <param name="finalColor">Final color.</param>
        /// <returns>Pipeline elements.</returns>
        public static IEnumerable<PipelineElement> GetPipelineElements(Pipeline pipeline, DitheringType ditheringType, float intensity, bool transparent, RgbColor finalColor = null)
        {
            // Fixes the converted output to 32bpp Argb; the CMYK step in GetBitmap compares the
            // finished pixels with RgbColor black, white and transparency.
            return GetPipelineElements(pipeline, PixelFormat.Format32bppArgb, ditheringType, intensity, transparent, finalColor);
        }

        /// <summary>
        /// Gets the bitmap by pipeline.
        /// </summary>
        /// <param name="sourcePipeline">Execution pipeline.</param>
        /// <param name="ditheringType">Dithering type.</param>
        /// <param name="intensity">Dithering intensity.</param>
        /// <param name="transparent">Is a live contour need.</param>
        /// <param name="finalColor">Final color.</param>
        /// <returns>Processed bitmap.</returns>
        public static Bitmap GetBitmap(Pipeline sourcePipeline, DitheringType ditheringType = DitheringType.Atkinson, float intensity = 0.7f, bool transparent = false, Color finalColor = null)
        {
            // Get the pipeline elements.
            var pipelineElements = GetPipelineElements(sourcePipeline, ditheringType, intensity, transparent, finalColor as RgbColor);

            // The new pipeline starts from sourcePipeline. For spot and CMYK final colors the "as
            // RgbColor" cast above gives null, so the dither uses the plain black-and-white
            // palette and recoloring happens later.
            var pipeline = new Pipeline(sourcePipeline);
            foreach (var e in pipelineElements)
            {
                pipeline.Add(e);
            }

            // Spot path: the two-tone output is converted to a spot-ink format with the color's
            // ink, 16bpp with alpha when transparent is set and 8bpp otherwise.
            var result = finalColor as SpotColor;
            if (result != null)
            {
                var defaultInkColorConverter = new ColorConverter
                {
                    DestinationPixelFormat = transparent ? PixelFormat.Format16bppAspot : PixelFormat.Format8bppSpot,
                    Dithering = DitheringType.Default,
                    Ink = result.Ink
                };

                // Invert runs before the spot conversion, so the conversion receives the image
                // with black and white swapped.
                pipeline.Add(new Invert());
                pipeline.Add(defaultInkColorConverter);
            }

            var bitmap = new Bitmap();

            pipeline.Add(bitmap);
            pipeline.Run();

            // The CMYK path works on the finished pixels after the run; the intermediate bitmap is
            // disposed once its CMYK copy exists.
            var cmykResult = finalColor as CmykColor;
            if (cmykResult != null)
            {
                var cmykBitmap = ConvertBlackAndWhiteBitmapToCmyk(bitmap, cmykResult);
                bitmap.Dispose();
                bitmap = cmykBitmap;
            }

            return bitmap;
        }

        /// <summary>
        /// Get the pipeline elements
        /// </summary>
        /// <param name="pipeline">Execution pipeline</param>
        /// <param name="pixelFormat">Result bitmap pixel format</param>
        /// <param name="ditheringType">Dithering type</param>
        /// <param name="intensity">Dithering intensity</param>
        /// <param name="transparent">Is a live contour need</param>
        /// <param name="finalColor">Final color</param>
        /// <returns>Pipeline elements</returns>
        public static IEnumerable<PipelineElement> GetPipelineElements(Pipeline pipeline, PixelFormat pixelFormat, DitheringType ditheringType, float intensity, bool transparent, RgbColor finalColor = null)
        {
            var result = new List<PipelineElement>();

            // Alpha is flattened onto white before dithering, so transparent areas end up white.
            if (pipeline.HasAlphaChannel())
            {
                result.Add(new RemoveAlpha(RgbColor.White));
            }

            // Dithering to 1bpp indexed reduces every pixel to one of the two palette entries; the
            // intensity is passed to the converter unchanged.
            var ditheringConverter = new ColorConverter(PixelFormat.Format1bppIndexed);
            ditheringConverter.Dithering = ditheringType;
            ditheringConverter.DitheringIntensity = intensity;

            // With an RGB final color, that color replaces the dark entry, so the dither yields
            // finalColor and white instead of black and white.
            if (finalColor != null)
            {
                ditheringConverter.Palette = new ColorPalette(new[] { finalColor, RgbColor.White });
            }
            else
            {
                ditheringConverter.Palette = new ColorPalette(ColorPaletteType.BlackWhite);
            }

            result.Add(ditheringConverter);
            // Widens the 1-bit result to the requested pixel format for later steps and callers.
            result.Add(new ColorConverter(pixelFormat));

            if (transparent)
            {
                // A zero threshold makes only pure white transparent, so pixels in the dark or
                // final color stay opaque.
                result.Add(new Transparentize(RgbColor.White) { Threshold = 0 });
            }

            return result;
        }

        /// <summary>
        /// Copies a two-tone RGB bitmap pixel by pixel into a 40bpp Acmyk bitmap of the same size
        /// and resolution.
        /// </summary>
        private static Bitmap ConvertBlackAndWhiteBitmapToCmyk(Bitmap source, CmykColor color)
        {
            var result = new Bitmap(source.Width, source.Height, PixelFormat.Format40bppAcmyk);
            result.DpiX = source.DpiX;
            result.DpiY = source.DpiY;

            // White pixels get zero on all four ink channels; transparent pixels get the
            // five-component color with every component zero.
            var whitePixelColor = new CmykColor(0, 0, 0, 0);
            var emptyPixelColor = new CmykColor(0, 0, 0, 0, 0);

            // The outer loop walks rows and the inner loop columns; x holds the row and y the
            // column, so GetPixel and SetPixel take (y, x).
            for (var x = 0; x < source.Height; x++)
            {
                for (var y = 0; y < source.Width; y++)
                {
                    var sourcePixelColor = source.GetPixel(y, x);

                    // Black pixels take the requested CMYK color. Pixels that are neither black,
                    // white nor transparent are not written.
                    if (sourcePixelColor == RgbColor.Black)
                    {
                        result.SetPixel(y, x, color);
                    }

                    if (sourcePixelColor == RgbColor.White)
                    {
                        result.SetPixel(y, x, whitePixelColor);
                    }
                    else if (sourcePixelColor.IsTransparent)
                    {
                        result.SetPixel(y, x, emptyPixelColor);
                    }
                }
            }

            return result;
        }
    }
}
