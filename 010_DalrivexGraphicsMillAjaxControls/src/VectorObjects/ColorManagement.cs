using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// The canvas's color profiles, given by file name, applied to the color conversions of the
    /// objects' drawing.
    /// </summary>
    public class ColorManagement
    {
        private readonly string _grayscaleProfileFileName;
        private readonly string _rgbProfileFileName;
        private readonly string _cmykProfileFileName;

        public ColorManagement(string grayscaleProfileFileName, string rgbProfileFileName, string cmykProfileFileName, bool isPreview)
        {
            _grayscaleProfileFileName = grayscaleProfileFileName;
            _rgbProfileFileName = rgbProfileFileName;
            _cmykProfileFileName = cmykProfileFileName;
            IsPreview = isPreview;
        }

        /// <summary>
        /// The conversions are for display on screen rather than for output.
        /// </summary>
        public bool IsPreview { get; private set; }

        /// <summary>
        /// The color that stands for "nothing" in the pixel format: transparent where the format
        /// has alpha, else white.
        /// </summary>
        public static Color GetDefaultColor(PixelFormat pixelFormat)
        {
            if (pixelFormat.HasAlpha)
                return RgbColor.Transparent;
            if (pixelFormat.ColorSpace == ColorSpace.Cmyk)
                return new CmykColor(0, 0, 0, 0, 255);
            if (pixelFormat.ColorSpace == ColorSpace.Grayscale)
                return new GrayscaleColor(255, 255);
            return RgbColor.White;
        }

        /// <summary>
        /// The canvas's profile for the color space, or null when it has none.
        /// </summary>
        public ColorProfile GetProfile(ColorSpace colorSpace)
        {
            string profile = colorSpace == ColorSpace.Cmyk ? _cmykProfileFileName
                : colorSpace == ColorSpace.Grayscale ? _grayscaleProfileFileName
                : _rgbProfileFileName;
            return string.IsNullOrEmpty(profile) ? null : new ColorProfile(profile);
        }

        /// <summary>
        /// Gives the converter the profile of its destination color space, where the canvas has one.
        /// </summary>
        public void Apply(ColorConverter converter)
        {
            ColorProfile profile = GetProfile(converter.DestinationPixelFormat.ColorSpace);
            if (profile != null)
                converter.DestinationProfile = profile;
        }
    }
}
