/*
 * A plain settable holder for an image's file format, pixel size, horizontal and vertical dpi and
 * pixel format.
 */
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.Model.Configuration;
using System;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
  public class SourceImageParams : ISourceImageParams, IImageParams
  {
    public FileFormat FileFormat { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public float DpiX { get; set; }
    public float DpiY { get; set; }
    public PixelFormat PixelFormat { get; set; }

    /// <summary>
    /// Ink, Palette and ColorProfile always throw NotSupportedException when read, so callers can
    /// use only the settable properties.
    /// </summary>
    public Ink Ink
    {
      get { throw new NotSupportedException(); }
    }

    public ColorPalette Palette
    {
      get { throw new NotSupportedException(); }
    }

    public ColorProfile ColorProfile
    {
      get { throw new NotSupportedException(); }
    }
  }
}
