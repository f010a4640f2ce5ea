/*
 * Holds the colour, size, offsets and opacity of a shadow effect, and takes ownership of its
 * colour: Dispose releases the colour object through IDisposable. The constructor assigns through
 * the properties, so its arguments face the same checks as later assignments, and opacity starts
 * at 1. The offsets are stored unchecked and may be negative.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Effects
{
    public class Shadow : Effect, IDisposable
    {
        /// <summary>Creates a fully opaque shadow of the colour, blurred by the size, offset by the offsets.</summary>
        public Shadow(Color color, float size, float offsetX, float offsetY)
        {
            // Because these are property assignments, a null colour, a negative size or an
            // out-of-range opacity throws from the constructor itself.
            Color = color;
            Size = size;
            OffsetX = offsetX;
            OffsetY = offsetY;
            Opacity = 1f;
        }

        // Methods
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path releases the colour; with false, nothing is touched.
            if (disposing)
            {
                this.ReleaseColor();
            }
        }

        public void Dispose()
        {
            // After explicit disposal, GC.SuppressFinalize tells the runtime that this object
            // needs no finalization.
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The colour instance handed to Color is disposed here, so a colour shared with other
        /// objects should not be used after this Shadow is disposed.
        /// </summary>
        private void ReleaseColor()
        {
            Color color = this._color;
            if (color != null)
            {
                ((IDisposable)color).Dispose();
            }
            GC.KeepAlive(this);
        }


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

        public float OffsetX
        {
            get
            {
                return this._offsetX;
            }
            set
            {
                this._offsetX = value;
            }
        }

        public float OffsetY
        {
            get
            {
                return this._offsetY;
            }
            set
            {
                this._offsetY = value;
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
                // Closed range 0..1; the constructor relies on it when it sets 1.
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
                // Size 0 is accepted; only negative values throw.
                if (value < 0f)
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
        private float _offsetX;
        private float _offsetY;
    }
}
