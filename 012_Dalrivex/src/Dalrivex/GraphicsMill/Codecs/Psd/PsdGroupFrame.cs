/*
 * Models a group layer whose child frames and stored bounds are read straight from private fields;
 * a group has no pixels of its own.
 */
namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public sealed class PsdGroupFrame : PsdFrame
    {
        #region Private fields
        GroupedFrameCollection _frames;

        int _width;
        int _height;

        int _x;
        int _y;
        #endregion

        #region Public properties
        public GroupedFrameCollection Frames
        {
            get { return _frames; }
        }

        public override int X
        {
            get { return _x; }
        }

        public override int Y
        {
            get { return _y; }
        }

        public override int Height
        {
            get { return _height; }
        }

        public override int Width
        {
            get { return _width; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sealed, so no subclass of a group can supply raster data; callers must read the child
        /// frames instead.
        /// </summary>
        public sealed override Bitmap GetBitmap()
        {
            throw new InvalidSourceException(ExceptionMessages.NO_RASTER_DATA);
        }
        #endregion
    }
}
