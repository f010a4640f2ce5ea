namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    /// <summary>
    /// Luminance and alpha of one pixel.
    /// </summary>
    public struct GrayscalePixel
    {
        public GrayscalePixel(byte l, byte a)
        {
            L = l;
            A = a;
        }

        public byte L { get; }

        public byte A { get; }
    }
}
