namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// How the items of a surface container are rendered: normally, as a grayscale or
    /// solid-colour channel, or only in print output.
    /// </summary>
    public enum RenderingType
    {
        Normal,
        Grayscale,
        Solid,
        Printing
    }
}
