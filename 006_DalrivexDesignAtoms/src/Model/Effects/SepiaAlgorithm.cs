namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// The algorithm a sepia filter uses.
    /// </summary>
    public enum SepiaAlgorithm
    {
        ColorMatrix,
        GIMP_FINITE,
        Vintage1
    }
}
