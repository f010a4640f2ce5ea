namespace Dalrivex.GraphicsMill.Drawing
{
    /// <summary>Horizontal placement of an item inside the area given to it.</summary>
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
