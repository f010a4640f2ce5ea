/*
 * Holds three fixed float adjustments (contrast, hue and saturation) as shared static read-only
 * values.
 */
namespace Dalrivex.DesignAtoms.Canvas.Effects
{
    internal class MoreBrownAlgorithm
    {
        public static readonly float Contrast = 0.08f;

        public static readonly float Hue = 0.099999994f;

        public static readonly float Saturation = -0.25f;

    }
}
