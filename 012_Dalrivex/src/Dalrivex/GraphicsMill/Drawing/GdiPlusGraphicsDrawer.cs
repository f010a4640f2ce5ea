using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>Gives the handlers of its Draw event a System.Drawing graphics on each image passing through the pipeline.</summary>
    public sealed class GdiPlusGraphicsDrawer : Drawer
    {
        private EventHandler<GdiPlusGraphicsDrawEventArgs> _gdiDraw;

        public new event EventHandler<GdiPlusGraphicsDrawEventArgs> Draw
        {
            add { _gdiDraw += value; }
            remove { _gdiDraw -= value; }
        }

        /// <summary>Raises BeginDraw, then Draw on a 32-bit ARGB copy of the image, then EndDraw; the image comes back in its own pixel format.</summary>
        internal override Bitmap Process(Bitmap image)
        {
            OnBeginDraw();
            Bitmap argb = new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(image);
            Bitmap owned = ReferenceEquals(argb, image) ? new Bitmap(image) : argb;
            using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, owned.Width), Math.Max(1, owned.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                Graphics.CopyPixels(owned, surface, true);
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(surface))
                {
                    if (_gdiDraw != null)
                        _gdiDraw(this, new GdiPlusGraphicsDrawEventArgs(graphics, owned.Width, owned.Height));
                }
                Graphics.CopyPixels(owned, surface, false);
            }
            OnEndDraw();
            if (image.PixelFormat == PixelFormat.Format32bppArgb)
                return owned;
            Bitmap result = new Transforms.ColorConverter(image.PixelFormat) { Palette = image.Palette }.Process(owned);
            owned.Dispose();
            return result;
        }
    }

    /// <summary>The System.Drawing graphics a GdiPlusGraphicsDrawer hands to its Draw handlers, and the size of the image.</summary>
    public sealed class GdiPlusGraphicsDrawEventArgs : EventArgs
    {
        internal GdiPlusGraphicsDrawEventArgs(System.Drawing.Graphics graphics, int width, int height)
        {
            Graphics = graphics;
            Width = width;
            Height = height;
        }

        public System.Drawing.Graphics Graphics { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
