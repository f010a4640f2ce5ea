/*
 * Translates color-space values between the design model's enum and the imaging library's enum, in
 * both directions. It uses explicit switches rather than casts, so the two enums may number their
 * members differently. Each switch names the same five members, so a round trip returns the
 * starting value. A value outside them throws NotImplementedException with the value in its
 * message. GetDefaultPixelFormat then picks one fixed pixel format per color space for callers
 * that need a bitmap format.
 */
using Dalrivex.DesignAtoms.Model.Color;
using System;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class ColorSpaceConverter
    {
        public static Dalrivex.GraphicsMill.ColorSpace ToGm(this Dalrivex.DesignAtoms.Model.Color.ColorSpace source)
        {
            switch (source)
            {
                case ColorSpace.Cmyk:
                    return Dalrivex.GraphicsMill.ColorSpace.Cmyk;
                case ColorSpace.Grayscale:
                    return Dalrivex.GraphicsMill.ColorSpace.Grayscale;
                case ColorSpace.Lab:
                    return Dalrivex.GraphicsMill.ColorSpace.Lab;
                case ColorSpace.Rgb:
                    return Dalrivex.GraphicsMill.ColorSpace.Rgb;
                case ColorSpace.Spot:
                    return Dalrivex.GraphicsMill.ColorSpace.Spot;
                default:
                    // Reached by any value the switch doesn't name, such as an undefined number
                    // cast into the enum.
                    throw new NotImplementedException(string.Format("Unexpected ColorSpace: {0}", source));
            }
        }

        public static Dalrivex.DesignAtoms.Model.Color.ColorSpace ToModel(this Dalrivex.GraphicsMill.ColorSpace source)
        {
            switch (source)
            {
                case GraphicsMill.ColorSpace.Cmyk:
                    return Dalrivex.DesignAtoms.Model.Color.ColorSpace.Cmyk;
                case GraphicsMill.ColorSpace.Grayscale:
                    return Dalrivex.DesignAtoms.Model.Color.ColorSpace.Grayscale;
                case GraphicsMill.ColorSpace.Lab:
                    return Dalrivex.DesignAtoms.Model.Color.ColorSpace.Lab;
                case GraphicsMill.ColorSpace.Rgb:
                    return Dalrivex.DesignAtoms.Model.Color.ColorSpace.Rgb;
                case GraphicsMill.ColorSpace.Spot:
                    return Dalrivex.DesignAtoms.Model.Color.ColorSpace.Spot;
                default:
                    throw new NotImplementedException(string.Format("Unexpected ColorSpace: {0}", source));
            }
        }

        /// <summary>
        /// Returns one fixed format per color space; for example Rgb gives Format32bppArgb and Spot
        /// gives Format16bppAspot. ColorSpace here is the unqualified name as resolved in this
        /// file, and anything other than the five named values throws.
        /// </summary>
        public static PixelFormat GetDefaultPixelFormat(this ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                case ColorSpace.Cmyk:
                    return PixelFormat.Format40bppAcmyk;

                case ColorSpace.Rgb:
                    return PixelFormat.Format32bppArgb;

                case ColorSpace.Grayscale:
                    return PixelFormat.Format16bppAgrayscale;

                case ColorSpace.Lab:
                    return PixelFormat.Format32bppAlab;

                case ColorSpace.Spot:
                    return PixelFormat.Format16bppAspot;

                default:
                    throw new NotImplementedException(string.Format("Unexpected ColorSpace: {0}.", colorSpace));
            }
        }
    }
}
