namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents an invert transform.
    /// </summary>
    public sealed class Invert : MaskTransform
    {
        /// <summary>
        /// Represents a constructor of the Invert transform.
        /// </summary>
        public Invert()
            : base("Invert")
        {
        }
    
        /// <summary>Inverts each colour channel; alpha is kept.</summary>
        internal override Bitmap Process(Bitmap image)
        {
            return new LutTransform(InvertedLut()).Process(image);
        }

        private static Lut InvertedLut()
        {
            Lut lut = new Lut();
            for (int i = 0; i < lut.Length; i++)
            {
                lut[i] = 255 - i;
            }
            return lut;
        }
    }
}
