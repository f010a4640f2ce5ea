/*
 * Lists the ways a text item's text can be laid out.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public enum TextMode
    {
        Bounded,
        Plain,
        Curved,
        AutoScaled,
        PathBounded
    }
}
