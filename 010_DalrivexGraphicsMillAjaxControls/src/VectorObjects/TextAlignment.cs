namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Which side of a text object stays in place when its measured width changes.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
