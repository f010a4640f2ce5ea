// Stand-in for the native imaging engine, which is not served: PNG, JPEG, GIF, BMP and TIFF are decoded and encoded through System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using System.IO;
using System.Runtime.InteropServices;

namespace ImagingFramework
{
	/// <summary>Pixel format codes of the engine.</summary>
	public static class EngineFormats
	{
		public const int Format1bppIndexed = 16974081;
		public const int Format4bppIndexed = 16974850;
		public const int Format8bppIndexed = 16975875;
		public const int Format24bppRgb = 21108744;
		public const int Format32bppRgb = 21110793;
		public const int Format32bppArgb = 23470090;
		public const int Format48bppRgb = 17838092;
		public const int Format64bppArgb = 20201485;
		public const int Format8bppGrayscale = 301991952;
	}

	/// <summary>A decoder of one of the formats System.Drawing reads; other formats throw NotSupportedException naming them.</summary>
	public sealed partial class EngineDecoder : IDisposable
	{
		private readonly string _format;
		private System.Drawing.Bitmap _image;
		private Stream _ownStream;
		private List<Tuple<int, short, byte[]>> _exifTags;

		public EngineDecoder(string format)
		{
			_format = format;
		}

		public string Format { get { return _format; } }

		public void Open(string fileName)
		{
			_ownStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			Open(_ownStream);
		}

		public void Open(Stream stream)
		{
			switch (_format)
			{
				case "PNG": case "JPEG": case "GIF": case "BMP": case "TIFF":
					break;
				case "PSD":
					OpenPsd(stream);
					return;
				case "SVG":
					OpenSvg(stream);
					return;
				default:
					throw new NotSupportedException("The imaging engine stand-in cannot decode " + _format + " images.");
			}
			if (_format == "JPEG")
			{
				// libgdiplus gives no tags for an image decoded from a stream: the EXIF block is read from the data.
				MemoryStream data = new MemoryStream();
				stream.CopyTo(data);
				_exifTags = ExifSegment.Read(data.ToArray());
				data.Position = 0;
				stream = data;
			}
			try
			{
				_image = new System.Drawing.Bitmap(stream);
			}
			catch (ArgumentException e)
			{
				throw new InvalidDataException("The " + _format + " data cannot be decoded.", e);
			}
		}

		public int FrameCount
		{
			get { return _image == null ? 0 : _layers != null ? _layers.Count + 1 : Math.Max(1, _image.GetFrameCount(FrameDimension.Page)); }
		}

		public int Width { get { return _image.Width; } }

		public int Height { get { return _image.Height; } }

		/// <summary>Gets the resolution; an image that declares none counts as 72 DPI.</summary>
		public float DpiX { get { return _image.HorizontalResolution > 0 ? _image.HorizontalResolution : 72f; } }

		public float DpiY { get { return _image.VerticalResolution > 0 ? _image.VerticalResolution : 72f; } }

		/// <summary>Gets the EXIF and TIFF tags of the image: tag id (with the EXIF directory of a JPEG's tags above the low 16 bits), type and raw value bytes.</summary>
		public IEnumerable<Tuple<int, short, byte[]>> GetTags()
		{
			if (_image == null)
				yield break;
			if (_exifTags != null)
			{
				foreach (Tuple<int, short, byte[]> tag in _exifTags)
					yield return tag;
				yield break;
			}
			foreach (PropertyItem item in _image.PropertyItems)
				yield return Tuple.Create(item.Id, item.Type, item.Value ?? new byte[0]);
		}

		/// <summary>Gets the engine pixel format of the decoded image.</summary>
		public int PixelFormat
		{
			get { return ToEngine(_image.PixelFormat); }
		}

		private static int ToEngine(System.Drawing.Imaging.PixelFormat format)
		{
			switch (format)
			{
				case System.Drawing.Imaging.PixelFormat.Format1bppIndexed: return EngineFormats.Format1bppIndexed;
				case System.Drawing.Imaging.PixelFormat.Format4bppIndexed: return EngineFormats.Format4bppIndexed;
				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed: return EngineFormats.Format8bppIndexed;
				case System.Drawing.Imaging.PixelFormat.Format24bppRgb: return EngineFormats.Format24bppRgb;
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb: return EngineFormats.Format32bppRgb;
				default: return EngineFormats.Format32bppArgb;
			}
		}

		private static System.Drawing.Imaging.PixelFormat ToGdi(int format)
		{
			switch (format)
			{
				case EngineFormats.Format1bppIndexed: return System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
				case EngineFormats.Format4bppIndexed: return System.Drawing.Imaging.PixelFormat.Format4bppIndexed;
				case EngineFormats.Format8bppIndexed: return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
				case EngineFormats.Format24bppRgb: return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
				case EngineFormats.Format32bppRgb: return System.Drawing.Imaging.PixelFormat.Format32bppRgb;
				case EngineFormats.Format32bppArgb: return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
				default: return System.Drawing.Imaging.PixelFormat.Undefined;
			}
		}

