/*
 * Loads the default color profiles, resolves which profile applies to a color or pixel format, and
 * builds GraphicsMill color converters for rendering. The constructor loads sRGB plus default RGB,
 * CMYK and grayscale profiles, either from configured file paths or from embedded resources. It
 * bundles the last three as the default source profiles and passes them to the profile manager to
 * be stored. A profile is resolved in this order: the profile carried by the color, then the
 * caller's source profiles, then the defaults. Converters are either one stage, or two stages that
 * pass through a target device profile first. Spot colors become their ink's alternative color,
 * converted and then tinted and alpha-scaled, and a concurrent id-to-profile map is kept
 * alongside.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Resources;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using Color = Dalrivex.GraphicsMill.Color;
using SpotColor = Dalrivex.GraphicsMill.SpotColor;
using Ink = Dalrivex.GraphicsMill.Ink;
using LabColor = Dalrivex.GraphicsMill.LabColor;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using CmykColor = Dalrivex.GraphicsMill.CmykColor;
using GrayscaleColor = Dalrivex.GraphicsMill.GrayscaleColor;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class ColorManagement : IColorManagement, IDisposable
    {
        private const string CmykProfileResourceName = "Dalrivex.DesignAtoms.Resources.ColorProfiles.CmykConvert.icm";
        private const string GrayscaleProfileResourceName = "Dalrivex.DesignAtoms.Resources.ColorProfiles.GrayConvert.icm";

        private readonly IConfiguration _configuration;
        private readonly IColorProfileManager _colorProfileManager;
        /// <summary>
        /// Registry keyed by caller-chosen ids, filled by AddColorProfile and read by
        /// GetColorProfile; it is independent of the profile manager's storage.
        /// </summary>
        private readonly ConcurrentDictionary<string, ColorProfile> _profilesById = new ConcurrentDictionary<string, ColorProfile>();

        public ColorManagement(IConfiguration configuration, IColorProfileManager colorProfileManager)
        {
            _configuration = configuration;
            _colorProfileManager = colorProfileManager;
            // Order matters: the three defaults must exist before they are bundled into
            // DefaultSourceColorProfiles, and SaveDefaultProfiles reads the properties, so it must
            // run last.
            Srgb = GetSrgbProfile();
            DefaultRgbProfile = LoadDefaultRgbProfile();
            DefaultCmykProfile = LoadDefaultCmykProfile();
            DefaultGrayscaleProfile = LoadDefaultGrayscaleProfile();
            DefaultSourceColorProfiles = new SourceColorProfiles(DefaultRgbProfile, DefaultCmykProfile, DefaultGrayscaleProfile);
            SaveDefaultProfiles();
        }

        public ColorProfile Srgb { get; }

        public ColorProfile DefaultRgbProfile { get; }

        public ColorProfile DefaultCmykProfile { get; }

        public ColorProfile DefaultGrayscaleProfile { get; }

        public ISourceColorProfiles DefaultSourceColorProfiles { get; }

        public IColorProfileManager ColorProfileManager => _colorProfileManager;

        /// <summary>
        /// A new settings object is built on each access. Its target device profile is null, so
        /// GetColorConverter takes the one-stage path into sRGB.
        /// </summary>
        public IRenderingColorSettings DefaultPreviewColorSettings => new RenderingColorSettings(DefaultSourceColorProfiles, null, Srgb);

        /// <summary>
        /// Two profiles match when they are the same reference, including both null, or when both
        /// are non-null with equal Description and ColorSpace. A null profile never matches a
        /// non-null one, and the profile data itself is not compared.
        /// </summary>
        public bool CompareProfiles(ColorProfile cp1, ColorProfile cp2)
        {
            return cp1 == cp2 ||
                (cp1 != null && cp2 != null && cp1.Description == cp2.Description && cp1.ColorSpace == cp2.ColorSpace);
        }

        public PixelFormat GetPixelFormat(ColorSpace colorSpace, bool withAlpha = true)
        {
            // Color spaces outside the switch keep this 32bpp ARGB default.
            PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
            switch (colorSpace)
            {
                case ColorSpace.Rgb: pixelFormat = PixelFormat.Format32bppArgb; break;
                case ColorSpace.Cmyk: pixelFormat = PixelFormat.Format40bppAcmyk; break;
                case ColorSpace.Grayscale: pixelFormat = PixelFormat.Format16bppAgrayscale; break;
            }

            // Dropping alpha round-trips through the GraphicsMill pixel format. For example, Cmyk
            // maps to 40bpp ACMYK, DiscardAlpha yields its non-alpha CMYK counterpart, and that is
            // mapped back to the model enum.
            if (!withAlpha)
                pixelFormat = PixelFormatConverter.ToModel(Dalrivex.GraphicsMill.PixelFormat.DiscardAlpha(PixelFormatConverter.ToGm(pixelFormat)));

            return pixelFormat;
        }

        public ColorProfile GetDefaultProfile(ColorSpace colorSpace)
        {
            return GetProfileOrDefault(colorSpace, null);
        }

        public ColorProfile GetProfile(Color color, ISourceColorProfiles sourceColorProfiles = null)
        {
            // A profile attached to the color wins; otherwise the color's space picks one from the
            // source profiles or the defaults.
            return color.Profile ?? GetProfileOrDefault(ColorSpaceConverter.ToModel(color.ColorSpace), sourceColorProfiles);
        }

        public ColorProfile GetProfileOrDefault(ColorSpace colorSpace, ISourceColorProfiles sourceColorProfiles = null)
        {
            // The whole sourceColorProfiles object may be null, and a null per-space entry also
            // falls back to the class default. Any color space other than the three listed gives
            // null.
            switch (colorSpace)
            {
                case ColorSpace.Rgb: return sourceColorProfiles?.Rgb ?? DefaultRgbProfile;
                case ColorSpace.Cmyk: return sourceColorProfiles?.Cmyk ?? DefaultCmykProfile;
                case ColorSpace.Grayscale: return sourceColorProfiles?.Grayscale ?? DefaultGrayscaleProfile;
                default: return null;
            }
        }

        public IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile, IRenderingColorSettings colorSettings)
        {
            // The destination pixel format is the alpha-carrying format for the destination
            // profile's color space, so colorSettings.DestinationProfile must be non-null here.
            return GetColorConverter(sourcePixelFormat, sourceColorProfile, colorSettings,
                GetPixelFormat(ColorSpaceConverter.ToModel(colorSettings.DestinationProfile.ColorSpace)));
        }

        public IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile, IRenderingColorSettings colorSettings, PixelFormat? destinationPixelFormat, ColorProfile destinationColorProfile = null)
        {
            // An explicit destination profile argument overrides the one in the settings.
            destinationColorProfile = destinationColorProfile ?? colorSettings.DestinationProfile;

            // Null means no conversion is needed. For example, an sRGB source to an sRGB
            // destination with no target device and Format32bppArgb on both sides returns null,
            // and ConvertColor then keeps the original color. A null destinationPixelFormat never
            // equals a real source format, so it always produces a converter.
            if (CompareProfiles(sourceColorProfile, destinationColorProfile))
            {
                if (colorSettings.TargetDeviceProfile == null || CompareProfiles(colorSettings.TargetDeviceProfile, destinationColorProfile))
                {
                    if (sourcePixelFormat == destinationPixelFormat)
                        return null;
                }
            }

            // A device-link destination is replaced by the source or default profile of its color
            // space, so the converter receives an ordinary profile of that space.
            destinationColorProfile = destinationColorProfile != null && destinationColorProfile.DeviceClass == ColorProfileClass.Link
                ? GetProfileOrDefault(ColorSpaceConverter.ToModel(destinationColorProfile.ColorSpace), colorSettings.SourceProfiles)
                : destinationColorProfile;

            // With no requested format, the destination profile's color space supplies its default
            // pixel format. This needs a non-null destination profile.
            var gmDestinationPixelFormat = PixelFormatConverter.ToGm(destinationPixelFormat ??
                ColorSpaceConverter.GetDefaultPixelFormat(ColorSpaceConverter.ToModel(destinationColorProfile.ColorSpace)));

            if (colorSettings.TargetDeviceProfile == null)
            {
                return new ColorConverterAdapter(
                    new ColorConverter
                    {
                        ColorManagementEngine = ColorManagementEngine.Gmcm,
                        DestinationPixelFormat = gmDestinationPixelFormat,
                        DestinationProfile = destinationColorProfile,
                        DefaultSourceProfile = GetProfileOrDefault(PixelFormatConverter.GetColorSpace(sourcePixelFormat), colorSettings.SourceProfiles)
                    });
            }

            // First stage: convert into the target device profile, using that space's
            // alpha-carrying format.
            var converter1 = new ColorConverter
            {
                ColorManagementEngine = ColorManagementEngine.Gmcm,
                DestinationPixelFormat = PixelFormatConverter.ToGm(GetPixelFormat(ColorSpaceConverter.ToModel(colorSettings.TargetDeviceProfile.ColorSpace))),
                DestinationProfile = colorSettings.TargetDeviceProfile,
                DefaultSourceProfile = GetProfileOrDefault(PixelFormatConverter.GetColorSpace(sourcePixelFormat), colorSettings.SourceProfiles)
            };

            // Second stage: convert from the target device profile, used as the source, into the
            // real destination profile and format.
            var converter2 = new ColorConverter
            {
                ColorManagementEngine = ColorManagementEngine.Gmcm,
                DestinationPixelFormat = gmDestinationPixelFormat,
                DestinationProfile = destinationColorProfile,
                DefaultSourceProfile = colorSettings.TargetDeviceProfile
            };

            return new ColorConverterAdapter(new[] { converter1, converter2 });
        }

        public IColorConverter GetBlackAndWhiteColorConverter(PixelFormat sourcePixelFormat, ISourceColorProfiles sourceColorProfiles = null)
        {
            // Produces a 1bpp indexed result with advanced dithering at intensity 0. No
            // destination profile is set; only the source fallback comes from the pixel format's
            // space.
            return new ColorConverterAdapter(new ColorConverter
            {
                ColorManagementEngine = ColorManagementEngine.Gmcm,
                DestinationPixelFormat = Dalrivex.GraphicsMill.PixelFormat.Format1bppIndexed,
                DefaultSourceProfile = GetProfileOrDefault(PixelFormatConverter.GetColorSpace(sourcePixelFormat), sourceColorProfiles),
                DitheringIntensity = 0,
                Dithering = DitheringType.Advanced
            });
        }

        public Color ConvertColor(Color color, IRenderingColorSettings colorSettings, PixelFormat? destinationPixelFormat, bool renderOnPdf = false )
        {
            // For PDF output, Lab and spot colors pass through unchanged. Otherwise, spot colors
            // are turned into process colors via their ink.
            if (renderOnPdf)
            {
                if (color is LabColor || color is SpotColor)
                {
                    return color;
                }

            }
            else
            {
                if (color is SpotColor spotColor)
                {
                    return ConvertSpotColor(spotColor, colorSettings, destinationPixelFormat, renderOnPdf);
                }
            }

            // A null converter, meaning source and destination already match, returns the input
            // color as is.
            var colorProfile = GetProfile(color, colorSettings.SourceProfiles);
            return GetColorConverter(PixelFormatConverter.ToModel(color.PixelFormat), colorProfile, colorSettings, destinationPixelFormat)
                ?.ConvertColor(color, colorProfile) ?? color;
        }

        public Task SaveColorProfileAsync(ColorProfile colorProfile)
        {
            return _colorProfileManager.SaveColorProfileAsync(colorProfile);
        }

        public Task<ColorProfile> LoadColorProfileAsync(string description)
        {
            return _colorProfileManager.GetColorProfileAsync(description);
        }

        public async Task<ColorProfile> LoadColorProfileOrDefaultAsync(string description, ColorSpace colorSpace)
        {
            // Falls back to the default profile for the space when the description is blank or the
            // manager does not hold it. The second await runs only for a known description.
            return string.IsNullOrWhiteSpace(description) || !await ContainsColorProfileAsync(description).ConfigureAwait(false)
                ? GetDefaultProfile(colorSpace)
                : await LoadColorProfileAsync(description).ConfigureAwait(false);
        }

        public Task<bool> ContainsColorProfileAsync(string description)
        {
            return _colorProfileManager.ContainsColorProfileAsync(description);
        }

        public Color GetTransparentColor(PixelFormat pixelFormat)
        {
            // The pixel format is reduced to its color space, so every format of one space yields
            // the same transparent color.
            return GetTransparentColor(PixelFormatConverter.GetColorSpace(pixelFormat));
        }

        public Color GetTransparentColor(ColorSpace colorSpace)
        {
            // Every channel is zero, including alpha. An unknown color space throws with a
            // resource message.
            switch (colorSpace)
            {
                case ColorSpace.Rgb: return new RgbColor(0, 0, 0, 0);
                case ColorSpace.Cmyk: return new CmykColor(0, 0, 0, 0, 0);
                case ColorSpace.Grayscale: return new GrayscaleColor(0, 0);
                default: throw new ArgumentException(Model.Resources.Exceptions.ConNotGetDefaultColorForUnknownColorSpace);
            }
        }

        public Color GetBlackColor(ColorSpace colorSpace)
        {
            // All three colors are fully opaque, and any other color space throws
            // ArgumentException.
            switch (colorSpace)
            {
                case ColorSpace.Cmyk: return new CmykColor(0, 0, 0, 255, 255);
                case ColorSpace.Grayscale: return new GrayscaleColor(0, 255);
                case ColorSpace.Rgb: return new RgbColor(0, 0, 0, 255);
                default: throw new ArgumentException();
            }
        }

        public Color GetWhiteColor(ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                // These use the constructors without an alpha argument.
                case ColorSpace.Cmyk: return new CmykColor(0, 0, 0, 0);
                case ColorSpace.Grayscale: return new GrayscaleColor(255);
                case ColorSpace.Rgb: return new RgbColor(255, 255, 255);
                default: throw new ArgumentException();
            }
        }

        public void AddColorProfile(string id, ColorProfile colorProfile)
        {
            // Indexer assignment replaces any profile already stored under the same id. A null id
            // throws, because ConcurrentDictionary rejects null keys.
            _profilesById[id] = colorProfile;
        }

        public ColorProfile GetColorProfile(string id)
        {
            // A null id is checked first and returns null instead of reaching TryGetValue, which
            // would throw.
            return id != null && _profilesById.TryGetValue(id, out var colorProfile) ? colorProfile : null;
        }

        public void Dispose()
        {
            // Disposes only the four profiles this instance created. Profiles added through
            // AddColorProfile or held by the manager are not touched.
            Srgb.Dispose();
            DefaultRgbProfile.Dispose();
            DefaultCmykProfile.Dispose();
            DefaultGrayscaleProfile.Dispose();
        }

        private Color ConvertSpotColor(SpotColor spotColor, IRenderingColorSettings colorSettings, PixelFormat? destinationPixelFormat, bool renderOnPdf)
        {
            // A full-strength, opaque spot color needs only its converted alternative color. Any
            // other case goes on to tint and alpha adjustments.
            if (spotColor.Tint == 255 && spotColor.Alpha == 255)
            {
                return ConvertColor(spotColor.Ink.AlternativeColor, colorSettings, destinationPixelFormat, renderOnPdf);
            }

            // Conversion comes first, so tint and alpha are applied in the destination's color
            // space. For example, tint 128 and alpha 255 give a lightness argument of about 0.498
            // and an alpha factor of 1.
            var convertedColor = ConvertColor(spotColor.Ink.AlternativeColor, colorSettings, destinationPixelFormat, renderOnPdf);
            convertedColor = ApplyTint(convertedColor, spotColor.Tint);
            convertedColor = ApplyAlpha(convertedColor, spotColor.Alpha);

            return convertedColor;
        }

        private Color ApplyTint(Color color, byte tint)
        {
            // A 1×1 bitmap filled with the color lets GraphicsMill's HSL adjustment work on a
            // single pixel, which is then read back. The using block disposes the bitmap.
            using (var gmBitmap = new Bitmap(1, 1, color.PixelFormat, color))
            {
                // The lightness argument falls as tint rises: tint 255 gives 0 and tint 0 gives 1.
                var lightness = 1f - tint / 255f;
                gmBitmap.ColorAdjustment.AdjustHsl(0, 0, lightness);

                return gmBitmap.GetPixel(0, 0);
            }
        }

        private Color ApplyAlpha(Color color, byte alpha)
        {
            // Maps the byte to a 0..1 factor; for example, alpha 64 gives about 0.251.
            var alphaFactor = alpha / 255f;

            return color.ScaleAlpha(alphaFactor);
        }

        private ColorProfile LoadDefaultRgbProfile()
        {
            // Only null or empty falls back to sRGB here. The CMYK and grayscale loaders use
            // IsNullOrWhiteSpace, so a whitespace-only RGB name still reaches the file
            // constructor.
            if (string.IsNullOrEmpty(_configuration.RgbColorProfileFileName))
                return GetSrgbProfile();

            return new ColorProfile(_configuration.RgbColorProfileFileName);
        }

        private ColorProfile LoadDefaultCmykProfile()
        {
            var profilePath = _configuration.CmykColorProfileFileName;

            if (string.IsNullOrWhiteSpace(profilePath))
            {
                // Without a configured path, the profile is read from a resource embedded in the
                // executing assembly.
                return new ColorProfile(Assembly.GetExecutingAssembly().GetManifestResourceStream(CmykProfileResourceName));
            }

            return new ColorProfile(profilePath);
        }

        private ColorProfile LoadDefaultGrayscaleProfile()
        {
            var profilePath = _configuration.GrayscaleColorProfileFileName;

            if (string.IsNullOrWhiteSpace(profilePath))
            {
                return new ColorProfile(Assembly.GetExecutingAssembly().GetManifestResourceStream(GrayscaleProfileResourceName));
            }

            return new ColorProfile(profilePath);
        }

        private ColorProfile GetSrgbProfile()
        {
            return ColorProfile.FromSrgb();
        }

        private void SaveDefaultProfiles()
        {
            // The save tasks are started without being awaited, so construction does not wait for
            // storage.
            _colorProfileManager.SaveColorProfileAsync(DefaultRgbProfile);
            _colorProfileManager.SaveColorProfileAsync(DefaultCmykProfile);
            _colorProfileManager.SaveColorProfileAsync(DefaultGrayscaleProfile);
        }

        /// <summary>
        /// Pairs a profile with a pixel format, stored in GraphicsMill form. Of the IImageParams
        /// members, only ColorProfile and PixelFormat are backed by data.
        /// </summary>
        public class ImageParams : IImageParams
        {
            public ImageParams(PixelFormat pixelFormat, ColorProfile colorProfile)
            {
                ColorProfile = colorProfile;
                PixelFormat = PixelFormatConverter.ToGm(pixelFormat);
            }

            /// <summary>
            /// The copy constructor converts the pixel format to the model enum and back again
            /// through the main constructor.
            /// </summary>
            public ImageParams(IImageParams imageParams) : this(PixelFormatConverter.ToModel(imageParams.PixelFormat), imageParams.ColorProfile)
            {
            }

            public ColorProfile ColorProfile { get; private set; }

            public Dalrivex.GraphicsMill.PixelFormat PixelFormat { get; private set; }

            public void ConvertToSimple()
            {
                // Extended formats are replaced by their simple counterpart; any other format is
                // left as it is.
                if (PixelFormat.IsExtended)
                    PixelFormat = Dalrivex.GraphicsMill.PixelFormat.ConvertToSimple(PixelFormat);
            }

            public void EnsurePixelFormatNotIndexed()
            {
                // Indexed RGB becomes 24bpp RGB and indexed CMYK becomes 32bpp CMYK. Any other
                // indexed format stays indexed.
                if (!PixelFormat.IsIndexed) return;
                if (PixelFormat.IsRgb)
                {
                    PixelFormat = Dalrivex.GraphicsMill.PixelFormat.Format24bppRgb;
                }
                else if (PixelFormat.IsCmyk)
                {
                    PixelFormat = Dalrivex.GraphicsMill.PixelFormat.Format32bppCmyk;
                }
            }

            /// <summary>
            /// Size, resolution, ink and palette are not carried, so each of these getters throws
            /// NotSupportedException.
            /// </summary>
            public int Width
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public int Height
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public float DpiX
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public float DpiY
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public Ink Ink
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public ColorPalette Palette
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// 397 is a prime factor that mixes the two hashes; a null profile adds zero.
            /// </summary>
            public override int GetHashCode()
            {
                // Multiplication binds before XOR, so this computes (profileHash × 397) XOR
                // formatHash.
                return (ColorProfile?.GetHashCode() ?? 0) * 397 ^ PixelFormat.GetHashCode();
            }
        }
    }
}
