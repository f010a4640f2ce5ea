using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill
{
  public sealed partial class Bitmap
  {
    /// <summary>
    /// Gets a System.Drawing graphics that draws on the bitmap. The drawing is made on a 32-bit
    /// ARGB copy of the pixels, which comes back into the bitmap, in its own pixel format, before
    /// the bitmap's pixels are next read.
    /// </summary>
    public System.Drawing.Graphics GetGdiPlusGraphics()
    {
      Bitmap argb = PixelFormat == PixelFormat.Format32bppArgb
        ? this
        : new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(this);
      System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, Width), Math.Max(1, Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      AdvancedDrawing.Graphics.CopyPixels(argb, surface, true);
      PixelFormat format = PixelFormat;
      ColorPalette palette = Palette;
      EngineBitmap.SetPendingWrite(() =>
      {
        AdvancedDrawing.Graphics.CopyPixels(argb, surface, false);
        surface.Dispose();
        if (ReferenceEquals(argb, this))
          return;
        using (Bitmap converted = new Transforms.ColorConverter(format) { Palette = palette }.Process(argb))
          Buffer.BlockCopy(converted.EngineBitmap.Pixels, 0, EngineBitmap.Pixels, 0, EngineBitmap.Pixels.Length);
        argb.Dispose();
      });
      return System.Drawing.Graphics.FromImage(surface);
    }

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// from a System.Drawing.Bitmap.</summary>
    /// <param name="bitmap">The System.Drawing.Bitmap to copy.</param>
    public unsafe Bitmap(System.Drawing.Bitmap bitmap)
      : base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        if (bitmap == null)
        {
          throw new ArgumentNullException("bitmap");
        }

        this._pIfwBitmapData = CreateNativeBitmapData(null);
        MemoryStream stream = new MemoryStream();
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;
        Load(stream);
        succeeded = true;
      }
      finally
      {
        if (!succeeded)
        {
          base.Dispose(true);
        }
      }
    }

    private Bitmap(SerializationInfo info, StreamingContext context)
      : this()
    {
      byte[] bytes = (byte[])info.GetValue("Data", typeof(byte[]));
      Load(new MemoryStream(Compression.Unzip(bytes)));
    }

    /// <summary>Gets the engine bitmap that holds the pixels.</summary>
    internal unsafe ImagingFramework.EngineBitmap EngineBitmap
    {
      get { return ImagingHelper.BitmapData_Get(Module1.GetImageParams(GetIfwBitmapData())); }
    }

    /// <summary>Gives the bitmap new pixels of the size and format, filled with the colour when one is given.</summary>
    private void Create(int width, int height, PixelFormat format, ColorPalette palette, Color color)
    {
      if (width < 0 || height < 0)
      {
        throw new ArgumentOutOfRangeException(width < 0 ? "width" : "height", ExceptionMessages.NEGATIVE_IMAGE_SIZE);
      }

      if (format == PixelFormat.FormatUnknown)
      {
        throw new UnsupportedPixelFormatException();
      }

      unsafe
      {
        if (this._pIfwBitmapData == null)
        {
          this._pIfwBitmapData = CreateNativeBitmapData(null);
        }
      }

      EngineBitmap.Allocate(width, height, (int)format);
      if (format.IsIndexed)
      {
        PaletteInternal = palette ?? new ColorPalette(format.Size == 1 ? ColorPaletteType.BlackWhite : ColorPaletteType.Grayscale);
      }

      if (color != null)
      {
        Fill(color);
      }
    }

    /// <summary>Fills every pixel with the colour.</summary>
    internal void Fill(Color color)
    {
      PixelAccess access = new PixelAccess(this);
      ushort[] values = new ushort[Math.Max(access.Channels, 5)];
      System.Drawing.Color c = color.ToGdiplusColor();
      PixelAccess.FromRgba(this.PixelFormat, this.Palette, c.R * 257, c.G * 257, c.B * 257, c.A * 257, values);
      for (int y = 0; y < access.Height; y++)
      {
        for (int x = 0; x < access.Width; x++)
        {
          access.Set(x, y, values);
        }
      }
      GC.KeepAlive(this);
    }

    internal ColorPalette PaletteInternal
    {
      get
      {
        return _palette;
      }
      set
      {
        _palette = value;
        if (!_isDisposed && this.PixelFormat.IsIndexed && value != null)
        {
          uint[] entries = new uint[value.Count];
          for (int i = 0; i < entries.Length; i++)
          {
            entries[i] = (uint)value[i].ToGdiplusColor().ToArgb();
          }
          EngineBitmap.Palette = entries;
        }
      }
    }

    /// <summary>Gets or sets the colour profile.</summary>
    public override ColorProfile ColorProfile
    {
      get
      {
        return _profile;
      }
      set
      {
        _profile = value;
      }
    }

    /// <summary>Gets or sets the ink of a spot colour bitmap.</summary>
    public override Ink Ink
    {
      get
      {
        return _ink;
      }
      set
      {
        _ink = value;
      }
    }

    /// <summary>Creates a Dalrivex.GraphicsMill.AdvancedDrawing.Graphics that draws on this bitmap.</summary>
    public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics GetAdvancedGraphics()
    {
      ValidateState();
      return new Dalrivex.GraphicsMill.AdvancedDrawing.Graphics(this);
    }

    /// <summary>Draws a region of the bitmap on a device context, resized to the destination rectangle, with the opacity.</summary>
    private void DrawOnInternal(IntPtr hdc, float destinationX, float destinationY, float destinationWidth, float destinationHeight, float sourceX, float sourceY, float sourceWidth, float sourceHeight, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (opacity < 0f || opacity > 1f)
      {
        throw new ArgumentOutOfRangeException("opacity", ExceptionMessages.OPACITY_OUT_OF_RANGE);
      }
      ValidateState();
      using (Bitmap region = new Crop(Rectangle.Round(new RectangleF(sourceX, sourceY, sourceWidth, sourceHeight))).Process(this))
      using (Bitmap resized = new Resize((int)Math.Round(destinationWidth), (int)Math.Round(destinationHeight), interpolationMode).Process(region))
      using (System.Drawing.Bitmap gdiBitmap = resized.ToGdiPlusBitmap())
      using (System.Drawing.Graphics target = System.Drawing.Graphics.FromHdc(hdc))
      {
        System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
        matrix.Matrix33 = opacity;
        System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
        attributes.SetColorMatrix(matrix);
        target.CompositingMode = combine == CombineMode.Copy ? System.Drawing.Drawing2D.CompositingMode.SourceCopy : System.Drawing.Drawing2D.CompositingMode.SourceOver;
        target.DrawImage(gdiBitmap, new Rectangle((int)destinationX, (int)destinationY, gdiBitmap.Width, gdiBitmap.Height), 0, 0, gdiBitmap.Width, gdiBitmap.Height, GraphicsUnit.Pixel, attributes);
      }
    }

    /// <summary>Gets the colour of the pixel.</summary>
    public Color GetPixel(int x, int y)
    {
      CheckPoint(x, y);
      PixelAccess access = new PixelAccess(this);
      ushort[] values = new ushort[5];
      int r, g, b, a;
      access.GetRgba(x, y, values, out r, out g, out b, out a);
      if (PixelFormat.IsGrayscale)
      {
        return new GrayscaleColor((byte)(r >> 8), (byte)(a >> 8));
      }
      return RgbColor.FromArgb((byte)(a >> 8), (byte)(r >> 8), (byte)(g >> 8), (byte)(b >> 8));
    }

    /// <summary>Sets the colour of the pixel.</summary>
    public void SetPixel(int x, int y, Color color)
    {
      if (color == null)
      {
        throw new ArgumentNullException("color");
      }
      CheckPoint(x, y);
      PixelAccess access = new PixelAccess(this);
      System.Drawing.Color c = color.ToGdiplusColor();
      access.SetRgba(x, y, new ushort[5], c.R * 257, c.G * 257, c.B * 257, c.A * 257);
    }

    private void CheckPoint(int x, int y)
    {
      ValidateState();
      if (x < 0 || x >= Width)
      {
        throw new ArgumentOutOfRangeException("x");
      }
      if (y < 0 || y >= Height)
      {
        throw new ArgumentOutOfRangeException("y");
      }
    }

    /// <summary>Checks the licence of the bitmap class; without a valid key the licence manager refuses with a LicenseException.</summary>
    public void _ValidateLicenseKey()
    {
      LicenseManager.Validate(typeof(Bitmap), this);
    }

    /// <summary>Writes the bitmap as PNG data.</summary>
    private void Serialize(Stream stream)
    {
      Save(stream, new PngSettings());
    }

    private void LoadFromClipboard()
    {
      System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
      if (image == null)
      {
        throw new InvalidOperationException(ExceptionMessages.CANNOT_LOAD_BITMAP);
      }
      using (System.Drawing.Bitmap gdiBitmap = new System.Drawing.Bitmap(image))
      using (Bitmap bitmap = new Bitmap(gdiBitmap))
      {
        Swap(bitmap);
      }
    }

    private void LoadFromHdc(IntPtr hdc, Rectangle rect)
    {
      using (System.Drawing.Bitmap gdiBitmap = new System.Drawing.Bitmap(rect.Width, rect.Height))
      {
        using (System.Drawing.Graphics target = System.Drawing.Graphics.FromImage(gdiBitmap))
        using (System.Drawing.Graphics source = System.Drawing.Graphics.FromHdc(hdc))
        {
          IntPtr targetHdc = target.GetHdc();
          target.ReleaseHdc(targetHdc);
        }
        using (Bitmap bitmap = new Bitmap(gdiBitmap))
        {
          Swap(bitmap);
        }
      }
    }

    /// <summary>Converts the bitmap to a System.Drawing.Bitmap through PNG data.</summary>
    private System.Drawing.Bitmap ToGdiPlusBitmap()
    {
      MemoryStream stream = new MemoryStream();
      Save(stream, new PngSettings());
      stream.Position = 0;
      return new System.Drawing.Bitmap(stream);
    }

    /// <summary>A bitmap at the start of a pipeline hands on a copy of itself.</summary>
    internal override Bitmap Produce()
    {
      ValidateState();
      return new Bitmap(this);
    }

    /// <summary>A bitmap at the end of a pipeline takes over the image.</summary>
    internal override void Consume(Bitmap image)
    {
      Bitmap copy = new Bitmap(image);
      Swap(copy);
      copy.Dispose();
      _profile = image._profile;
      _ink = image._ink;
    }
  }
}
