namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// Rotation of rendered output; the value is the clockwise angle in degrees. Auto turns a
    /// surface back by its own rotation.
    /// </summary>
    public enum RotationType
    {
        None = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270,
        Auto = -1
    }
}
