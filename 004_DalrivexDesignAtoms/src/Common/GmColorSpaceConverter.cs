/*
 * Maps the graphics library's color space enum to the model enum through a fixed five-entry table
 * and throws ArgumentException for any value not in the table.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Common
{
    public static class GmColorSpaceConverter
    {
        private static readonly IReadOnlyDictionary<ColorSpace, Model.Color.ColorSpace> _mappedColorSpaces =
            new Dictionary<ColorSpace, Model.Color.ColorSpace>
            {
                {ColorSpace.Bitmap, Model.Color.ColorSpace.Bitmap},
                {ColorSpace.Cmyk, Model.Color.ColorSpace.Cmyk},
                {ColorSpace.DuoTone, Model.Color.ColorSpace.Duotone},
                {ColorSpace.Lab, Model.Color.ColorSpace.Lab},
                {ColorSpace.MultiChannel, Model.Color.ColorSpace.Multichannel}
            };

        public static Model.Color.ColorSpace FromGm(ColorSpace colorSpace)
        {
            // The table lists only Bitmap, CMYK, Duotone, Lab and Multichannel; any other input
            // throws here instead of mapping to a default.
            if (!_mappedColorSpaces.ContainsKey(colorSpace))
            {
                throw new ArgumentException($"Color space {colorSpace} is not supported");
            }

            return _mappedColorSpaces[colorSpace];
        }
    }
}
