/*
 * Holds the colour, opacity and size of a glow effect, with a check on every assignment.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Effects
{
    public class Glow : Effect
    {
        // Properties
        public Color Color
        {
            get
            {
                return this._color;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Color");
                }
                this._color = value;
            }
        }

        public float Opacity
        {
            get
            {
                return this._opacity;
            }
            set
            {
                // Opacity is a fraction in the closed range 0..1; 1.2 or -0.1 throws with the
                // shared out-of-range message.
                if ((value < 0f) || (value > 1f))
                {
                    throw new ArgumentOutOfRangeException("Opacity", ExceptionMessages.OPACITY_OUT_OF_RANGE);
                }
                this._opacity = value;
            }
        }

        public float Size
        {
            get
            {
                return this._size;
            }
            set
            {
                // Size must be strictly positive: 0 throws here, while Shadow's Size accepts 0.
                if (value <= 0f)
                {
                    throw new ArgumentOutOfRangeException("Size", ExceptionMessages.NEGATIVE_RADIUS);
                }
                this._size = value;
            }
        }


        // Fields
        private Color _color;
        private float _opacity;
        private float _size;
    }
}
