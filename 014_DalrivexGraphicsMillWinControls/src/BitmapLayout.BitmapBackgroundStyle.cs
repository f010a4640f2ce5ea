/*
 * Lists the three ways the area behind a bitmap can be painted: left as it is, filled with one
 * color, or drawn as a two-color checkerboard. The colors come from the control's BitmapBackColor1
 * and BitmapBackColor2 properties.
 */
using System.ComponentModel;

namespace Dalrivex.GraphicsMill.WinControls
{
    /// <summary>
    /// Contains the values that defines the background of the bitmap.
    /// </summary>
    [Description("Contains the values that defines the background of the bitmap.")]
    public enum BitmapBackgroundStyle
    {
        /// <summary>
        /// None is 0, so an unset field of this type means no separate bitmap background.
        /// </summary>
        [Description("No specific background for the image is used. The background color is the same as a background color of the entire control.")]
        None,

        [Description("The background is filled with the solid color. This color is specified with the BitmapBackColor1 property.")]
        Solid,

        [Description("The checkboard grid is displayed. The primary checkboard color is specified by the BitmapBackColor1 property, the secondary one - by the BitmapBackColor2 property of the control.")]
        Grid
    }
}
