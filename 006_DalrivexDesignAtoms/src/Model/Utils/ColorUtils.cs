namespace Dalrivex.DesignAtoms.Model.Utils
{
    /// <summary>
    /// Colour helpers of the model.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Both null counts as equal; otherwise the colours must be of the same kind with the same
        /// channels, alpha and profile (model colours and imaging-library colours alike).
        /// </summary>
        public static bool EqualsOfColor<TColor>(TColor color1, TColor color2) where TColor : class
        {
            if (ReferenceEquals(color1, color2))
                return true;
            if (color1 == null || color2 == null)
                return false;
            return color1.Equals(color2);
        }
    }
}