		/// <summary>Decodes a frame into a new engine bitmap.</summary>
		public EngineBitmap ReadFrame(int index)
		{
			if (_image == null)
				throw new InvalidOperationException("The decoder is not opened.");
			if (_layers != null && index > 0)
				return _layers[index - 1].Bitmap.Clone();
			if (index > 0)
				_image.SelectActiveFrame(FrameDimension.Page, index);
			EngineBitmap result = new EngineBitmap();
			int format = PixelFormat;
			result.Allocate(_image.Width, _image.Height, format);
			result.DpiX = DpiX;
			result.DpiY = DpiY;
			if (_image.PixelFormat.HasFlag(System.Drawing.Imaging.PixelFormat.Indexed))
			{
				Color[] entries = _image.Palette.Entries;
				uint[] palette = new uint[entries.Length];
				for (int i = 0; i < entries.Length; i++)
					palette[i] = (uint)entries[i].ToArgb();
				result.Palette = palette;
			}
			Copy(_image, result, ImageLockMode.ReadOnly, ToGdi(format));
			return result;
		}

		/// <summary>Copies rows between a System.Drawing bitmap and an engine bitmap of the same layout.</summary>
		internal static void Copy(System.Drawing.Bitmap image, EngineBitmap bitmap, ImageLockMode mode, System.Drawing.Imaging.PixelFormat format)
		{
			System.Drawing.Imaging.BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), mode, format);
			try
			{
				int rowBytes = Math.Min(Math.Abs(data.Stride), bitmap.Stride);
				byte[] row = new byte[rowBytes];
				for (int y = 0; y < bitmap.Height; y++)
				{
					IntPtr gdiRow = data.Scan0 + y * data.Stride;
					if (mode == ImageLockMode.ReadOnly)
					{
						Marshal.Copy(gdiRow, bitmap.Pixels, y * bitmap.Stride, rowBytes);
					}
					else
					{
						Buffer.BlockCopy(bitmap.Pixels, y * bitmap.Stride, row, 0, rowBytes);
						Marshal.Copy(row, 0, gdiRow, rowBytes);
					}
				}
			}
			finally
			{
				image.UnlockBits(data);
			}
		}

		/// <summary>Gets whether the encoder of a format accepts the pixel format.</summary>
		public static bool CanEncode(string format, int pixelFormat)
		{
			if (ToGdi(pixelFormat) == System.Drawing.Imaging.PixelFormat.Undefined)
				return false;
			switch (format)
			{
				case "JPEG": return pixelFormat == EngineFormats.Format24bppRgb;
				case "BMP": return pixelFormat != EngineFormats.Format32bppArgb;
				case "GIF": return pixelFormat == EngineFormats.Format8bppIndexed;
				case "PNG": case "TIFF": return true;
				default: return false;
			}
		}

		/// <summary>Encodes an engine bitmap in the format.</summary>
		public static void Encode(EngineBitmap bitmap, string format, Stream stream, long jpegQuality)
		{
			ImageFormat imageFormat;
			switch (format)
			{
				case "PNG": imageFormat = ImageFormat.Png; break;
				case "JPEG": imageFormat = ImageFormat.Jpeg; break;
				case "GIF": imageFormat = ImageFormat.Gif; break;
				case "BMP": imageFormat = ImageFormat.Bmp; break;
				case "TIFF": imageFormat = ImageFormat.Tiff; break;
				default: throw new NotSupportedException("The imaging engine stand-in cannot encode " + format + " images.");
			}
			System.Drawing.Imaging.PixelFormat gdiFormat = ToGdi(bitmap.PixelFormat);
			if (gdiFormat == System.Drawing.Imaging.PixelFormat.Undefined)
				throw new NotSupportedException("The imaging engine stand-in cannot encode this pixel format in " + format + ".");
			using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height, gdiFormat))
			{
				image.SetResolution((float)bitmap.DpiX, (float)bitmap.DpiY);
				if (bitmap.Palette != null)
				{
					ColorPalette palette = image.Palette;
					for (int i = 0; i < palette.Entries.Length && i < bitmap.Palette.Length; i++)
						palette.Entries[i] = Color.FromArgb((int)bitmap.Palette[i]);
					image.Palette = palette;
				}
				Copy(image, bitmap, ImageLockMode.WriteOnly, gdiFormat);
				if (imageFormat == ImageFormat.Jpeg)
				{
					ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
					EncoderParameters parameters = new EncoderParameters(1);
					parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, jpegQuality);
					image.Save(stream, codec, parameters);
				}
				else
				{
					image.Save(stream, imageFormat);
				}
			}
		}

		public void Dispose()
		{
			if (_image != null)
				_image.Dispose();
			if (_ownStream != null)
				_ownStream.Dispose();
			_image = null;
			_ownStream = null;
		}
	}
}
