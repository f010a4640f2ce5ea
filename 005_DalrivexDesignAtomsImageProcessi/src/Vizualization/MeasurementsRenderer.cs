/*
 * Overlays width measurements on a bitmap as one-pixel lines with the origin pixel marked in its
 * own color. Coordinates can be scaled for bitmaps enlarged from the measured image.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Vizualization
{
    public class MeasurementsRenderer
    {
        private readonly Pen _linePen;
        private readonly RgbColor _originColor;

        public MeasurementsRenderer(RgbColor lineColor, RgbColor originColor)
        {
            _linePen = new Pen(lineColor, 1);
            _originColor = originColor;
        }

        public void DrawMeasurements(Bitmap bitmap, IEnumerable<Measurement> measurements, float scale = 1.0f)
        {
            foreach (var measurement in measurements)
            {
                DrawMeasurement(bitmap, measurement, scale);
            }
        }

        private void DrawMeasurement(Bitmap bitmap, Measurement measurement, float scale)
        {
            // Adding half the scale puts each point at the centre of its enlarged pixel: origin
            // (10,4) at scale 4 maps to (42,18).
            var halfPixelOffset = scale / 2;
            var originX = measurement.Origin.X * scale + halfPixelOffset;
            var originY = measurement.Origin.Y * scale + halfPixelOffset;
            var endX = measurement.End.X * scale + halfPixelOffset;
            var endY = measurement.End.Y * scale + halfPixelOffset;
            
            // A new graphics object is opened and disposed for each measurement.
            using (var graphics = bitmap.GetAdvancedGraphics())
            {
                graphics.DrawLine(_linePen, originX, originY, endX, endY);

                // The origin pixel is set after the line so the line doesn't cover its marker.
                bitmap.SetPixel((int)originX, (int)originY, _originColor);
            }
        }
    }
}
