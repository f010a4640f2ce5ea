/*
 * Contract that draws an ImageColorGradient onto a given Bitmap.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ImageProcessing.Vizualization
{
    public interface IColorGradientRenderer
    {
        void DrawColorGradient(Bitmap bitmap, ImageColorGradient colorGradient);
    }
}
