/*
 * Converts flip types between the rendering configuration's nested enum and the library's
 * transform enum, with one switch in each direction. The four members None, Horizontal, Vertical
 * and Diagonal map one to one, so a round trip returns the input. Any other value throws
 * NotImplementedException naming it.
 */
using System;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class FlipTypeConverter
    {
        public static Dalrivex.GraphicsMill.Transforms.FlipType ToGm(this Dalrivex.DesignAtoms.Configuration.RenderingConfig.FlipType source)
        {
            // Matching by member name keeps the mapping correct even if the two enums number their
            // members differently.
            switch (source)
            {
                case RenderingConfig.FlipType.Diagonal:
                    return Dalrivex.GraphicsMill.Transforms.FlipType.Diagonal;

                case RenderingConfig.FlipType.Horizontal:
                    return Dalrivex.GraphicsMill.Transforms.FlipType.Horizontal;

                case RenderingConfig.FlipType.None:
                    return Dalrivex.GraphicsMill.Transforms.FlipType.None;

                case RenderingConfig.FlipType.Vertical:
                    return Dalrivex.GraphicsMill.Transforms.FlipType.Vertical;

                default:
                    throw new NotImplementedException(string.Format("Unexpected FlipType: {0}.", source));
            }
        }

        /// <summary>
        /// Exact inverse of ToGm for the same four members.
        /// </summary>
        public static Dalrivex.DesignAtoms.Configuration.RenderingConfig.FlipType ToModel(this Dalrivex.GraphicsMill.Transforms.FlipType source)
        {
            switch (source)
            {
                case Dalrivex.GraphicsMill.Transforms.FlipType.Diagonal:
                    return RenderingConfig.FlipType.Diagonal;

                case Dalrivex.GraphicsMill.Transforms.FlipType.Horizontal:
                    return RenderingConfig.FlipType.Horizontal;

                case Dalrivex.GraphicsMill.Transforms.FlipType.None:
                    return RenderingConfig.FlipType.None;

                case Dalrivex.GraphicsMill.Transforms.FlipType.Vertical:
                    return RenderingConfig.FlipType.Vertical;

                default:
                    throw new NotImplementedException(string.Format("Unexpected FlipType: {0}.", source));
            }
        }
    }
}
