using System;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;

    /// <summary>
    /// One page of a PDF being written, drawn through the writer's graphics in pixels at the
    /// page's resolution. Each call turns what it draws by the angle in degrees about the given
    /// rectangle's center or the text's position.
    /// </summary>
    internal class PdfPage
    {
        private readonly Graphics _graphics;

        public PdfPage(Graphics graphics)
        {
            _graphics = graphics;
        }

        public void FillRectangle(System.Drawing.Color color, System.Drawing.Rectangle rectangle, float angle)
        {
            var brush = new SolidBrush(color);
            Rotated(Center(rectangle), angle, () => _graphics.FillRectangle(brush, rectangle));
        }

        public void DrawRectangle(Pen pen, System.Drawing.Rectangle rectangle, float angle)
        {
            Rotated(Center(rectangle), angle, () => _graphics.DrawRectangle(pen, rectangle));
        }

        /// <summary>
        /// Draws the text with its top-left corner at x, y.
        /// </summary>
        public void DrawString(string text, Font font, System.Drawing.Color color, int x, int y, float angle)
        {
            var plainText = new PlainText(text, font, new SolidBrush(color)) { Position = new System.Drawing.PointF(x, y + font.MeasureString(text).Ascender) };
            Rotated(new System.Drawing.PointF(x, y), angle, () => _graphics.DrawText(plainText));
        }

        private static System.Drawing.PointF Center(System.Drawing.Rectangle rectangle)
        {
            return new System.Drawing.PointF(rectangle.X + rectangle.Width / 2f, rectangle.Y + rectangle.Height / 2f);
        }

        private void Rotated(System.Drawing.PointF center, float angle, Action draw)
        {
            Matrix previous = _graphics.Transform;
            using (Matrix rotated = previous != null ? previous.Clone() : new Matrix())
            {
                rotated.RotateAt(angle, center, MatrixOrder.Prepend);
                _graphics.Transform = rotated;
                try
                {
                    draw();
                }
                finally
                {
                    _graphics.Transform = previous;
                }
            }
        }
    }
}
