namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// How the corners of a stroke are drawn.
    /// </summary>
    public enum LineJoin
    {
        Miter,
        Round,
        Bevel
    }
}
