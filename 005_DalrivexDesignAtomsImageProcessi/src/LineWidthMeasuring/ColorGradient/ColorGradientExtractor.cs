using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient
{
    /// <summary>
    /// Computes the gradient of every pixel of a bitmap with the given strategy.
    /// </summary>
    public class ColorGradientExtractor
    {
        private readonly IColorGradientStrategy _strategy;

        public ColorGradientExtractor(IColorGradientStrategy strategy)
        {
            _strategy = strategy;
        }

        public ImageColorGradient GetColorGradient(GrayscaleBitmap bitmap)
        {
            var gradients = new GradientVector[bitmap.Width, bitmap.Height];
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    gradients[x, y] = _strategy.GetGradientAt(bitmap, x, y);
                }
            }

            return new ImageColorGradient(gradients);
        }
    }
}
