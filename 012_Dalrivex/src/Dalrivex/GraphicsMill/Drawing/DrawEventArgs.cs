/*
 * Read-only event data that hands a Graphics and an integer width and height to a handler; all
 * three are fixed by the internal constructor.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class DrawEventArgs : EventArgs
    {
        /// <summary>
        /// The Graphics reference is stored as given, so a handler draws on the same surface the
        /// raiser created.
        /// </summary>
        internal DrawEventArgs(Graphics graphics, int width, int height)
        {
            this._graphics = graphics;
            this._width = width;
            this._height = height;
        }


        // Properties
        public Graphics Graphics
        {
            get
            {
                return this._graphics;
            }
        }

        public int Width
        {
            get
            {
                return this._width;
            }
        }

        public int Height
        {
            get
            {
                return this._height;
            }
        }


        // Fields
        private Graphics _graphics;
        private int _width;
        private int _height;
    }
}
