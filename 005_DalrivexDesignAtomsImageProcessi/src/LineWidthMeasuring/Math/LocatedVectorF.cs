namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math
{
    /// <summary>
    /// A vector attached to a point, e.g. a normal at a point of a path.
    /// </summary>
    public class LocatedVectorF
    {
        public LocatedVectorF(VectorF location, VectorF vector)
        {
            Location = location;
            Vector = vector;
        }

        public VectorF Location { get; }

        public VectorF Vector { get; }
    }
}
