namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// Common RGB colours of the model.
    /// </summary>
    public static class RgbColors
    {
        public static RgbColor Transparent => new RgbColor(255, 255, 255, 0);

        public static RgbColor Black => new RgbColor(0, 0, 0, 255);

        public static RgbColor White => new RgbColor(255, 255, 255, 255);

        public static RgbColor DarkGray => FromGdiPlusColor(System.Drawing.Color.DarkGray);

        public static RgbColor FromGdiPlusColor(System.Drawing.Color color)
        {
            return new RgbColor(color.R, color.G, color.B, color.A);
        }
    }
}
