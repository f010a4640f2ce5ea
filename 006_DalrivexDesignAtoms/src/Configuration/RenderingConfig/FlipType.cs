namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// Flip of rendered output.
    /// </summary>
    public enum FlipType
    {
        None,
        Horizontal,
        Vertical,
        Diagonal
    }
}
