namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes rectangle default config during parse notebook
    /// </summary>
    public class RectangleItemDefaultConfig : ShapeItemDefaultConfig
    {
    }
}
