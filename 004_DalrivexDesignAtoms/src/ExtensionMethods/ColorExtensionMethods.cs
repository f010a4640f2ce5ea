using Dalrivex.DesignAtoms.ColorManagement;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    /// <summary>
    /// Converts model colours to imaging-library colours, taking each colour's profile from the
    /// given provider.
    /// </summary>
    public static class ColorExtensionMethods
    {
        private static readonly GmColorConverter _converter = new GmColorConverter();

        /// <summary>
        /// Null gives null; a profile the provider does not know leaves the colour without one.
        /// </summary>
        public static GraphicsMill.Color ToGmColor(this Color color, IColorProfilesProvider profilesProvider)
        {
            return _converter.ToGmColor(color, profilesProvider);
        }

        /// <summary>
        /// Gives the RGB equivalent of an imaging-library colour of any colour space.
        /// </summary>
        public static System.Drawing.Color ToRgbColor(this GraphicsMill.Color color)
        {
            return color.ToGdiplusColor();
        }

        /// <summary>
        /// Writes the colour as a CSS rgba value whose alpha is the colour's own alpha times the opacity.
        /// </summary>
        public static string ToRgbaColor(this System.Drawing.Color color, float opacity)
        {
            var alpha = color.A / 255f * opacity;
            return string.Format("rgba({0},{1},{2},{3})", color.R, color.G, color.B, alpha.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
