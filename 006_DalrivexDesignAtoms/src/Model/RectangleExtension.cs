/*
 * Extension methods that grow or shrink a RectangleF by a Margin, side by side, and return its
 * center as the model's own PointF type.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System.Drawing;

    public static class RectangleExtension
    {
        /// <summary>
        /// Moves each edge outward by its margin, so LTRB (10,10,30,30) with margin 2 becomes
        /// (8,8,32,32). GetShrinked moves the edges inward instead, and margins wider than the
        /// rectangle give a negative width or height.
        /// </summary>
        public static RectangleF GetInflated(this RectangleF rect, Margin margin)
        {
            return RectangleF.FromLTRB(
                rect.Left - margin.Left,
                rect.Top - margin.Top,
                rect.Right + margin.Right,
                rect.Bottom + margin.Bottom);
        }

        public static RectangleF GetShrinked(this RectangleF rect, Margin margin)
        {
            return RectangleF.FromLTRB(
                rect.Left + margin.Left,
                rect.Top + margin.Top,
                rect.Right - margin.Right,
                rect.Bottom - margin.Bottom);
        }

        public static Math.PointF GetCenter(this RectangleF rect)
        {
            return new Math.PointF(rect.X + (rect.Width / 2f), rect.Y + (rect.Height / 2f));
        }
    }
}
