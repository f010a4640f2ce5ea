/*
 * Converts a GraphicsMill bitmap into the GrayscaleBitmap model, with one GrayscalePixel per pixel
 * that carries lightness and alpha.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.GraphicsMill;
using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.Extensions
{
    public static class BitmapExtensionMethods
    {
        public static GrayscaleBitmap ToGrayscaleBitmap(this Bitmap bitmap)
        {
            // The conversion runs on a copy, which leaves the caller's bitmap untouched; the copy
            // is disposed once the array is built.
            using (Bitmap converted = new Bitmap(bitmap))
            {
                converted.ColorManagement.Convert(PixelFormat.Format16bppAgrayscale);
                // The array is indexed [x, y], column first, matching the loops below.
                var pixels = new GrayscalePixel[bitmap.Width, bitmap.Height];

                for (int x = 0; x < converted.Width; x++)
                {
                    for (int y = 0; y < converted.Height; y++)
                    {
                        var gmPixel = converted.GetPixel(x, y);
                        pixels[x, y] = GetGrayscalePixel(gmPixel);
                    }
                }

                return new GrayscaleBitmap(pixels);
            }
        }

        private static GrayscalePixel GetGrayscalePixel(Color color)
        {
            // After the 16bpp Agrayscale conversion every pixel is expected to be grayscale; any
            // other color raises ArgumentException.
            if (!(color is GrayscaleColor))
                throw new ArgumentException("The color must be a Grayscale color");

            var grayscaleColor = (GrayscaleColor)color;
            return new GrayscalePixel(grayscaleColor.L, grayscaleColor.A);
        }
    }
}
