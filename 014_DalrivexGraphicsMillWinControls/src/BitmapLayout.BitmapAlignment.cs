/*
 * Defines the nine places a bitmap can sit inside a control, each pairing one horizontal place
 * (left, center or right) with one vertical place (top, center or bottom). The Description
 * attributes hold the text that System.ComponentModel readers, such as a property grid, show for
 * the type and for each value.
 */
using System.ComponentModel;

namespace Dalrivex.GraphicsMill.WinControls
{
    /// <summary>
    /// Contains possible values for the image alignment inside the control.
    /// </summary>
    [Description("Contains possible values for the image alignment inside the control.")]
    public enum BitmapAlignment
    {
        /// <summary>
        /// LeftTop is the first member and has no explicit value, so it is 0 and is what an unset
        /// BitmapAlignment field holds.
        /// </summary>
        [Description("The bitmap is aligned by the left side horizontally and by the top vertically.")]
        LeftTop,

        [Description("The bitmap is aligned by the left side horizontally and by the center vertically.")]
        LeftCenter,

        [Description("The bitmap is aligned by the left side horizontally and by the bottom vertically.")]
        LeftBottom,

        [Description("The bitmap is aligned by the center horizontally and by the top vertically.")]
        CenterTop,

        /// <summary>
        /// Values run through the left column, then the center column, then the right column, each
        /// ordered top, center, bottom, so CenterCenter is 4, the middle of the implicit values 0
        /// to 8.
        /// </summary>
        [Description("The bitmap is aligned by the center horizontally and by the center vertically.")]
        CenterCenter,

        [Description("The bitmap is aligned by the center horizontally and by the bottom vertically.")]
        CenterBottom,

        [Description("The bitmap is aligned by the right side horizontally and by the top vertically.")]
        RightTop,

        [Description("The bitmap is aligned by the right side horizontally and by the center vertically.")]
        RightCenter,

        [Description("The bitmap is aligned by the right side horizontally and by the bottom vertically.")]
        RightBottom
    }
}
