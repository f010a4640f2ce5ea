/*
 * Remembers RGB preview colors computed for source colors under a profile id. Each profile gets
 * its own cache, obtained from the memory caching service and kept in a dictionary. Callers look
 * colors up with GetPreviewColor and store them with AddPreviewColor, and both first turn the
 * color into a text key. Colors that get no key are never stored and never found. Lookup failures
 * of any kind come back as null, so null means "not cached".
 */
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.GraphicsMill;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Common
{
    public class PreviewColorCache
    {
        private readonly IMemoryCachingService _memoryCachingService;
        private readonly Dictionary<string, ICache<RgbColor>> _caches = new Dictionary<string, ICache<RgbColor>>();

        public PreviewColorCache(IMemoryCachingService memoryCachingService)
        {
            _memoryCachingService = memoryCachingService;
        }

        public RgbColor GetPreviewColor(string profileId, Color color)
        {
            string colorKey = GetColorKey(color);
            if (string.IsNullOrEmpty(colorKey))
            {
                return null;
            }

            try
            {
                // Any exception here, including a null profileId rejected by the dictionary,
                // counts as a miss.
                return GetCache(profileId).Get(colorKey);
            }
            catch
            {
                return null;
            }
        }

        public void AddPreviewColor(string profileId, Color color, RgbColor previewColor)
        {
            string colorKey = GetColorKey(color);
            if (string.IsNullOrEmpty(colorKey))
            {
                return;
            }

            GetCache(profileId).Add(colorKey, previewColor);
        }

        private ICache<RgbColor> GetCache(string profileId)
        {
            // Locked fast path; the check is repeated under the lock so two threads cannot both
            // add the same profile.
            lock (_caches)
            {
                if (_caches.ContainsKey(profileId))
                {
                    return _caches[profileId];
                }
            }

            lock (_caches)
            {
                if (_caches.ContainsKey(profileId))
                {
                    return _caches[profileId];
                }

                // Each profile gets its own named cache, for example
                // "colorprofile_p1_previewcolor" for profile "p1", with a ten-minute sliding
                // expiration policy.
                var cacheId = $"colorprofile_{profileId}_previewcolor";
                var cacheItemPolicy = new System.Runtime.Caching.CacheItemPolicy()
                {
                    SlidingExpiration = _previewColorSlidingExpiration
                };
                var previewCache = _memoryCachingService.GetCache<RgbColor>(cacheId, cacheItemPolicy);
                _caches.Add(profileId, previewCache);
                return _caches[profileId];
            }
        }

        /// <summary>
        /// Only CMYK, grayscale and spot colors get keys; RGB, Lab, null and any other color return
        /// null, which callers treat as "do not cache". A CMYK color of 10, 20, 30, 40 with alpha
        /// 255 becomes "cmyk.10.20.30.40.255". Spot keys include the ink name and solidity but not
        /// the ink's alternative color.
        /// </summary>
        private string GetColorKey(Color color)
        {
            if (color is CmykColor)
            {
                var cmyk = (CmykColor)color;
                return $"cmyk.{cmyk.C}.{cmyk.M}.{cmyk.Y}.{cmyk.K}.{cmyk.A}";
            }
            if (color is GrayscaleColor)
            {
                var gs = (GrayscaleColor)color;
                return $"gs.{gs.L}.{gs.A}";
            }
            if (color is SpotColor)
            {
                var spot = (SpotColor)color;
                return $"spot.{spot.Tint}.{spot.Alpha}.{spot.Ink.Name}.{spot.Ink.Solidity}";
            }

            return null;
        }

        public void Clear()
        {
            foreach (var cache in _caches.Values)
            {
                cache.ClearAll();
            }
        }

        private static readonly TimeSpan _previewColorSlidingExpiration = TimeSpan.FromMinutes(10);
    }
}
