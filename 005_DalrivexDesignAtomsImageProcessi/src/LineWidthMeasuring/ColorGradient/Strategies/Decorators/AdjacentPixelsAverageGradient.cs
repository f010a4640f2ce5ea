using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies.Decorators
{
    /// <summary>
    /// Averages the inner strategy's gradient over the pixel and its eight neighbours inside the
    /// bitmap, smoothing noise.
    /// </summary>
    public class AdjacentPixelsAverageGradient : IColorGradientStrategy
    {
        private readonly IColorGradientStrategy _inner;

        public AdjacentPixelsAverageGradient(IColorGradientStrategy inner)
        {
            _inner = inner;
        }

        public GradientVector GetGradientAt(GrayscaleBitmap bitmap, int x, int y)
        {
            int lx = 0, ly = 0, ax = 0, ay = 0, count = 0;
            for (int i = x - 1; i <= x + 1; i++)
            {
                for (int j = y - 1; j <= y + 1; j++)
                {
                    if (i < 0 || j < 0 || i >= bitmap.Width || j >= bitmap.Height)
                        continue;

                    var gradient = _inner.GetGradientAt(bitmap, i, j);
                    lx += gradient.Luminance.X;
                    ly += gradient.Luminance.Y;
                    ax += gradient.Alpha.X;
                    ay += gradient.Alpha.Y;
                    count++;
                }
            }

            return new GradientVector(new VectorInt(lx / count, ly / count), new VectorInt(ax / count, ay / count));
        }
    }
}
