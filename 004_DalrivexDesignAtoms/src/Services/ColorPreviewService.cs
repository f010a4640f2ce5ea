/*
 * Turns a color into an RGB preview for display and memoizes results per source profile. Both
 * GetPreview overloads reject null and meet in GetPreviewImpl. The model-type overload first
 * converts to the graphics-library color using the given profiles provider, then converts the
 * result back. GetPreviewImpl finds the profile matching the color among the settings' source
 * profiles and checks the preview cache under that profile's description, the color and the target
 * device profile. On a miss it converts through color management and stores the result.
 */
using System;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Common.Colors;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.GraphicsMill;
using Color = Dalrivex.GraphicsMill.Color;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;

namespace Dalrivex.DesignAtoms.Services
{
    public class ColorPreviewService : IColorPreviewService
    {
        private readonly IGmColorConverter _gmColorConverter;
        private readonly IColorManagement _colorManagement;
        private readonly IColorPreviewCache _colorPreviewCache;

        public ColorPreviewService(IGmColorConverter gmColorConverter,
            IColorManagement colorManagement,
            IMemoryCachingService memoryCachingService)
        {
            _gmColorConverter = gmColorConverter;
            _colorManagement = colorManagement;
            // Each service builds its own preview cache wrapper over the memory caching service
            // passed in.
            _colorPreviewCache = new ColorPreviewCache(memoryCachingService);
        }

        public Model.Color.RgbColor GetPreview(Model.Color.Color color, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider)
        {
            if (color == null)
            {
                throw new ArgumentNullException(nameof(color));
            }

            return _gmColorConverter.FromGmRgbColor(GetPreviewImpl(_gmColorConverter.ToGmColor(color, profilesProvider), colorSettings));
        }

        public RgbColor GetPreview(Color color, IRenderingColorSettings colorSettings)
        {
            if (color == null)
            {
                throw new ArgumentNullException(nameof(color));
            }

            return GetPreviewImpl(color, colorSettings);
        }

        private RgbColor GetPreviewImpl(Color color, IRenderingColorSettings colorSettings)
        {
            var profile = _colorManagement.GetProfile(color, colorSettings.SourceProfiles);
            RgbColor previewColor;

            // When no source profile matches the color there is no cache key, so the color is
            // converted on every call and nothing is stored.
            if (profile != null)
            {
                var cachedColorPreview = _colorPreviewCache.GetColorPreview(profile.Description, color, colorSettings.TargetDeviceProfile);

                if (cachedColorPreview != null)
                {
                    return cachedColorPreview;
                }
            }

            // The conversion targets 32-bit ARGB, and the cast expects color management to return
            // an RGB color for that format.
            previewColor = (RgbColor) _colorManagement.ConvertColor(color,
                colorSettings,
                PixelFormat.Format32bppArgb,
                false);

            if (profile != null)
                _colorPreviewCache.AddColorPreview(profile.Description, color, colorSettings.TargetDeviceProfile, previewColor);

            return previewColor;
        }
    }
}
