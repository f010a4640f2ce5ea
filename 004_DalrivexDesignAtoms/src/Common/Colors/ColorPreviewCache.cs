/*
 * Caches RGB preview colors per profile id. Each profile id gets its own named cache from the
 * caching service, with a ten-minute sliding expiration. A color and target device are turned into
 * a string key from the color's channel values plus the device profile description. Color types
 * without a key branch are neither stored nor looked up. Lookup errors are reported as a miss.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Common.Colors
{
    public class ColorPreviewCache : IColorPreviewCache
    {
        private readonly IMemoryCachingService _memoryCachingService;
        /// <summary>
        /// Remembers the cache for each profile id so the service is asked only once. It is guarded
        /// by locking on the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, ICache<RgbColor>> _caches = new Dictionary<string, ICache<RgbColor>>();


        private static readonly TimeSpan _previewColorSlidingExpiration = TimeSpan.FromMinutes(10);


        public ColorPreviewCache(IMemoryCachingService memoryCachingService)
        {
            _memoryCachingService = memoryCachingService;
        }

        public RgbColor GetColorPreview(string profileId, Color color, ColorProfile targetDevice)
        {
            string colorKey = GetColorKey(color, targetDevice);
            if (string.IsNullOrEmpty(colorKey))
            {
                return null;
            }

            try
            {
                return GetCache(profileId).Get(colorKey);
            }
            catch
            {
                return null;
            }
        }

        public void AddColorPreview(string profileId, Color color, ColorProfile targetDevice, RgbColor colorPreview)
        {
            string colorKey = GetColorKey(color, targetDevice);
            if (string.IsNullOrEmpty(colorKey))
            {
                return;
            }

            // Cache.Add keeps an existing entry under the same key instead of replacing it.
            GetCache(profileId).Add(colorKey, colorPreview);
        }

        private ICache<RgbColor> GetCache(string profileId)
        {
            lock (_caches)
            {
                if (_caches.ContainsKey(profileId))
                {
                    return _caches[profileId];
                }
            }

            // Re-checks under the second lock, because another thread may have added this
            // profile's cache after the first lock was released.
            lock (_caches)
            {
                if (_caches.ContainsKey(profileId))
                {
                    return _caches[profileId];
                }

                // For example, profile id "p1" gives the cache name
                // "colorprofile_p1_previewcolor". Entries in the shared MemoryCache are then
                // stored as that name, a dot, and the color key.
                var cacheKey = "colorprofile_" + profileId + "_previewcolor";
                var policy = new CacheItemPolicy
                             {
                                 SlidingExpiration = _previewColorSlidingExpiration
                             };

                var cache = _memoryCachingService.GetCache<RgbColor>(cacheKey, policy);
                _caches.Add(profileId, cache);
                return _caches[profileId];
            }
        }

        private string GetColorKey(Color color, ColorProfile targetDevice)
        {
            if (color is RgbColor)
            {
                RgbColor rgbColor = (RgbColor)color;
                // For example, R=255, G=0, B=0, A=255 gives "rgb.255.0.0.255_" followed by the
                // device description. A null device leaves the key ending in the underscore.
                return string.Format("rgb.{0}.{1}.{2}.{3}_{4}", rgbColor.R, rgbColor.G, rgbColor.B, rgbColor.A, targetDevice?.Description);
            }
            if (color is CmykColor)
            {
                CmykColor cmykColor = (CmykColor)color;
                return string.Format("cmyk.{0}.{1}.{2}.{3}.{4}_{5}", cmykColor.C, cmykColor.M, cmykColor.Y, cmykColor.K, cmykColor.A, targetDevice?.Description);
            }
            if (color is GrayscaleColor)
            {
                GrayscaleColor grayscaleColor = (GrayscaleColor)color;
                return string.Format("gs.{0}.{1}_{2}", grayscaleColor.L, grayscaleColor.A, targetDevice?.Description);
            }
            if (color is SpotColor)
            {
                SpotColor spotColor = (SpotColor)color;
                // Spot keys also include the ink name and solidity, so the same tint of different
                // inks never shares an entry.
                return string.Format("spot.{0}.{1}.{2}.{3}_{4}", spotColor.Tint, spotColor.Alpha, spotColor.Ink.Name, spotColor.Ink.Solidity, targetDevice?.Description);
            }

            // A null key makes both callers skip the cache.
            return null;
        }
    }
}
