namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    /// <summary>
    /// Grayscale pixels indexed [x, y].
    /// </summary>
    public class GrayscaleBitmap
    {
        private readonly GrayscalePixel[,] _pixels;

        public GrayscaleBitmap(GrayscalePixel[,] pixels)
        {
            _pixels = pixels;
        }

        public int Width => _pixels.GetLength(0);

        public int Height => _pixels.GetLength(1);

        public GrayscalePixel this[int x, int y] => _pixels[x, y];
    }
}
