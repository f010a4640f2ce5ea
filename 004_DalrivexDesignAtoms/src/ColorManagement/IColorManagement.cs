/*
 * Central colour service covering several jobs. It holds sRGB and default RGB, CMYK and grayscale
 * profiles, and picks profiles per colour or colour space. It builds converters between pixel
 * formats and profiles, and loads and saves profiles asynchronously. Transparent, black and white
 * reference colours come per colour space. Profiles can also be kept under a file id, so later
 * reads with that id share one instance.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Color = Dalrivex.GraphicsMill.Color;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IColorManagement : IDisposable
    {
        ColorProfile Srgb { get; }

        ColorProfile DefaultRgbProfile { get; }

        ColorProfile DefaultCmykProfile { get; }

        ColorProfile DefaultGrayscaleProfile { get; }

        ISourceColorProfiles DefaultSourceColorProfiles { get; }

        IColorProfileManager ColorProfileManager { get; }

        IRenderingColorSettings DefaultPreviewColorSettings { get; }

        /// <summary>
        /// Takes no source profiles, unlike GetProfileOrDefault, whose source profiles are optional
        /// and default to null.
        /// </summary>
        ColorProfile GetDefaultProfile(ColorSpace colorSpace);

        ColorProfile GetProfile(Color color, ISourceColorProfiles sourceColorProfiles = null);

        ColorProfile GetProfileOrDefault(ColorSpace colorSpace, ISourceColorProfiles sourceColorProfiles = null);

        /// <summary>
        /// Transparent colour comes in two overloads, keyed by pixel format or by colour space.
        /// </summary>
        Color GetTransparentColor(PixelFormat pixelFormat);

        Color GetTransparentColor(ColorSpace colorSpace);

        Color GetBlackColor(ColorSpace colorSpace);

        Color GetWhiteColor(ColorSpace colorSpace);

        /// <summary>
        /// Builds a converter from a source format and profile under given settings. The overload
        /// below also takes a nullable destination pixel format and an optional destination
        /// profile.
        /// </summary>
        IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile, IRenderingColorSettings colorSettings);

        IColorConverter GetColorConverter(PixelFormat sourcePixelFormat, ColorProfile sourceColorProfile, IRenderingColorSettings colorSettings,
            PixelFormat? destinationPixelFormat, ColorProfile destinationColorProfile = null);

        /// <summary>
        /// Black and white conversion needs only the source format; source profiles are optional.
        /// </summary>
        IColorConverter GetBlackAndWhiteColorConverter(PixelFormat sourcePixelFormat, ISourceColorProfiles sourceColorProfiles = null);

        /// <summary>
        /// renderOnPdf defaults to false; destinationPixelFormat is nullable but has no default.
        /// </summary>
        Color ConvertColor(Color color, IRenderingColorSettings colorSettings, PixelFormat? destinationPixelFormat,
            bool renderOnPdf = false);

        /// <summary>
        /// The async profile methods take descriptions as keys, matching the methods of
        /// IColorProfileManager.
        /// </summary>
        Task<ColorProfile> LoadColorProfileAsync(string profileDescription);

        Task<ColorProfile> LoadColorProfileOrDefaultAsync(string profileDescription, ColorSpace colorSpace);

        Task SaveColorProfileAsync(ColorProfile colorProfile);

        Task<bool> ContainsColorProfileAsync(string description);

        /// <summary>
        /// withAlpha defaults to true, so a caller wanting a format without alpha must pass false.
        /// </summary>
        PixelFormat GetPixelFormat(ColorSpace colorSpace, bool withAlpha = true);

        /// <summary>
        /// Compares the profiles for equality.
        /// </summary>
        /// <param name="cp1">The profile.</param>
        /// <param name="cp2">The target profile.</param>
        /// <returns>Returns true if the profiles are equal, otherwise false.</returns>
        bool CompareProfiles(ColorProfile cp1, ColorProfile cp2);

        /// <summary>
        /// Keeps the profile under its file id, so colours read later with that id share it.
        /// </summary>
        void AddColorProfile(string id, ColorProfile colorProfile);

        /// <summary>
        /// The profile kept under the file id, or null.
        /// </summary>
        ColorProfile GetColorProfile(string id);
    }
}
