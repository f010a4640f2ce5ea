/*
 * Contract for computing the GradientVector of a GrayscaleBitmap at one integer pixel position.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies
{
    public interface IColorGradientStrategy
    {
        GradientVector GetGradientAt(GrayscaleBitmap bitmap, int x, int y);
    }
}
