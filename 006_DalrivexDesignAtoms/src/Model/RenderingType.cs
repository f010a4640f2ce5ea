namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// How the items of a surface container are rendered: normally, or as a grayscale or solid-colour channel.
    /// </summary>
    public enum RenderingType
    {
        Normal,
        Grayscale,
        Solid
    }
}
