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
    }
}
