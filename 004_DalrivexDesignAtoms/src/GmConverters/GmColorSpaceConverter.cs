/*
 * Maps GraphicsMill color space values to the model's ColorSpace enum through a fixed lookup
 * table.
 */
using Dalrivex.DesignAtoms.Model.Color;

using System;
using System.Collections.Generic;

using GmColorSpace = Dalrivex.GraphicsMill.ColorSpace;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class GmColorSpaceConverter
    {
        public static ColorSpace FromGm(GmColorSpace colorSpace)
        {
            // Only Rgb, Cmyk, Grayscale, Spot and Lab are mapped. Any other GraphicsMill color
            // space throws ArgumentException instead of falling back.
            if (!_mappedColorSpaces.ContainsKey(colorSpace))
            {
                throw new ArgumentException($"Color space {colorSpace} is not supported");
            }

            return _mappedColorSpaces[colorSpace];
        }

        /// <summary>
        /// Built once when the class is first used and exposed read-only, so every lookup shares
        /// one table.
        /// </summary>
        private static readonly IReadOnlyDictionary<GmColorSpace, ColorSpace> _mappedColorSpaces = new Dictionary<GmColorSpace, ColorSpace>
        {
            { GmColorSpace.Rgb,                 ColorSpace.Rgb },
            { GmColorSpace.Cmyk,                ColorSpace.Cmyk },
            { GmColorSpace.Grayscale,           ColorSpace.Grayscale },
            { GmColorSpace.Spot,                ColorSpace.Spot },
            { GmColorSpace.Lab,                 ColorSpace.Lab },
        };
    }
}
