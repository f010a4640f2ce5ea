namespace Dalrivex.TextWhizz
{
    /// <summary>Where the lines of a frame sit between its top and bottom.</summary>
    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>The side of a frame that stays in place when the frame grows to fit its text.</summary>
    public enum AutoSizeAnchor
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>Whether a frame grows to fit its text.</summary>
    public enum AutoSizeMode
    {
        None,
        Vertical
    }

    /// <summary>What the distance from the top of a frame to its first baseline is measured by.</summary>
    public enum FirstBaselineOffset
    {
        Ascent,
        LineHeight,
        XHeight,
        EmHeightAscent,
        CapHeight,
        Leading
    }

    /// <summary>The direction lines run in.</summary>
    public enum TextOrientation
    {
        Horizontal,
        Vertical,
        VerticalRotated
    }

    /// <summary>What is done with text that does not fit its frame or path.</summary>
    public enum CopyFittingMode
    {
        None,
        Clip,
        Scale
    }
}
