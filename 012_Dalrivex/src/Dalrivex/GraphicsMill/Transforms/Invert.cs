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
    }
}
