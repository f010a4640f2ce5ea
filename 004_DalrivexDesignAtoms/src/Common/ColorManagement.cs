using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Colour conversions through the profiles of an <see cref="DesignAtoms.ColorManagement.IColorManagement"/>: on-screen
    /// previews, conversions to another colour space and the storing of colour profiles.
    /// </summary>
    public static class ColorManagement
    {
        /// <summary>
        /// The pixel format and colour profile of an image a colour belongs to or is converted to.
        /// </summary>
        public class ImageParams
        {
            public ImageParams(PixelFormat pixelFormat, ColorProfile colorProfile)
            {
                PixelFormat = pixelFormat;
                ColorProfile = colorProfile;
            }

            public PixelFormat PixelFormat { get; private set; }

            public ColorProfile ColorProfile { get; private set; }
        }

        /// <summary>
        /// The pixel format with alpha used for colours of the colour space.
        /// </summary>
        public static PixelFormat GetPixelFormat(ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                case ColorSpace.Cmyk:
                    return PixelFormat.Format40bppAcmyk;
                case ColorSpace.Grayscale:
                    return PixelFormat.Format16bppAgrayscale;
                case ColorSpace.Lab:
                    return PixelFormat.Format32bppAlab;
                default:
                    return PixelFormat.Format32bppArgb;
            }
        }

        public static ColorProfile GetSrgbProfile()
        {
            return ColorProfile.FromSrgb();
        }

        /// <summary>
        /// The profile colour management holds for the colour space; sRGB for RGB when it holds none.
        /// </summary>
        private static ColorProfile GetProfile(DesignAtoms.ColorManagement.IColorManagement colorManagement, ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                case ColorSpace.Cmyk:
                    return colorManagement?.DefaultCmykProfile;
                case ColorSpace.Grayscale:
                    return colorManagement?.DefaultGrayscaleProfile;
                case ColorSpace.Rgb:
                    return colorManagement?.DefaultRgbProfile ?? GetSrgbProfile();
                default:
                    return null;
            }
        }

        /// <summary>
        /// A converter from colours of the source image to the destination colour space, with the
        /// destination profile colour management holds for that space.
        /// </summary>
        public static ColorConverter GetColorConverter(DesignAtoms.ColorManagement.IColorManagement colorManagement, ImageParams source, ColorSpace destinationColorSpace)
        {
            return new ColorConverter(GetPixelFormat(destinationColorSpace))
            {
                DefaultSourceProfile = source.ColorProfile,
                DestinationProfile = GetProfile(colorManagement, destinationColorSpace)
            };
        }

        /// <summary>
        /// Converts the colour to the pixel format and profile of the destination; a colour without
        /// a profile is read with the profile colour management holds for its colour space.
        /// </summary>
        public static Color ConvertColor(DesignAtoms.ColorManagement.IColorManagement colorManagement, Color color, ImageParams destination)
        {
            var converter = new ColorConverter(destination.PixelFormat)
            {
                DefaultSourceProfile = color.Profile ?? GetProfile(colorManagement, color.ColorSpace),
                DestinationProfile = destination.ColorProfile
            };
            return converter.ConvertColor(color);
        }

        /// <summary>
        /// The sRGB colour the colour is shown with on screen.
        /// </summary>
        public static RgbColor GetPreviewColor(DesignAtoms.ColorManagement.IColorManagement colorManagement, Color color)
        {
            return (RgbColor)ConvertColor(colorManagement, color, new ImageParams(GetPixelFormat(ColorSpace.Rgb), GetSrgbProfile()));
        }

        /// <summary>
        /// Stores the profile in the file cache and returns its file id.
        /// </summary>
        public static string SaveColorProfile(ColorProfile colorProfile, IFileCache fileCache)
        {
            using (var stream = colorProfile.GetStream())
            {
                return fileCache.AddFile(".icc", stream);
            }
        }
    }
}
