/*
 * Converts image resize interpolation modes between the rendering configuration's
 * ResizeInterpolationMode and the graphics library's enum of the same name. Both switches map the
 * same eleven filters by identical names, from Bell and Bicubic through Linear and Triangle.
 * Because the lists match, a configured mode survives ToGm followed by ToModel unchanged. A mode
 * present in only one of the enums throws NotImplementedException rather than falling back to a
 * default filter.
 */
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using GmTransforms = Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class ResizeInterpolationModeConverter
    {
        /// <summary>
        /// Maps a configured filter to the library filter used when resizing, e.g.
        /// ResizeInterpolationMode.Lagrange becomes GmTransforms.ResizeInterpolationMode.Lagrange.
        /// </summary>
        public static GmTransforms.ResizeInterpolationMode ToGm(this ResizeInterpolationMode source)
        {
            switch (source)
            {
                case ResizeInterpolationMode.Bell:
                    return GmTransforms.ResizeInterpolationMode.Bell;
                case ResizeInterpolationMode.Bicubic:
                    return GmTransforms.ResizeInterpolationMode.Bicubic;
                case ResizeInterpolationMode.Box:
                    return GmTransforms.ResizeInterpolationMode.Box;
                case ResizeInterpolationMode.Bspline:
                    return GmTransforms.ResizeInterpolationMode.Bspline;
                case ResizeInterpolationMode.CatmullRom:
                    return GmTransforms.ResizeInterpolationMode.CatmullRom;
                case ResizeInterpolationMode.Hamming:
                    return GmTransforms.ResizeInterpolationMode.Hamming;
                case ResizeInterpolationMode.Hermite:
                    return GmTransforms.ResizeInterpolationMode.Hermite;
                case ResizeInterpolationMode.Hyperbolic:
                    return GmTransforms.ResizeInterpolationMode.Hyperbolic;
                case ResizeInterpolationMode.Lagrange:
                    return GmTransforms.ResizeInterpolationMode.Lagrange;
                case ResizeInterpolationMode.Linear:
                    return GmTransforms.ResizeInterpolationMode.Linear;
                case ResizeInterpolationMode.Triangle:
                    return GmTransforms.ResizeInterpolationMode.Triangle;
                // A configuration value with no case, such as an integer cast matching no member,
                // throws here instead of choosing a filter silently.
                default:
                    throw new System.NotImplementedException($"Unexpected ResizeInterpolationMode: {source}.");
            }
        }

        /// <summary>
        /// Inverse of ToGm over the same eleven modes. A library filter with no configuration
        /// counterpart reaches the default branch and throws, so new filters must be added to both
        /// switches together.
        /// </summary>
        public static ResizeInterpolationMode ToModel(this GmTransforms.ResizeInterpolationMode source)
        {
            switch (source)
            {
                case GmTransforms.ResizeInterpolationMode.Bell:
                    return ResizeInterpolationMode.Bell;
                case GmTransforms.ResizeInterpolationMode.Bicubic:
                    return ResizeInterpolationMode.Bicubic;
                case GmTransforms.ResizeInterpolationMode.Box:
                    return ResizeInterpolationMode.Box;
                case GmTransforms.ResizeInterpolationMode.Bspline:
                    return ResizeInterpolationMode.Bspline;
                case GmTransforms.ResizeInterpolationMode.CatmullRom:
                    return ResizeInterpolationMode.CatmullRom;
                case GmTransforms.ResizeInterpolationMode.Hamming:
                    return ResizeInterpolationMode.Hamming;
                case GmTransforms.ResizeInterpolationMode.Hermite:
                    return ResizeInterpolationMode.Hermite;
                case GmTransforms.ResizeInterpolationMode.Hyperbolic:
                    return ResizeInterpolationMode.Hyperbolic;
                case GmTransforms.ResizeInterpolationMode.Lagrange:
                    return ResizeInterpolationMode.Lagrange;
                case GmTransforms.ResizeInterpolationMode.Linear:
                    return ResizeInterpolationMode.Linear;
                case GmTransforms.ResizeInterpolationMode.Triangle:
                    return ResizeInterpolationMode.Triangle;
                default:
                    throw new System.NotImplementedException($"Unexpected ResizeInterpolationMode: {source}.");
            }
        }
    }
}
