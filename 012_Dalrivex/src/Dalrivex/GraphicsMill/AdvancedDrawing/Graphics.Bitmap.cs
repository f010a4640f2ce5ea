using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed partial class Graphics
    {
        private readonly Bitmap _bitmap;

        /// <summary>Creates a graphics that draws on the bitmap.</summary>
        internal Graphics(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            _bitmap = bitmap;
            _transform = new System.Drawing.Drawing2D.Matrix();
            _clippingPaths = new ClippingPathCollection(this);
            _indexedColors = new IndexedColorCollection(this);
        }

        /// <summary>Gets the bitmap the graphics draws on.</summary>
        internal Bitmap Bitmap
        {
            get { return _bitmap; }
        }
    }
}
