using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies
{
    /// <summary>
    /// The gradient at (x, y) is the difference between the right and left neighbours (and lower
    /// and upper ones); outside the bitmap the nearest edge pixel is used.
    /// </summary>
    public class CentralDifferenceGradient : IColorGradientStrategy
    {
        public GradientVector GetGradientAt(GrayscaleBitmap bitmap, int x, int y)
        {
            var left = Get(bitmap, x - 1, y);
            var right = Get(bitmap, x + 1, y);
            var top = Get(bitmap, x, y - 1);
            var bottom = Get(bitmap, x, y + 1);

            return new GradientVector(
                new VectorInt(right.L - left.L, bottom.L - top.L),
                new VectorInt(right.A - left.A, bottom.A - top.A));
        }

        private static GrayscalePixel Get(GrayscaleBitmap bitmap, int x, int y)
        {
            x = x < 0 ? 0 : x >= bitmap.Width ? bitmap.Width - 1 : x;
            y = y < 0 ? 0 : y >= bitmap.Height ? bitmap.Height - 1 : y;
            return bitmap[x, y];
        }
    }
}
