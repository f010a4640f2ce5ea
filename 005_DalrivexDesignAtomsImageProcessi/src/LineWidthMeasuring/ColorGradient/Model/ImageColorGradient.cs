namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    /// <summary>
    /// The colour gradient of every pixel of an image, indexed [x, y].
    /// </summary>
    public class ImageColorGradient
    {
        private readonly GradientVector[,] _gradients;

        public ImageColorGradient(GradientVector[,] gradients)
        {
            _gradients = gradients;
        }

        public int Width => _gradients.GetLength(0);

        public int Height => _gradients.GetLength(1);

        public bool Contains(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }

        public GradientVector GetGradientAt(int x, int y)
        {
            return _gradients[x, y];
        }
    }
}
