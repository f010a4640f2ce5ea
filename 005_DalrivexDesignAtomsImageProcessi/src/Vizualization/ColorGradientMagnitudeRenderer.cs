/*
 * Draws one chosen component of a color gradient onto a same-size bitmap, brightening a base color
 * in proportion to that component's magnitude. Pixels whose component is zero are left as they
 * were. The supplied delegate picks the component; the brightness factor and color set the look.
 */
using System;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ImageProcessing.Vizualization
{
    public class ColorGradientMagnitudeRenderer : IColorGradientRenderer
    {
        /// <summary>
        /// Largest length a vector with components of 0 to 255 can have, about 360.62; magnitudes
        /// are divided by it to land near the 0 to 1 range.
        /// </summary>
        private static readonly float _maxMagnitude = MathUtils.Distance(0f, 0f, 255f, 255f);

        private readonly Func<GradientVector, VectorInt> _extractComponent;
        private readonly float _brightnessFactor;
        private readonly RgbColor _color;

        public ColorGradientMagnitudeRenderer(
            Func<GradientVector, VectorInt> extractComponent, 
            float brightnessFactor, 
            RgbColor color)
        {
            _extractComponent = extractComponent;
            _brightnessFactor = brightnessFactor;
            _color = color;
        }

        public void DrawColorGradient(Bitmap bitmap, ImageColorGradient colorGradient)
        {
            // Gradient coordinates are written straight to pixels, so a size mismatch is rejected
            // up front.
            if (bitmap.Width != colorGradient.Width
                || bitmap.Height != colorGradient.Height)
            {
                throw new ArgumentException($"Bitmap must be the same size as {nameof(colorGradient)}");
            }
            
            for (int x = 0; x < colorGradient.Width; x++)
            {
                for (int y = 0; y < colorGradient.Height; y++)
                {
                    var gradientVector = new LocatedGradientVector(colorGradient.GetGradientAt(x, y), new VectorInt(x, y));
                    RenderGradientVector(bitmap, gradientVector);
                }
            }
        }

        private void RenderGradientVector(Bitmap bitmap, LocatedGradientVector gradient)
        {
            // Zero components skip drawing, so the bitmap's existing pixels show through there.
            if (_extractComponent.Invoke(gradient.GradientVector).IsZero)
            {
                return;
            }
            
            bitmap.SetPixel(gradient.Location.X, gradient.Location.Y, ExtractColor(gradient.GradientVector));
        }

        private Color ExtractColor(GradientVector gradientVector)
        { 
            // The value is clamped to 0 to 1. Magnitude 180.31 with factor 1 gives 0.5, and a
            // factor of 3 would give 1.5, clamped to 1.
            var brightnessFactor = (float) MathUtils.Clamp(_extractComponent(gradientVector).Magnitude / _maxMagnitude * _brightnessFactor, 0d, 1d);

            var r = (byte)(_color.R * brightnessFactor);
            var g = (byte)(_color.G * brightnessFactor);
            var b = (byte)(_color.B * brightnessFactor);
            // Alpha is scaled as well, so weak components come out more transparent. With 0.5,
            // (255,0,0,255) becomes (127,0,0,127), because the byte casts truncate.
            var a = (byte)(_color.A * brightnessFactor);

            return new RgbColor(r, g, b, a);
        }
    }
}
