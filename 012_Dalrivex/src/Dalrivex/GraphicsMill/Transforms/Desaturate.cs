namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents a transform intended to convert a color image into grayscale one.
    /// </summary>
    /// <remarks>
    /// <para>This transform removes all color from the image converting it into grayscale one.</para>
    /// </remarks>
    public sealed class Desaturate : MaskTransform
    {
        /// <summary>
        /// Initializes a new instance of the Desaturate class.
        /// </summary>
        public Desaturate()
            : base("Desaturate")
        {
        }
    }
}
