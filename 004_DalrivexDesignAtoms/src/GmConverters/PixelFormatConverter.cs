/*
 * Translates pixel formats between the model enum and the graphics library's PixelFormat, and
 * exposes format queries by converting to the library type and asking it. ToGm and ToModel list
 * the same indexed, grayscale, RGB, CMYK, spot and Lab formats, with Undefined paired to
 * FormatUnknown. The query and alpha helpers do no colour logic of their own: each goes through
 * ToGm, and those returning a format come back through ToModel. A format missing from either list
 * therefore makes every helper throw, and a new format needs entries in both conversions.
 */
using System;
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class PixelFormatConverter
    {
        /// <summary>
        /// Plain one-to-one switch; e.g. PixelFormat.Format40bppAcmyk maps to
        /// GraphicsMill.PixelFormat.Format40bppAcmyk.
        /// </summary>
        public static GraphicsMill.PixelFormat ToGm(this PixelFormat source)
        {
            switch (source)
            {
                case PixelFormat.Format1bppIndexed:
                    return GraphicsMill.PixelFormat.Format1bppIndexed;
                case PixelFormat.Format4bppIndexed:
                    return GraphicsMill.PixelFormat.Format4bppIndexed;
                case PixelFormat.Format8bppIndexed:
                    return GraphicsMill.PixelFormat.Format8bppIndexed;

                case PixelFormat.Format8bppGrayscale:
                    return GraphicsMill.PixelFormat.Format8bppGrayscale;
                case PixelFormat.Format16bppAgrayscale:
                    return GraphicsMill.PixelFormat.Format16bppAgrayscale;
                case PixelFormat.Format16bppGrayscale:
                    return GraphicsMill.PixelFormat.Format16bppGrayscale;
                case PixelFormat.Format32bppAgrayscale:
                    return GraphicsMill.PixelFormat.Format32bppAgrayscale;

                case PixelFormat.Format24bppRgb:
                    return GraphicsMill.PixelFormat.Format24bppRgb;
                case PixelFormat.Format32bppArgb:
                    return GraphicsMill.PixelFormat.Format32bppArgb;
                case PixelFormat.Format32bppRgb:
                    return GraphicsMill.PixelFormat.Format32bppRgb;
                case PixelFormat.Format48bppRgb:
                    return GraphicsMill.PixelFormat.Format48bppRgb;
                case PixelFormat.Format64bppArgb:
                    return GraphicsMill.PixelFormat.Format64bppArgb;

                case PixelFormat.Format32bppCmyk:
                    return GraphicsMill.PixelFormat.Format32bppCmyk;
                case PixelFormat.Format40bppAcmyk:
                    return GraphicsMill.PixelFormat.Format40bppAcmyk;
                case PixelFormat.Format64bppCmyk:
                    return GraphicsMill.PixelFormat.Format64bppCmyk;
                case PixelFormat.Format80bppAcmyk:
                    return GraphicsMill.PixelFormat.Format80bppAcmyk;

                case PixelFormat.Format8bppSpot:
                    return GraphicsMill.PixelFormat.Format8bppSpot;
                case PixelFormat.Format16bppAspot:
                    return GraphicsMill.PixelFormat.Format16bppAspot;

                case PixelFormat.Format24bppLab:
                    return GraphicsMill.PixelFormat.Format24bppLab;
                case PixelFormat.Format48bppLab:
                    return GraphicsMill.PixelFormat.Format48bppLab;
                case PixelFormat.Format32bppAlab:
                    return GraphicsMill.PixelFormat.Format32bppAlab;
                case PixelFormat.Format64bppAlab:
                    return GraphicsMill.PixelFormat.Format64bppAlab;

                // The model's Undefined is the only case whose name differs, and it maps to the
                // library's FormatUnknown rather than throwing.
                case PixelFormat.Undefined:
                    return GraphicsMill.PixelFormat.FormatUnknown;
                // A model value with no case, or an integer cast that matches no member, throws
                // here.
                default:
                    throw new NotImplementedException($"Unexpected PixelFormat: {source}");
            }
        }

        /// <summary>
        /// The library PixelFormat has instance properties such as IsRgb and ColorSpace, so it is
        /// not an enum and its values cannot be switch case labels; the conversion is an equality
        /// chain instead. The first match returns, so the order of the checks does not affect the
        /// result.
        /// </summary>
        public static PixelFormat ToModel(this GraphicsMill.PixelFormat source)
        {
            if (source == GraphicsMill.PixelFormat.Format1bppIndexed)
                return PixelFormat.Format1bppIndexed;
            if (source == GraphicsMill.PixelFormat.Format4bppIndexed)
                return PixelFormat.Format4bppIndexed;
            if (source == GraphicsMill.PixelFormat.Format8bppIndexed)
                return PixelFormat.Format8bppIndexed;

            if (source == GraphicsMill.PixelFormat.Format8bppGrayscale)
                return PixelFormat.Format8bppGrayscale;
            if (source == GraphicsMill.PixelFormat.Format16bppAgrayscale)
                return PixelFormat.Format16bppAgrayscale;
            if (source == GraphicsMill.PixelFormat.Format16bppGrayscale)
                return PixelFormat.Format16bppGrayscale;
            if (source == GraphicsMill.PixelFormat.Format32bppAgrayscale)
                return PixelFormat.Format32bppAgrayscale;

            if (source == GraphicsMill.PixelFormat.Format24bppRgb)
                return PixelFormat.Format24bppRgb;
            if (source == GraphicsMill.PixelFormat.Format32bppArgb)
                return PixelFormat.Format32bppArgb;
            if (source == GraphicsMill.PixelFormat.Format32bppRgb)
                return PixelFormat.Format32bppRgb;
            if (source == GraphicsMill.PixelFormat.Format48bppRgb)
                return PixelFormat.Format48bppRgb;
            if (source == GraphicsMill.PixelFormat.Format64bppArgb)
                return PixelFormat.Format64bppArgb;

            if (source == GraphicsMill.PixelFormat.Format32bppCmyk)
                return PixelFormat.Format32bppCmyk;
            if (source == GraphicsMill.PixelFormat.Format40bppAcmyk)
                return PixelFormat.Format40bppAcmyk;
            if (source == GraphicsMill.PixelFormat.Format64bppCmyk)
                return PixelFormat.Format64bppCmyk;
            if (source == GraphicsMill.PixelFormat.Format80bppAcmyk)
                return PixelFormat.Format80bppAcmyk;

            if (source == GraphicsMill.PixelFormat.Format8bppSpot)
                return PixelFormat.Format8bppSpot;
            if (source == GraphicsMill.PixelFormat.Format16bppAspot)
                return PixelFormat.Format16bppAspot;

            if (source == GraphicsMill.PixelFormat.Format24bppLab)
                return PixelFormat.Format24bppLab;
            if (source == GraphicsMill.PixelFormat.Format48bppLab)
                return PixelFormat.Format48bppLab;
            if (source == GraphicsMill.PixelFormat.Format32bppAlab)
                return PixelFormat.Format32bppAlab;
            if (source == GraphicsMill.PixelFormat.Format64bppAlab)
                return PixelFormat.Format64bppAlab;

            // FormatUnknown converts back to Undefined, making Undefined a stable round-trip
            // value.
            if (source == GraphicsMill.PixelFormat.FormatUnknown)
                return PixelFormat.Undefined;

            // Any library format outside this list, for example one produced by AddAlpha or
            // DiscardAlpha, ends here with an exception.
            throw new NotImplementedException($"Unexpected PixelFormat: {source}");
        }

        /// <summary>
        /// The colour space comes from the library format and is then converted back to the model's
        /// ColorSpace.
        /// </summary>
        public static ColorSpace GetColorSpace(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().ColorSpace.ToModel();

        /// <summary>
        /// Each query converts the format with ToGm and returns the library's answer, so it throws
        /// for a format ToGm cannot convert.
        /// </summary>
        public static bool IsRgb(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().IsRgb;

        public static bool IsCmyk(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().IsCmyk;

        public static bool IsGrayscale(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().IsGrayscale;

        public static bool IsIndexed(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().IsIndexed;

        public static bool HasAlpha(this PixelFormat pixelFormat)
            => pixelFormat.ToGm().HasAlpha;

        /// <summary>
        /// The library picks the alpha-bearing format, which ToModel converts back; a library
        /// result outside ToModel's list throws.
        /// </summary>
        public static PixelFormat AddAlpha(this PixelFormat pixelFormat)
            => GraphicsMill.PixelFormat.AddAlpha(pixelFormat.ToGm()).ToModel();

        /// <summary>
        /// Mirrors AddAlpha, with the library choosing the alpha-free counterpart.
        /// </summary>
        public static PixelFormat DiscardAlpha(this PixelFormat pixelFormat)
            => GraphicsMill.PixelFormat.DiscardAlpha(pixelFormat.ToGm()).ToModel();
    }
}
