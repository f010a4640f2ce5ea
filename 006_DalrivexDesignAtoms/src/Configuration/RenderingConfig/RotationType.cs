namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// Rotation of rendered output.
    /// </summary>
    public enum RotationType
    {
        None,
        Rotate90,
        Rotate180,
        Rotate270
    }
}
