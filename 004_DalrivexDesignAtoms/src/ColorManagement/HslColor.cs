/*
 * Holds a color as hue, saturation and lightness floats, each on a 0..1 scale, with hue as a
 * fraction of the full circle. It converts to and from 8-bit RGB. The constructor turns any
 * GraphicsMill color into RgbColor before deriving HSL, and ToRgbColor reverses the mapping
 * through the piecewise Hue2Rgb ramp.
 */
using System;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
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
            // Non-RGB colors go through the RgbColor conversion constructor first.
            var rgb = color is RgbColor ? (RgbColor)color : new RgbColor(color);
            SetHslFromRgb(rgb);
        }

        public RgbColor ToRgbColor()
        {
            if (S == 0)
            {
                // Convert.ToByte rounds to the nearest even value, so L = 0.5 gives 127.5, which
                // becomes 128. An L outside 0..1 throws OverflowException.
                var grayscale = System.Convert.ToByte(L * 255);

                return new RgbColor(grayscale, grayscale, grayscale);
            }

            float temp;

            // temp is the upper channel bound and otherTemp the lower one. For example, H = 0, S =
            // 1, L = 0.5 gives temp = 1 and otherTemp = 0, then red vh = 1/3 returns 1 and green
            // vh = 0 returns 0, so the result is (255, 0, 0).
            if (L < 0.5)
            {
                temp = L * (1 + S);
            }
            else
            {
                temp = L + S - S * L;
            }

            var otherTemp = 2 * L - temp;

            var red = System.Convert.ToByte(255 * Hue2Rgb(otherTemp, temp, H + 1 / 3f));
            var green = System.Convert.ToByte(255 * Hue2Rgb(otherTemp, temp, H));
            var blue = System.Convert.ToByte(255 * Hue2Rgb(otherTemp, temp, H - 1 / 3f));

            return new RgbColor(red, green, blue);
        }

        private void SetHslFromRgb(RgbColor color)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float min = Math.Min(Math.Min(r, g), b);    //Min. value of RGB
            float max = Math.Max(Math.Max(r, g), b);    //Max. value of RGB
            float maxMinusMin = max - min;             //Delta RGB value 

            float h = 0;
            float s = 0;
            // Lightness is the midpoint of the channel extremes. When max equals min the color is
            // gray, and hue and saturation stay 0.
            float l = (max + min) / 2;

            if (maxMinusMin != 0)
            {
                if (l < 0.5f)
                {
                    s = maxMinusMin / (max + min);
                }
                else
                {
                    s = maxMinusMin / (2.0f - max - min);
                }

                // Each term measures how far a channel sits below max, scaled by the delta. For
                // pure red (255, 0, 0): red = 0.5 and green = blue ≈ 0.667, and since r is max, h
                // = 0.
                float red = ((max - r) / 6f + maxMinusMin / 2) / maxMinusMin;
                float green = ((max - g) / 6f + maxMinusMin / 2) / maxMinusMin;
                float blue = ((max - b) / 6f + maxMinusMin / 2) / maxMinusMin;

                if (r == max)
                {
                    h = blue - green;
                }
                else if (g == max)
                {
                    h = (1f / 3f) + red - blue;
                }
                else if (b == max)
                {
                    h = (2f / 3f) + green - red;
                }

                // Hue wraps back into 0..1.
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

        private float Hue2Rgb(float v1, float v2, float vh)
        {
            // Wraps vh into 0..1 and then applies a piecewise ramp: rising from v1 over the first
            // sixth, flat at v2 up to one half, falling back until two thirds, and v1 after that.
            if (vh < 0)
            {
                vh += 1;
            }

            if (vh > 1)
            {
                vh -= 1;
            }

            if ((6 * vh) < 1)
            {
                return v1 + (v2 - v1) * 6f * vh;
            }

            if ((2 * vh) < 1)
            {
                return v2;
            }

            if ((3 * vh) < 2)
            {
                return v1 + (v2 - v1) * ((2f / 3f) - vh) * 6f;
            }

            return v1;
        }
    }
}
