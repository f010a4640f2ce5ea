namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// A size of the design model in points.
    /// </summary>
    public class SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }
}
