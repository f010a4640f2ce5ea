/*
 * Translates blend modes between the model's BlendMode enum and the graphics library's
 * GmTransforms.BlendMode, in both directions. The model names carry a "Blend" prefix
 * (BlendMultiply ↔ Multiply), so each direction is an explicit switch rather than a cast or name
 * lookup. The two switches cover the same fourteen modes, so any listed value survives a round
 * trip ToGm then ToModel unchanged. A value outside the list throws instead of falling back to a
 * default mode.
 */
using System;
using GmTransforms = Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class BlendModeExtensionMethods
    {
        /// <summary>
        /// Maps each of the fourteen model modes to the library mode of the same name without the
        /// prefix, e.g. BlendMode.BlendSoftLight becomes GmTransforms.BlendMode.SoftLight.
        /// </summary>
        public static GmTransforms.BlendMode ToGm(this BlendMode source)
        {
            switch (source)
            {
                case BlendMode.BlendDifference:
                    return GmTransforms.BlendMode.Difference;
                case BlendMode.BlendDivide:
                    return GmTransforms.BlendMode.Divide;
                case BlendMode.BlendExclusion:
                    return GmTransforms.BlendMode.Exclusion;
                case BlendMode.BlendLighten:
                    return GmTransforms.BlendMode.Lighten;
                case BlendMode.BlendMultiply:
                    return GmTransforms.BlendMode.Multiply;
                case BlendMode.BlendNormal:
                    return GmTransforms.BlendMode.Normal;
                case BlendMode.BlendAverage:
                    return GmTransforms.BlendMode.Average;
                case BlendMode.BlendScreen:
                    return GmTransforms.BlendMode.Screen;
                case BlendMode.BlendDarken:
                    return GmTransforms.BlendMode.Darken;
                case BlendMode.BlendOverlay:
                    return GmTransforms.BlendMode.Overlay;
                case BlendMode.BlendHardLight:
                    return GmTransforms.BlendMode.HardLight;
                case BlendMode.BlendSoftLight:
                    return GmTransforms.BlendMode.SoftLight;
                case BlendMode.BlendColorBurn:
                    return GmTransforms.BlendMode.ColorBurn;
                case BlendMode.BlendColorDodge:
                    return GmTransforms.BlendMode.ColorDodge;
                // Reached by an integer cast to BlendMode that matches no case, or by a model
                // value with no case here; a new model mode needs a case added here and in
                // ToModel.
                default:
                    throw new NotImplementedException($"Unexpected BlendMode: {source}.");
            }
        }

        /// <summary>
        /// Inverse of ToGm over the same fourteen modes, so the two switches must be kept in step
        /// when a mode is added.
        /// </summary>
        public static BlendMode ToModel(this GmTransforms.BlendMode source)
        {
            switch (source)
            {
                case GmTransforms.BlendMode.Difference:
                    return BlendMode.BlendDifference;
                case GmTransforms.BlendMode.Divide:
                    return BlendMode.BlendDivide;
                case GmTransforms.BlendMode.Exclusion:
                    return BlendMode.BlendExclusion;
                case GmTransforms.BlendMode.Lighten:
                    return BlendMode.BlendLighten;
                case GmTransforms.BlendMode.Multiply:
                    return BlendMode.BlendMultiply;
                case GmTransforms.BlendMode.Normal:
                    return BlendMode.BlendNormal;
                case GmTransforms.BlendMode.Average:
                    return BlendMode.BlendAverage;
                case GmTransforms.BlendMode.Screen:
                    return BlendMode.BlendScreen;
                case GmTransforms.BlendMode.Darken:
                    return BlendMode.BlendDarken;
                case GmTransforms.BlendMode.Overlay:
                    return BlendMode.BlendOverlay;
                case GmTransforms.BlendMode.HardLight:
                    return BlendMode.BlendHardLight;
                case GmTransforms.BlendMode.SoftLight:
                    return BlendMode.BlendSoftLight;
                case GmTransforms.BlendMode.ColorBurn:
                    return BlendMode.BlendColorBurn;
                case GmTransforms.BlendMode.ColorDodge:
                    return BlendMode.BlendColorDodge;
                // Library modes with no model counterpart land here and throw, so converting a
                // layer that uses such a mode fails rather than silently becoming Normal.
                default:
                    throw new NotImplementedException($"Unexpected BlendMode: {source}.");
            }
        }
    }
}
