namespace Dalrivex.DesignAtoms.Model.Utils
{
    /// <summary>
    /// Colour helpers of the model.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Both null counts as equal; otherwise the colours must be of the same kind with the same
        /// channels, alpha and profile.
        /// </summary>
        public static bool EqualsOfColor(Color.Color color1, Color.Color color2)
        {
            if (ReferenceEquals(color1, color2))
                return true;
            if (color1 == null || color2 == null)
                return false;
            return color1.Equals(color2);
        }
    }
}
