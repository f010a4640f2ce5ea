/*
 * Converts colours between RGB and HSL, with H, S and L normally in 0..1 and H a fraction of a
 * full turn. The Color constructor goes through RgbColor into SetHslFromRgb. ToRgbColor rebuilds
 * each channel with Hue2Rgb at hue offsets a third of a turn apart. The setters do no clamping.
 */
using System;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Common
{
    public class HslColor
    {
        public float H { get; set; }
        public float S { get; set; }
        public float L { get; set; }

        public HslColor()
        {
        }

        public HslColor(Color color)
        {
            SetHslFromRgb((color as RgbColor) ?? new RgbColor(color));
        }

        public RgbColor ToRgbColor()
        {
            // Zero saturation is a gray with every channel at L*255; for example L=0.5 gives
            // 127.5, which rounds to 128, and values past 255 make Convert.ToByte throw.
            if (S == 0)
            {
                var v = System.Convert.ToByte(L * 255);
                return new RgbColor(v, v, v);
            }

            float var2;
            if (L < 0.5d)
            {
                var2 = L * (1 + S);
            }
            else
                var2 = (L + S) - (S * L);

            // For H=0, S=1, L=0.5 this gives var2=1 and var1=0, so red comes out 255 and green 0.
            float var1 = 2 * L - var2;

            var r = System.Convert.ToByte(255 * Hue2Rgb(var1, var2, H + 0.333333333f));
            var g = System.Convert.ToByte(255 * Hue2Rgb(var1, var2, H));
            var b = System.Convert.ToByte(255 * Hue2Rgb(var1, var2, H - 0.333333333f));
            return new RgbColor(r, g, b);
        }

        private void SetHslFromRgb(RgbColor color)
        {
            float r = ((float)color.R / 255);
            float g = ((float)color.G / 255);
            float b = ((float)color.B / 255);

            float minColor = Math.Min(Math.Min(r, g), b);
            float maxColor = Math.Max(Math.Max(r, g), b);
            float colorDelta = maxColor - minColor;

            float l = ((maxColor + minColor) / 2);

            float h = 0;
            float s = 0;

            // Equal channels leave hue and saturation at 0.
            if (colorDelta != 0)
            {
                if (l < 0.5f)
                {
                    s = colorDelta / (maxColor + minColor);
                }
                else
                {
                    s = colorDelta / (2 - maxColor - minColor);
                }

                // Each delta is a channel's shortfall from the maximum in sixths of a turn, plus a
                // half; pure red gives deltaG=deltaB≈0.667, so h=0, and s=1/(2-1)=1.
                float deltaR = (((maxColor - r) / 6) + (colorDelta / 2)) / colorDelta;
                float deltaG = (((maxColor - g) / 6) + (colorDelta / 2)) / colorDelta;
                float deltaB = (((maxColor - b) / 6) + (colorDelta / 2)) / colorDelta;

                // Ties for the maximum resolve to red first, then green.
                if (r == maxColor)
                {
                    h = deltaB - deltaG;
                }
                else if (g == maxColor)
                {
                    h = (0.333333333f) + deltaR - deltaB;
                }
                else if (b == maxColor)
                {
                    h = (0.666666667f) + deltaG - deltaR;
                }

                if (h < 0)
                {
                    h += 1;
                }
                if (h > 1)
                {
                    h -= 1;
                }
            }
            H = h;
            S = s;
            L = l;
        }

        /// <summary>
        /// After one wrap of vh into 0..1, the result ramps from v1 up to v2 over the first sixth,
        /// holds v2 up to a half, falls back to v1 by two thirds, then stays at v1.
        /// </summary>
        private float Hue2Rgb(float v1, float v2, float vh)
        {
            if (vh < 0)
            {
                vh += 1;
            }
            if (vh > 1)
            {
                vh -= 1;
            }
            if (((6 * vh) < 1))
            {
                return (v1 + (v2 - v1) * 6 * vh);
            }
            if (((2 * vh) < 1))
            {
                return v2;
            }
            if (((3 * vh) < 2))
            {
                return (v1 + (v2 - v1) * ((0.666666667f - vh) * 6));
            }
            return v1;
        }
    }
}
