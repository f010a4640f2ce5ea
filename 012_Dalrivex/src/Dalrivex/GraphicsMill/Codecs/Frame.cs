using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>A frame (page, layer) of an image file, read through its reader.</summary>
    public class Frame : Image
    {
        private ImageReader _reader;
        private int _index;
        private ImagingFramework.EngineBitmap _decoded;
        private protected ImagingFramework.FramePtr _pIfwFrame;

        internal Frame()
            : base("Frame", true, false, true)
        {
        }

        internal void Attach(ImageReader reader, int index)
        {
            _reader = reader;
            _index = index;
        }

        /// <summary>Gets the reader of the frame.</summary>
        internal ImageReader Reader
        {
            get { return _reader; }
        }

        /// <summary>Gets the position of the frame in the file.</summary>
        public int Index
        {
            get { return _index; }
        }

        private ImagingFramework.EngineBitmap Decoded
        {
            get
            {
                if (_decoded == null)
                {
                    ValidateState();
                    _decoded = _reader.ReadFrame(_index);
                }
                return _decoded;
            }
        }

        public override int Width
        {
            get { return Decoded.Width; }
        }

        public override int Height
        {
            get { return Decoded.Height; }
        }

        public override PixelFormat PixelFormat
        {
            get { return (PixelFormatEnum)Decoded.PixelFormat; }
        }

        public override float DpiX
        {
            get { return (float)Decoded.DpiX; }
            set { Decoded.DpiX = value; }
        }

        public override float DpiY
        {
            get { return (float)Decoded.DpiY; }
            set { Decoded.DpiY = value; }
        }

        public override ColorProfile ColorProfile { get; set; }

        public override ColorPalette Palette
        {
            get
            {
                uint[] entries = Decoded.Palette;
                if (entries == null)
                    return null;
                ColorPalette palette = new ColorPalette();
                foreach (uint argb in entries)
                    palette.Add(RgbColor.FromArgb32((int)argb));
                return palette;
            }
            protected set { }
        }

        public override Ink Ink { get; set; }

        /// <summary>Decodes the frame into a new bitmap.</summary>
        public virtual Bitmap GetBitmap()
        {
            ValidateState();
            Bitmap bitmap = new Bitmap();
            bitmap.EngineBitmap.TakeFrom(Decoded.Clone());
            ColorPalette palette = Palette;
            if (palette != null)
                bitmap.PaletteInternal = palette;
            bitmap.ColorProfile = ColorProfile;
            return bitmap;
        }

        internal override Bitmap Produce()
        {
            return GetBitmap();
        }

        protected override void Dispose(bool disposing)
        {
            if (_decoded != null)
                _decoded.Dispose();
            _decoded = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>The frames of a reader.</summary>
    public class FrameCollectionBase : IEnumerable
    {
        private protected readonly ImageReader _reader;
        private protected readonly List<Frame> _items = new List<Frame>();

        internal FrameCollectionBase(ImageReader reader)
        {
            _reader = reader;
        }

        private protected virtual Frame CreateFrame()
        {
            return new Frame();
        }

        private void Load()
        {
            if (_items.Count == 0)
            {
                int count = _reader.FrameCount;
                for (int i = 0; i < count; i++)
                {
                    Frame frame = CreateFrame();
                    frame.Attach(_reader, i);
                    _items.Add(frame);
                }
            }
        }

        public int Count
        {
            get
            {
                Load();
                return _items.Count;
            }
        }

        /// <summary>Gets the frame at the position.</summary>
        public Frame this[int index]
        {
            get { return GetFrame(index); }
        }

        internal Frame GetFrame(int index)
        {
            Load();
            return _items[index];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            Load();
            return _items.GetEnumerator();
        }
    }

    /// <summary>The frames of a reader, of the reader's frame type.</summary>
    public class FrameCollection<T> : FrameCollectionBase, IEnumerable<T> where T : Frame
    {
        internal FrameCollection(ImageReader reader)
            : base(reader)
        {
        }

        private protected override Frame CreateFrame()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        public T this[int index]
        {
            get { return (T)GetFrame(index); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }
    }
}
