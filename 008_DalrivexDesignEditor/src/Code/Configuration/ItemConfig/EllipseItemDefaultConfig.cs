namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes ellipse default config
    /// </summary>
    public class EllipseItemDefaultConfig : ShapeItemDefaultConfig
    {
    }
}
