using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Security;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NativeLayouts;

namespace Dalrivex.GraphicsMill
{
  /// <summary>The representation of a raster image.</summary>
  [Serializable]
  [LicenseProviderAttribute(typeof(Dalrivex.GraphicsMill.Licensing.LicenseProvider))]
  public sealed partial class Bitmap : Image, ISerializable
  {
    private ColorProfile _profile;
    private ColorPalette _palette;
    private Ink _ink;

    /// <summary>
    /// Owned by this object. It is freed when replaced in SetIfwBitmapData and on disposal, and it
    /// is null once disposed. It is excluded from serialization; GetObjectData writes the pixel
    /// data itself.
    /// </summary>
    [NonSerialized]
    private unsafe NativeBitmapHandle* _pIfwBitmapData;

    [NonSerialized]
    private TransformsProvider _transformsProvider;

    [NonSerialized]
    private ColorAdjustmentProvider _colorAdjustmentProvider;

    [NonSerialized]
    private ColorManagementProvider _colorManagementProvider;

    [NonSerialized]
    private ChannelsProvider _channelsProvider;

    [NonSerialized]
    private BitmapStatisticsProvider _statisticsProvider;

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// that is a copy of the specified Dalrivex.GraphicsMill.Bitmap object.</summary>
    /// <param name="bitmap">The Dalrivex.GraphicsMill.Bitmap object to copy.</param>
    /// <exception cref="System.ArgumentNullException">The bitmap is null.</exception>
    public unsafe Bitmap(Bitmap bitmap)
      : 
      base("Bitmap", true, true, true)
    {
      // Each constructor follows the same pattern: if any step throws, the base part is disposed
      // before the exception propagates, and succeeded becomes true only as the last step.
      bool succeeded = false;
      try
      {
        if (bitmap == null)
        {
          throw new ArgumentNullException("bitmap");
        }

        // Builds new native data from the source's data; SetIfwBitmapData then takes ownership of
        // it.
        NativeBitmapHandle* pBitmapData = CreateNativeBitmapData(bitmap);
        SetIfwBitmapData(pBitmapData);
        
        // The palette is cloned so that the two bitmaps never share one palette object.
        if (bitmap.Palette != null)
        {
          this.PaletteInternal = (ColorPalette)bitmap.Palette.Clone();
        }

        // Created eagerly from the source's provider, unlike the lazily created providers in the
        // other constructors.
        _colorManagementProvider = new ColorManagementProvider(this, bitmap.ColorManagement);

        // Keeps this object reachable until the native setup above has finished, so a finalizer
        // cannot release _pIfwBitmapData in the middle of the call. The same reason applies to the
        // other GC.KeepAlive(this) calls after native work.
        GC.KeepAlive(this);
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

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// with a background color and a specified palette.</summary>
    /// <param name="width">The width in pixels.</param>
    /// <param name="height">The height in pixels.</param>
    /// <param name="format">The pixel format.</param>
    /// <param name="color">The initial color.</param>
    /// <param name="palette">The palette.</param>
    /// <exception cref="System.ArgumentNullException">The color or the palette is null.</exception>
    public Bitmap(int width, int height, PixelFormat format, Color color, ColorPalette palette)
      : base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        if (color == null)
        {
          throw new ArgumentNullException("color");
        }

        if (palette == null)
        {
          throw new ArgumentNullException("palette");
        }

        Create(width, height, format, palette, color);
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

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// with a background color.</summary>
    /// <param name="width">The width in pixels.</param>
    /// <param name="height">The height in pixels.</param>
    /// <param name="format">The pixel format.</param>
    /// <param name="color">The initial color.</param>
    /// <exception cref="System.ArgumentNullException">The color is null.</exception>
    public Bitmap(int width, int height, PixelFormat format, Color color)
      : base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        if (color == null)
        {
          throw new ArgumentNullException("color");
        }

        Create(width, height, format, null, color);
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

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// with a specified palette.</summary>
    /// <param name="width">The width in pixels.</param>
    /// <param name="height">The height in pixels.</param>
    /// <param name="format">The pixel format.</param>
    /// <param name="palette">The palette.</param>
    /// <exception cref="System.ArgumentNullException">The palette is null.</exception>
    public Bitmap(int width, int height, PixelFormat format, ColorPalette palette)
      : base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        if (palette == null)
        {
          throw new ArgumentNullException("palette");
        }

        Create(width, height, format, palette, null);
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

    /// <summary>Initializes a new Dalrivex.GraphicsMill.Bitmap object of the specified
    /// size and pixel format.</summary>
    /// <param name="width">The width in pixels.</param>
    /// <param name="height">The height in pixels.</param>
    /// <param name="format">The pixel format.</param>
    public Bitmap(int width, int height, PixelFormat format)
      : base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        Create(width, height, format, null, null);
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

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// from the specified stream based on image content.</summary>
    /// <param name="stream">The stream from which to load image data.</param>
    public unsafe Bitmap(Stream stream)
      : 
      base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        // Native data must exist before Load, because Load calls Clear, which replaces it through
        // SetIfwBitmapData.
        this._pIfwBitmapData = CreateNativeBitmapData(null);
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

    /// <summary>Initializes a new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// from the specified file based on image content.</summary>
    /// <param name="fileName">The file name of the file to load.</param>
    public unsafe Bitmap(string fileName)
      : 
      base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        this._pIfwBitmapData = CreateNativeBitmapData(null);
        Load(fileName);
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

    /// <summary>Initializes a new empty instance of the Dalrivex.GraphicsMill.Bitmap
    /// class.</summary>
    public unsafe Bitmap()
      : 
      base("Bitmap", true, true, true)
    {
      bool succeeded = false;
      try
      {
        this._pIfwBitmapData = CreateNativeBitmapData(null);
        GC.KeepAlive(this);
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

    /// <summary>
    /// Allocates a 16-byte handle block and a 304-byte data block separately. Each block has its
    /// own finally, so an exception frees only the block that has not yet been handed on. With a
    /// source, the new data is built from the source's data; without one, it starts empty.
    /// </summary>
    private static unsafe NativeBitmapHandle* CreateNativeBitmapData(Bitmap source)
    {
      NativeBitmapHandle* handle = (NativeBitmapHandle*)Module1.@new(16ul);
      // A failed handle allocation returns null instead of throwing; SetIfwBitmapData turns that
      // into ArgumentNullException for its callers.
      if (handle == null)
      {
        return null;
      }

      bool handleConstructed = false;
      try
      {
        ImagingFramework.BitmapData* bitmapData = (ImagingFramework.BitmapData*)Module1.@new(304ul);
        ImagingFramework.BitmapData* constructedData = null;
        // If the 304-byte allocation returns null, constructedData stays null and is passed to
        // Module1.ConstructBitmapHandle as it is.
        if (bitmapData != null)
        {
          bool dataConstructed = false;
          try
          {
            if (source != null)
            {
              ImagingFramework.BitmapData* sourceData = Module1.GetBitmapData(source._pIfwBitmapData);
              // Both branches derive the context from the current AppDomain id before constructing
              // the data.
              ImagingFramework.ContextId contextId = Module1.GetContextId((uint)AppDomain.CurrentDomain.Id);
              constructedData = Module1.ConstructBitmapData(bitmapData, contextId, sourceData);
            }
            else
            {
              ImagingFramework.ContextId contextId = Module1.GetContextId((uint)AppDomain.CurrentDomain.Id);
              constructedData = Module1.ConstructBitmapData(bitmapData, contextId);
            }
            dataConstructed = true;
          }
          finally
          {
            if (!dataConstructed)
            {
              Module1.delete((void*)bitmapData, 304ul);
            }
          }
        }

        NativeBitmapHandle* result = Module1.ConstructBitmapHandle(handle, constructedData);
        handleConstructed = true;
        return result;
      }
      finally
      {
        if (!handleConstructed)
        {
          Module1.delete((void*)handle, 16ul);
        }
      }
    }

    private unsafe void DisposeUnmanaged()
    {
      // The _isDisposed flag makes repeated Dispose calls a no-op, so the native block is never
      // released twice through this path.
      if (!_isDisposed)
      {
        _isDisposed = true;
        _palette = null;
        _profile = null;
        DisposeUnmanagedNative();
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Runs on both the Dispose and the finalizer path, so it touches only the native pointer.
    /// Nulling the pointer afterwards makes a second call a no-op and makes GetIfwBitmapData report
    /// the object as disposed.
    /// </summary>
    private unsafe void DisposeUnmanagedNative()
    {
      NativeBitmapHandle* numPtr = _pIfwBitmapData;
      if (numPtr != null)
      {
        NativeBitmapHandle* pMt = numPtr;
        Module1.DestroyBitmapData(pMt);
        Module1.delete((void*)pMt, 16ul);
      }

      this._pIfwBitmapData = null;
    }

    /// <summary>Retrieves a bitmap image from the clipboard.</summary>
    /// <returns>A new instance of the Dalrivex.GraphicsMill.Bitmap class
    /// containing the image of the clipboard.</returns>
    public static Bitmap FromClipboard()
    {
      // Starts from empty native data so that LoadFromClipboard has a handle to fill.
      Bitmap bitmap = new Bitmap();
      bitmap.LoadFromClipboard();
      return bitmap;
    }

    /// <summary>Creates a Dalrivex.GraphicsMill.Bitmap from the Windows handle to a
    /// device context.</summary>
    /// <param name="hdc">The handle to a device context.</param>
    /// <param name="rect">The size in pixels for the loaded bitmap.</param>
    /// <returns>A new instance of the Dalrivex.GraphicsMill.Bitmap class.</returns>
    public static Bitmap FromHdc(IntPtr hdc, Rectangle rect)
    {
      // The rect gives the size of the loaded bitmap; it starts empty and is filled from the
      // device context.
      Bitmap bitmap = new Bitmap();
      bitmap.LoadFromHdc(hdc, rect);
      return bitmap;
    }

    /// <summary>Converts a Dalrivex.GraphicsMill.Bitmap to a System.Drawing.Bitmap.</summary>
    /// <param name="bitmap">The value to convert.</param>
    /// <returns>The System.Drawing.Bitmap corresponding to the given Dalrivex.GraphicsMill.Bitmap.</returns>
    public static explicit operator System.Drawing.Bitmap(Bitmap bitmap)
    {
      return bitmap.ToGdiPlusBitmap();
    }

    /// <summary>Converts a System.Drawing.Bitmap to a Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="bitmap">The value to convert.</param>
    /// <returns>The Dalrivex.GraphicsMill.Bitmap corresponding to the given System.Drawing.Bitmap.</returns>
    public static explicit operator Bitmap(System.Drawing.Bitmap bitmap)
    {
      return new Bitmap(bitmap);
    }

    [SecurityCritical]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // A disposed bitmap fails here before the info argument is checked.
      ValidateState();

      if (info == null)
      {
        throw new ArgumentNullException("info");
      }

      // The whole image is serialized to memory, compressed, and stored as a single byte array
      // under the key "Data". The native pointer is never written.
      MemoryStream stream1 = new MemoryStream();
      try
      {
        Serialize(stream1);
        stream1.Flush();
        byte[] bytes = Compression.Zip(stream1.ToArray());
        info.AddValue("Data", bytes);
      }
      finally
      {
        if (stream1 != null)
        {
          ((IDisposable)stream1).Dispose();
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>Gets the width, in pixels, of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public override unsafe int Width
    {
      get
      {
        ValidateState();
        int width = (int)Module1.GetWidth((ImagingFramework.ImageParams*)Module1.GetImageParams(_pIfwBitmapData));
        GC.KeepAlive(this);
        return width;
      }
    }

    /// <summary>Gets the height, in pixels, of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public override unsafe int Height
    {
      get
      {
        ValidateState();
        int height = (int)Module1.GetHeight((ImagingFramework.ImageParams*)Module1.GetImageParams(_pIfwBitmapData));
        GC.KeepAlive(this);
        return height;
      }
    }

    /// <summary>Gets or sets the horizontal resolution, in dots per inch, of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public override unsafe float DpiX
    {
      get
      {
        ValidateState();
        // The value is requested in inches, so the result is in dots per inch whatever unit the
        // native data uses.
        float dpiX = (float)Module1.GetDpiX((ImagingFramework.ImageParams*)Module1.GetImageParams(_pIfwBitmapData), ImagingFramework.LinearUnit.lu_Inch);
        GC.KeepAlive(this);
        return dpiX;
      }
      set
      {
        ValidateState();
        // The setter stores the value in inches, matching the getter.
        Module1.SetDpiX(Module1.GetImageParams(_pIfwBitmapData), value, ImagingFramework.LinearUnit.lu_Inch);
        GC.KeepAlive(this);
      }
    }

    /// <summary>Gets or sets the vertical resolution, in dots per inch, of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public override unsafe float DpiY
    {
      get
      {
        ValidateState();
        float dpiY = (float)Module1.GetDpiY((ImagingFramework.ImageParams*)Module1.GetImageParams(_pIfwBitmapData), ImagingFramework.LinearUnit.lu_Inch);
        GC.KeepAlive(this);
        return dpiY;
      }
      set
      {
        ValidateState();
        Module1.SetDpiY(Module1.GetImageParams(_pIfwBitmapData), value, ImagingFramework.LinearUnit.lu_Inch);
        GC.KeepAlive(this);
      }
    }

    /// <summary>Gets the pixel format of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public override unsafe PixelFormat PixelFormat
    {
      get
      {
        ValidateState();
        PixelFormat ret = (PixelFormatEnum)Module1.GetPixelFormat(Module1.GetImageParams(_pIfwBitmapData));
        GC.KeepAlive(this);
        return ret;
      }
    }

    /// <summary>Gets or sets the palette.</summary>
    public override ColorPalette Palette
    {
      get
      {
        return this.PaletteInternal;
      }
      protected set
      {
        PaletteInternal = value;
      }
    }

    /// <summary>Gets a value indicating whether both the height and the width of the
    /// Dalrivex.GraphicsMill.Bitmap are zero.</summary>
    public bool IsEmpty
    {
      get
      {
        ValidateState();
        // Both dimensions must be zero or less: a 0×10 bitmap is not empty. Draw's empty check
        // therefore lets such a top image through.
        return Width <= 0 && Height <= 0;
      }
    }

    /// <summary>Gets a value indicating whether the Dalrivex.GraphicsMill.Bitmap has
    /// pixels with an alpha channel.</summary>
    public bool HasAlpha
    {
      get
      {
        // For an indexed bitmap with a palette, alpha comes from the palette entries. An indexed
        // bitmap without a palette falls back to the pixel format.
        if (this.PixelFormat.IsIndexed && PaletteInternal != null)
        {
          bool ret = _palette.HasAlpha;
          GC.KeepAlive(this);
          return ret;
        }
        else
        {
          bool ret = this.PixelFormat.HasAlpha;
          GC.KeepAlive(this);
          return ret;
        }
      }
    }

    /// <summary>Gets the byte offset between consecutive scan lines of the Dalrivex.GraphicsMill.Bitmap.</summary>
    public unsafe int Stride
    {
      // The byte offset between rows comes from the native data and can exceed width × bytes per
      // pixel.
      get
      {
        int stride = (int)Module1.GetStride(Module1.GetImageParams(_pIfwBitmapData));
        GC.KeepAlive(this);
        return stride;
      }
    }

    /// <summary>Gets the address of the first (zero-index) line of pixel data.</summary>
    public unsafe IntPtr Scan0
    {
      // The returned address points into memory owned by this bitmap and is valid only while the
      // bitmap is alive and not disposed. GC.KeepAlive covers only this getter, not later use of
      // the pointer.
      get
      {
        IntPtr ret = new IntPtr(Module1.GetScan0(Module1.GetImageParams(_pIfwBitmapData)));
        GC.KeepAlive(this);
        return ret;
      }
    }

    /// <summary>Saves the bitmap to a stream with the specified writer settings.</summary>
    /// <param name="stream">The stream where this Dalrivex.GraphicsMill.Bitmap is to be
    /// saved.</param>
    /// <param name="settings">The image format and its saving options.</param>
    public void Save(Stream stream, WriterSettings settings)
    {
      // The order matters: create the writer for the format, apply the settings, write, then close
      // before disposing.
      ImageWriter writer = ImageWriter.Create(settings.Format, stream);
      writer.Setup(settings);
      this.SaveToWriter(writer);
      writer.Close();
      if (writer != null)
      {
        ((IDisposable)writer).Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary>Saves the bitmap to a file with the specified writer settings.</summary>
    /// <param name="fileName">A string that contains the name of the file to which
    /// to save this Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="settings">The image format and its saving options.</param>
    public void Save(string fileName, WriterSettings settings)
    {
      ImageWriter writer = ImageWriter.Create(settings.Format, fileName);
      writer.Setup(settings);
      this.SaveToWriter(writer);
      writer.Close();
      if (writer != null)
      {
        ((IDisposable)writer).Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary>Saves the bitmap to a file.</summary>
    /// <param name="fileName">A string that contains the name of the file to which
    /// to save this bitmap.</param>
    public void Save(string fileName)
    {
      // The output format is chosen by ImageWriter.Create from the file name alone.
      ImageWriter writer = ImageWriter.Create(fileName);
      this.SaveToWriter(writer);
      writer.Close();
      if (writer != null)
      {
        ((IDisposable)writer).Dispose();
      }
      GC.KeepAlive(this);
    }
    #region Drawing features

    /// <summary>Creates a Dalrivex.GraphicsMill.AdvancedDrawing.Graphics from this Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <returns>A new instance of the Dalrivex.GraphicsMill.AdvancedDrawing.Graphics class.</returns>
    public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics GetGraphics()
    {
      return new Dalrivex.GraphicsMill.AdvancedDrawing.Graphics(this);
    }

    #region Image draw

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="x">The x-coordinate in destination bitmap where to draw the image.</param>
    /// <param name="y">The y-coordinate in destination bitmap where to draw the image.</param>
    /// <param name="width">The width in destination bitmap where to draw the image.</param>
    /// <param name="height">The height in destination bitmap where to draw the image.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing
    /// of topBitmap.</param>
    public void Draw(Bitmap topBitmap, int x, int y, int width, int height, CombineMode combineMode, ResizeInterpolationMode interpolationMode)
    {
      Rectangle topPlacement = new Rectangle(x, y, width, height);
      this.Draw(topBitmap, topPlacement, combineMode, 1f, interpolationMode);
      GC.KeepAlive(this);
    }

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="x">The x-coordinate in destination bitmap where to draw the image.</param>
    /// <param name="y">The y-coordinate in destination bitmap where to draw the image.</param>
    /// <param name="width">The width in destination bitmap where to draw the image.</param>
    /// <param name="height">The height in destination bitmap where to draw the image.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <param name="opacity">The opacity between 0 and 1 by which the alpha of topBitmap
    /// pixels is multiplied.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing
    /// of topBitmap.</param>
    public void Draw(Bitmap topBitmap, int x, int y, int width, int height, CombineMode combineMode, float opacity, ResizeInterpolationMode interpolationMode)
    {
      Rectangle topPlacement = new Rectangle(x, y, width, height);
      this.Draw(topBitmap, topPlacement, combineMode, opacity, interpolationMode);
      GC.KeepAlive(this);
    }

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="topPlacement">The place in destination bitmap where to draw the image.
    /// If both its width and height are zero, the size of topBitmap is used; otherwise
    /// topBitmap is resized to the specified size.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <param name="opacity">The opacity between 0 and 1 by which the alpha of topBitmap
    /// pixels is multiplied.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing
    /// of topBitmap.</param>
    /// <exception cref="System.ArgumentNullException">The topBitmap is null.</exception>
    /// <exception cref="Dalrivex.GraphicsMill.BitmapEmptyException">The topBitmap is
    /// empty.</exception>
    /// <exception cref="System.ArgumentException">The topPlacement has negative width
    /// or height.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">The opacity is less than
    /// 0 or greater than 1.</exception>
    public void Draw(Bitmap topBitmap, Rectangle topPlacement, CombineMode combineMode, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (topBitmap == null)
      {
        throw new ArgumentNullException("topBitmap");
      }
      if (topBitmap.IsEmpty)
      {
        throw new BitmapEmptyException();
      }
      if (opacity < 0f || opacity > 1f)
      {
        throw new ArgumentOutOfRangeException("opacity", ExceptionMessages.OPACITY_OUT_OF_RANGE);
      }

      // Working copies of the size, so the substitution below does not change topPlacement, whose
      // Left and Top are still used for positioning.
      var resizeWidth = topPlacement.Width;
      var resizeHeight = topPlacement.Height;

      // Only a 0×0 placement means "use the top image's own size". For example, a 0×0 placement at
      // (10, 20) with a 64×48 top image draws 64×48 at (10, 20). A placement such as 0×30 is kept
      // as it is and resized to that size.
      if (resizeWidth == 0 && resizeHeight == 0)
      {
        resizeWidth = topBitmap.Width;
        resizeHeight = topBitmap.Height;
      }

      // Checked after the 0×0 substitution, so a negative size is rejected while a 0×0 size is
      // not.
      if (resizeWidth < 0 || resizeHeight < 0)
      {
        throw new ArgumentException(ExceptionMessages.NEGATIVE_DRAW_REGION);
      }

      Resize resize = new Resize(resizeWidth, resizeHeight, interpolationMode);

      // topBitmapCopy starts as the caller's bitmap and is replaced by a private copy whenever it
      // must be altered. This keeps the caller's bitmap unchanged; only copies are disposed at the
      // end.
      Bitmap topBitmapCopy = topBitmap;
      // An indexed top image, or one whose extended-ness differs from this bitmap's, is first
      // converted to ARGB matching this bitmap's extended-ness (64bpp or 32bpp). The combiner then
      // works on a direct, alpha-capable format on the top side.
      if (topBitmap.PixelFormat.IsIndexed || (this.PixelFormat.IsExtended != topBitmap.PixelFormat.IsExtended))
      {
        topBitmapCopy = new Bitmap(topBitmap);
        topBitmapCopy.ColorManagement.Convert((PixelFormat)(this.PixelFormat.IsExtended ? PixelFormatEnum.Format64bppArgb : PixelFormatEnum.Format32bppArgb));
      }

      // Opacity is applied to a copy, never to topBitmap. An earlier format conversion already
      // produced a copy, so a second one is made only when none exists yet.
      if (opacity < 1f)
      {
        if (topBitmapCopy == topBitmap)
        {
          topBitmapCopy = new Bitmap(topBitmapCopy);
        }

        // With an alpha channel, existing alpha is multiplied: alpha 200 at opacity 0.5 becomes
        // 100. Without one there is nothing to scale, so a uniform alpha derived from opacity is
        // set instead.
        if (topBitmapCopy.HasAlpha)
        {
          topBitmapCopy.Channels.ScaleAlpha(opacity);
        }
        else
        {
          topBitmapCopy.Channels.SetAlpha(opacity);
        }
      }

      Combiner combiner = new Combiner(true);
      combiner.TopImage = topBitmapCopy + resize;
      combiner.Mode = combineMode;
      combiner.X = topPlacement.Left;
      combiner.Y = topPlacement.Top;
      Pipeline.Run(this + combiner);

      // Disposal order: combiner, then resize, then the private copy. The copy is disposed only
      // when it is not the caller's bitmap.
      if (combiner != null)
      {
        ((IDisposable)combiner).Dispose();
      }
      if (resize != null)
      {
        ((IDisposable)resize).Dispose();
      }
      if (topBitmapCopy != topBitmap && topBitmapCopy != null)
      {
        ((IDisposable)topBitmapCopy).Dispose();
      }

      GC.KeepAlive(this);
    }

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="topPlacement">The place in destination bitmap where to draw the image.
    /// If both its width and height are zero, the size of topBitmap is used; otherwise
    /// topBitmap is resized to the specified size.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing
    /// of topBitmap.</param>
    public void Draw(Bitmap topBitmap, Rectangle topPlacement, CombineMode combineMode, ResizeInterpolationMode interpolationMode)
    {
      this.Draw(topBitmap, topPlacement, combineMode, 1f, interpolationMode);
    }

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="x">The x-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// where to draw the image.</param>
    /// <param name="y">The y-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// where to draw the image.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <param name="opacity">The opacity between 0 and 1 by which the alpha of topBitmap
    /// pixels is multiplied.</param>
    /// <exception cref="System.ArgumentNullException">The topBitmap is null.</exception>
    public void Draw(Bitmap topBitmap, int x, int y, CombineMode combineMode, float opacity)
    {
      if (topBitmap == null)
      {
        throw new ArgumentNullException("topBitmap");
      }
      int height = topBitmap.Height;
      int width = topBitmap.Width;
      Rectangle topPlacement = new Rectangle(x, y, width, height);
      this.Draw(topBitmap, topPlacement, combineMode, opacity, ResizeInterpolationMode.Medium);
    }

    /// <summary>Draws a specified Dalrivex.GraphicsMill.Bitmap into current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="topBitmap">The Dalrivex.GraphicsMill.Bitmap to draw.</param>
    /// <param name="x">The x-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// where to draw the image.</param>
    /// <param name="y">The y-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// where to draw the image.</param>
    /// <param name="combineMode">The rule that specifies how to combine a pixel of this
    /// bitmap with a pixel of topBitmap.</param>
    /// <exception cref="System.ArgumentNullException">The topBitmap is null.</exception>
    public void Draw(Bitmap topBitmap, int x, int y, CombineMode combineMode)
    {
      if (topBitmap == null)
      {
        throw new ArgumentNullException("topBitmap");
      }
      // Unlike the other Draw overloads, this one adds no resize, no format conversion and no
      // opacity handling; topBitmap goes straight into the combiner.
      Combiner combiner = new Combiner(true);
      combiner.TopImage = topBitmap;
      combiner.Mode = combineMode;
      combiner.X = x;
      combiner.Y = y;
      Pipeline.Run(this + combiner);

      if (combiner != null)
      {
        ((IDisposable)combiner).Dispose();
      }

      GC.KeepAlive(this);
    }

    #endregion

    #region DrawOn image

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationX">The x-coordinate in the device context where the
    /// bitmap is to be drawn.</param>
    /// <param name="destinationY">The y-coordinate in the device context where the
    /// bitmap is to be drawn.</param>
    /// <param name="destinationWidth">The width in the device context.</param>
    /// <param name="destinationHeight">The height in the device context.</param>
    /// <param name="sourceX">The x-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// to be drawn.</param>
    /// <param name="sourceY">The y-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// to be drawn.</param>
    /// <param name="sourceWidth">The width of the part of current bitmap to draw.</param>
    /// <param name="sourceHeight">The height of the part of current bitmap to draw.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the
    /// destination device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    public void DrawOn(IntPtr hdc, int destinationX, int destinationY, int destinationWidth, int destinationHeight, int sourceX, int sourceY, int sourceWidth, int sourceHeight, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      // Integer coordinates are passed on as float; every DrawOn overload ends up in
      // DrawOnInternal.
      DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)destinationWidth, (float)destinationHeight, (float)sourceX, (float)sourceY, (float)sourceWidth, (float)sourceHeight, combine, opacity, interpolationMode);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationRectangle">The destination area in the device context.</param>
    /// <param name="sourceRectangle">The part of current bitmap to draw.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the destination
    /// device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    public void DrawOn(IntPtr hdc, Rectangle destinationRectangle, Rectangle sourceRectangle, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      int height = sourceRectangle.Height;
      int width = sourceRectangle.Width;
      int top = sourceRectangle.Top;
      int left = sourceRectangle.Left;
      int height2 = destinationRectangle.Height;
      int width2 = destinationRectangle.Width;
      int top2 = destinationRectangle.Top;
      int left2 = destinationRectangle.Left;
      this.DrawOnInternal(hdc, (float)left2, (float)top2, (float)width2, (float)height2, (float)left, (float)top, (float)width, (float)height, combine, opacity, interpolationMode);
      GC.KeepAlive(this);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationX">The x-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="destinationY">The y-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="destinationWidth">The width in the device context where to draw
    /// the image.</param>
    /// <param name="destinationHeight">The height in the device context where to draw
    /// the image.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the destination
    /// device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    public void DrawOn(IntPtr hdc, int destinationX, int destinationY, int destinationWidth, int destinationHeight, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      float height = (float)Height;
      float width = (float)Width;
      // The whole bitmap from (0, 0) is the source, stretched to the destination size.
      this.DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)destinationWidth, (float)destinationHeight, 0f, 0f, width, height, combine, opacity, interpolationMode);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationRectangle">The destination area in the device context.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the destination
    /// device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    public void DrawOn(IntPtr hdc, Rectangle destinationRectangle, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      float height = (float)Height;
      float width = (float)Width;
      int height2 = destinationRectangle.Height;
      int width2 = destinationRectangle.Width;
      int top = destinationRectangle.Top;
      int left = destinationRectangle.Left;
      this.DrawOnInternal(hdc, (float)left, (float)top, (float)width2, (float)height2, 0f, 0f, width, height, combine, opacity, interpolationMode);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationX">The x-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="destinationY">The y-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the
    /// destination device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    public void DrawOn(IntPtr hdc, int destinationX, int destinationY, CombineMode combine, float opacity)
    {
      int height = this.Height;
      int width = this.Width;
      float height2 = (float)this.Height;
      float width2 = (float)this.Width;
      // Destination size equals source size, so nearest-neighbour interpolation leaves the pixels
      // unresampled.
      this.DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)width, (float)height, 0f, 0f, width2, height2, combine, opacity, ResizeInterpolationMode.NearestNeighbour);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a device context.</summary>
    /// <param name="hdc">Hdc in which to draw.</param>
    /// <param name="destinationX">The x-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="destinationY">The y-coordinate in the device context where to draw
    /// the image.</param>
    /// <param name="combine">The rule that specifies how to combine a pixel in the
    /// destination device context with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    public void DrawOn(IntPtr hdc, int destinationX, int destinationY, CombineMode combine)
    {
      int height = this.Height;
      int width = this.Width;
      float height2 = (float)this.Height;
      float width2 = (float)this.Width;
      // Same as the overload above with opacity fixed at 1.
      this.DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)width, (float)height, 0f, 0f, width2, height2, combine, 1f, ResizeInterpolationMode.NearestNeighbour);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationX">The x-coordinate where to draw the image.</param>
    /// <param name="destinationY">The y-coordinate where to draw the image.</param>
    /// <param name="destinationWidth">The width where to draw the image.</param>
    /// <param name="destinationHeight">The height where to draw the image.</param>
    /// <param name="sourceX">The x-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// to be drawn.</param>
    /// <param name="sourceY">The y-coordinate in the current Dalrivex.GraphicsMill.Bitmap
    /// to be drawn.</param>
    /// <param name="sourceWidth">The width of the part of current bitmap to draw.</param>
    /// <param name="sourceHeight">The height of the part of current bitmap to draw.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    /// <exception cref="System.ArgumentNullException">The destinationGraphics is
    /// null.</exception>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, int destinationX, int destinationY, int destinationWidth, int destinationHeight, int sourceX, int sourceY, int sourceWidth, int sourceHeight, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (destinationGraphics == null)
      {
        throw new ArgumentNullException("destinationGraphics");
      }
      // While the HDC is held, the Graphics object cannot be used by anyone else. ReleaseHdc sits
      // in finally so the Graphics is released even if drawing throws.
      IntPtr hdc = destinationGraphics.GetHdc();
      try
      {
        this.DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)destinationWidth, (float)destinationHeight, (float)sourceX, (float)sourceY, (float)sourceWidth, (float)sourceHeight, combine, opacity, interpolationMode);
      }
      finally
      {
        destinationGraphics.ReleaseHdc(hdc);
      }
      GC.KeepAlive(this);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationRectangle">The destination area.</param>
    /// <param name="sourceRectangle">The part of current bitmap to draw.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    /// <exception cref="System.ArgumentNullException">The destinationGraphics is
    /// null.</exception>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, Rectangle destinationRectangle, Rectangle sourceRectangle, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (destinationGraphics == null)
      {
        throw new ArgumentNullException("destinationGraphics");
      }
      // Same HDC acquire/release rule as the overload above.
      IntPtr hdc = destinationGraphics.GetHdc();
      try
      {
        float height = (float)sourceRectangle.Height;
        float width = (float)sourceRectangle.Width;
        float top = (float)sourceRectangle.Top;
        float left = (float)sourceRectangle.Left;
        float height2 = (float)destinationRectangle.Height;
        float width2 = (float)destinationRectangle.Width;
        float top2 = (float)destinationRectangle.Top;
        float left2 = (float)destinationRectangle.Left;
        this.DrawOnInternal(hdc, left2, top2, width2, height2, left, top, width, height, combine, opacity, interpolationMode);
      }
      finally
      {
        destinationGraphics.ReleaseHdc(hdc);
      }
      GC.KeepAlive(this);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationX">The x-coordinate where to draw the image.</param>
    /// <param name="destinationY">The y-coordinate where to draw the image.</param>
    /// <param name="destinationWidth">The width where to draw the image.</param>
    /// <param name="destinationHeight">The height where to draw the image.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    /// <exception cref="System.ArgumentNullException">The destinationGraphics is
    /// null.</exception>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, int destinationX, int destinationY, int destinationWidth, int destinationHeight, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (destinationGraphics == null)
      {
        throw new ArgumentNullException("destinationGraphics");
      }
      // Same HDC acquire/release rule; the source is the whole bitmap from (0, 0).
      IntPtr hdc = destinationGraphics.GetHdc();
      try
      {
        float height = (float)Height;
        float width = (float)Width;
        this.DrawOnInternal(hdc, (float)destinationX, (float)destinationY, (float)destinationWidth, (float)destinationHeight, 0f, 0f, width, height, combine, opacity, interpolationMode);
      }
      finally
      {
        destinationGraphics.ReleaseHdc(hdc);
      }
      GC.KeepAlive(this);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationRectangle">The destination area.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    /// <param name="interpolationMode">The rule of pixel interpolation during resizing.</param>
    /// <exception cref="System.ArgumentNullException">The destinationGraphics is
    /// null.</exception>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, Rectangle destinationRectangle, CombineMode combine, float opacity, ResizeInterpolationMode interpolationMode)
    {
      if (destinationGraphics == null)
      {
        throw new ArgumentNullException("destinationGraphics");
      }
      // Same HDC acquire/release rule; the source is the whole bitmap, scaled into
      // destinationRectangle.
      IntPtr hdc = destinationGraphics.GetHdc();
      try
      {
        float height = (float)Height;
        float width = (float)Width;
        float height2 = (float)destinationRectangle.Height;
        float width2 = (float)destinationRectangle.Width;
        float top = (float)destinationRectangle.Top;
        float left = (float)destinationRectangle.Left;
        this.DrawOnInternal(hdc, left, top, width2, height2, 0f, 0f, width, height, combine, opacity, interpolationMode);
      }
      finally
      {
        destinationGraphics.ReleaseHdc(hdc);
      }
      GC.KeepAlive(this);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationX">The x-coordinate where to draw the image.</param>
    /// <param name="destinationY">The y-coordinate where to draw the image.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    /// <param name="opacity">The opacity of the drawn bitmap, between 0 and 1.</param>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, int destinationX, int destinationY, CombineMode combine, float opacity)
    {
      int width = Width;
      int height = Height;
      // Destination size equals the bitmap size, so nearest-neighbour is used and no resampling
      // takes place. The forwarded overload performs the null check.
      this.DrawOn(destinationGraphics, destinationX, destinationY, width, height, combine, opacity, ResizeInterpolationMode.NearestNeighbour);
    }

    /// <summary>Draws current Dalrivex.GraphicsMill.Bitmap on a System.Drawing.Graphics.</summary>
    /// <param name="destinationGraphics">The System.Drawing.Graphics in which to draw.</param>
    /// <param name="destinationX">The x-coordinate where to draw the image.</param>
    /// <param name="destinationY">The y-coordinate where to draw the image.</param>
    /// <param name="combine">The rule that specifies how to combine a destination pixel
    /// with a pixel from current Dalrivex.GraphicsMill.Bitmap.</param>
    public void DrawOn(System.Drawing.Graphics destinationGraphics, int destinationX, int destinationY, CombineMode combine)
    {
      int width = Width;
      int height = Height;
      // Same as the overload above with full opacity.
      this.DrawOn(destinationGraphics, destinationX, destinationY, width, height, combine, 1f, ResizeInterpolationMode.NearestNeighbour);
    }

    #endregion

    #endregion

    #region Transforms

    /// <summary>Applies transform to current Dalrivex.GraphicsMill.Bitmap.</summary>
    /// <param name="bitmapTransform">Transformation, which should be applied to the
    /// Bitmap.</param>
    /// <exception cref="System.ArgumentNullException">bitmapTransform is null.</exception>
    public void ApplyTransform(IBitmapTransform bitmapTransform)
    {
      if (bitmapTransform == null)
      {
        throw new ArgumentNullException("bitmapTransform");
      }
      else
      {
        // The transform returns a new bitmap. Swap moves the result into this instance, and
        // disposing `any` releases what Swap handed over.
        Bitmap any = bitmapTransform.Apply(this);
        Swap(any);

        if (any != null)
        {
          ((IDisposable)any).Dispose();
        }

        GC.KeepAlive(this);
      }
    }

    #endregion

    #region Properties

    /// <summary>Gets the Dalrivex.GraphicsMill.TransformsProvider which provides
    /// access to Image transform methods.</summary>
    public TransformsProvider Transforms
    {
      get
      {
        // Created on first use and cached; each provider is bound to this bitmap.
        if (_transformsProvider == null)
        {
          _transformsProvider = new TransformsProvider(this);
        }

        return _transformsProvider;
      }
    }

    /// <summary>Gets the Dalrivex.GraphicsMill.ColorAdjustmentProvider which provides
    /// access to color adjustment methods.</summary>
    public ColorAdjustmentProvider ColorAdjustment
    {
      get
      {
        if (_colorAdjustmentProvider == null)
        {
          _colorAdjustmentProvider = new ColorAdjustmentProvider(this);
        }

        return _colorAdjustmentProvider;
      }
    }

    /// <summary>Gets the Dalrivex.GraphicsMill.ColorManagementProvider which provides
    /// access to Image color management methods.</summary>
    public ColorManagementProvider ColorManagement
    {
      get
      {
        if (_colorManagementProvider == null)
        {
          _colorManagementProvider = new ColorManagementProvider(this);
        }

        return _colorManagementProvider;
      }
    }

    /// <summary>Gets the Dalrivex.GraphicsMill.ChannelsProvider which provides access
    /// to channel methods.</summary>
    public ChannelsProvider Channels
    {
      get
      {
        if (_channelsProvider == null)
        {
          _channelsProvider = new ChannelsProvider(this);
        }

        return _channelsProvider;
      }
    }

    /// <summary>Gets image statistics provider.</summary>
    /// <value> The Dalrivex.GraphicsMill.BitmapStatisticsProvider object.</value>
    public BitmapStatisticsProvider Statistics
    {
      get
      {
        if (_statisticsProvider == null)
        {
          _statisticsProvider = new BitmapStatisticsProvider(this);
        }

        return _statisticsProvider;
      }
    }

    #endregion

    /// <summary>
    /// A null pointer here means the native data was released by disposal, so callers get
    /// ObjectDisposedException rather than passing null into native calls.
    /// </summary>
    internal unsafe NativeBitmapHandle* GetIfwBitmapData()
    {
      NativeBitmapHandle* dataPtr = _pIfwBitmapData;
      return dataPtr != null ? dataPtr : throw new ObjectDisposedException("Bitmap");
    }

    /// <summary>
    /// Takes ownership of pBitmapData. Any handle already held is released first (Module1.DestroyBitmapData, then
    /// its 16-byte block is freed), so replacing the data never leaks the old block. Null is
    /// rejected, which also catches a failed allocation from CreateNativeBitmapData.
    /// </summary>
    internal unsafe void SetIfwBitmapData(NativeBitmapHandle* pBitmapData)
    {
      if (pBitmapData == null)
      {
        throw new ArgumentNullException("pBitmapData");
      }

      NativeBitmapHandle* numPtr = _pIfwBitmapData;
      if (numPtr != null)
      {
        NativeBitmapHandle* pMt = numPtr;
        Module1.DestroyBitmapData(pMt);
        Module1.delete((void*)pMt, 16ul);
      }

      _pIfwBitmapData = pBitmapData;
    }

    /// <summary>
    /// Exchanges native data, profile and palette with the other bitmap, but not the lazily created
    /// providers, which stay bound to their own owner. Used so that a result built in a temporary
    /// bitmap can be moved into this instance and the temporary disposed.
    /// </summary>
    internal unsafe void Swap(Bitmap bitmap)
    {
      Module1.SwapBitmapData(this._pIfwBitmapData, bitmap._pIfwBitmapData);
      ColorProfile profile1 = this._profile;
      this._profile = bitmap._profile;
      bitmap._profile = profile1;
      ColorPalette palette1 = this._palette;
      this._palette = bitmap._palette;
      bitmap._palette = palette1;
    }

    /// <summary>
    /// Drops profile and palette together with the pixel data, so no metadata from a previous image
    /// survives into the next load.
    /// </summary>
    private unsafe void Clear()
    {
      _profile = null;
      _palette = null;
      SetIfwBitmapData(CreateNativeBitmapData(null));
      GC.KeepAlive(this);
    }

    /// <summary>
    /// When disposing, managed references and native data are both released. On the finalizer path
    /// only the native data is released, because other managed objects may already have been
    /// finalized. The finally blocks ensure the base class is disposed even if native teardown
    /// throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected sealed override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DisposeUnmanaged();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        try
        {
          DisposeUnmanagedNative();
        }
        finally
        {
          base.Dispose(false);
        }
      }
    }

    /// <summary>
    /// Clear runs before the reader is created, so if the stream cannot be opened or decoded this
    /// bitmap is left empty rather than holding its previous image. Decoding goes into a temporary
    /// bitmap that is then swapped in, and disposing the temporary releases what Swap gave it.
    /// </summary>
    private void Load(Stream stream)
    {
      Clear();
      ImageReader reader = ImageReader.Create(stream);
      try
      {
        Bitmap bitmap = new Bitmap();
        Pipeline.Run(reader + bitmap);
        Swap(bitmap);
        if (bitmap != null)
        {
          ((IDisposable)bitmap).Dispose();
        }
      }
      finally
      {
        if (reader != null)
        {
          ((IDisposable)reader).Dispose();
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Same order as the stream overload: clear, decode into a temporary, swap, dispose the
    /// temporary.
    /// </summary>
    private void Load(string fileName)
    {
      Clear();
      ImageReader reader = ImageReader.Create(fileName);
      try
      {
        Bitmap bitmap = new Bitmap();
        Pipeline.Run(reader + bitmap);
        Swap(bitmap);
        if (bitmap != null)
        {
          ((IDisposable)bitmap).Dispose();
        }
      }
      finally
      {
        if (reader != null)
        {
          ((IDisposable)reader).Dispose();
        }
      }
      GC.KeepAlive(this);
    }

    private void SaveToWriter(ImageWriter writer)
    {
      // A pixel format the writer accepts is written unchanged. Otherwise the writer picks the
      // nearest format it supports and a converter is inserted between this bitmap and the writer.
      if (writer.IsPixelFormatSupported(this.PixelFormat))
      {
        Pipeline.Run(this + writer);
      }
      else
      {
        // The converter is disposed only on this path; the direct path creates no intermediate
        // object.
        Dalrivex.GraphicsMill.Transforms.ColorConverter colorConverter = new Dalrivex.GraphicsMill.Transforms.ColorConverter();
        colorConverter.DestinationPixelFormat = writer.GetAppropriatePixelFormat(this.PixelFormat);

        // A color-managed conversion is used only when all of these hold: the writer needs
        // non-extended RGB, the source is not RGB, and the source has a profile. For example, a
        // CMYK bitmap with an embedded profile saved to a writer that accepts only RGB is
        // converted through LittleCms to sRGB. Without these conditions the converter's default
        // handling applies.
        if (colorConverter.DestinationPixelFormat.IsRgb && !colorConverter.DestinationPixelFormat.IsExtended && this.ColorProfile != null && !this.PixelFormat.IsRgb)
        {
          colorConverter.ColorManagementEngine = ColorManagementEngine.LittleCms;
          colorConverter.DestinationProfile = ColorProfile.FromSrgb();
        }

        Pipeline.Run(this + colorConverter + writer);

        if (colorConverter != null)
        {
          ((IDisposable)colorConverter).Dispose();
        }
      }

      GC.KeepAlive(this);
    }
  }
}
