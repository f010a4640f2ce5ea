// Stand-in for the native imaging engine, which is not served: PSD files are read through Magick.NET.
// The merged image is the first frame; each layer comes with its name, offset, visibility, opacity,
// blend mode and pixels. Magick.NET does not tell text and shape layers from raster layers, so every
// layer comes as a raster layer, with its layer mask already applied to its pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ImageMagick;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;

namespace ImagingFramework
{
	/// <summary>A layer of a PSD file as the engine reads it.</summary>
	public sealed class EnginePsdLayer
	{
		public string Name { get; internal set; }
		public int X { get; internal set; }
		public int Y { get; internal set; }
		public bool Visible { get; internal set; }
		public byte Opacity { get; internal set; }

		/// <summary>Gets the blend mode, numbered as the engine's PSD frames number them (0 normal, 1 multiply, 2 screen, ...).</summary>
		public int BlendMode { get; internal set; }

		/// <summary>Gets the pixels of the layer, of the layer's own size.</summary>
		public EngineBitmap Bitmap { get; internal set; }
	}

	/// <summary>
	/// Loads Magick.NET's native engine. The engine carries its own GLib, and libgdiplus (System.Drawing
	/// under Mono) loads the system GLib: loaded the ordinary way after libgdiplus, the engine's GLib
	/// would register its types in the system one and abort the process. So on Linux the engine is
	/// loaded first from beside this assembly, binding its own symbols before the system's
	/// (RTLD_DEEPBIND); Magick.NET then finds it loaded.
	/// </summary>
	internal static class MagickEngine
	{
		private const int RTLD_NOW = 2, RTLD_DEEPBIND = 8;

		[DllImport("libdl.so.2")]
		private static extern IntPtr dlopen(string fileName, int flags);

		static MagickEngine()
		{
			if (Environment.OSVersion.Platform != PlatformID.Unix)
				return;
			string architecture = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64";
			string path = Path.Combine(Path.GetDirectoryName(typeof(MagickEngine).Assembly.Location), "libMagick.Native-Q8-" + architecture + ".dll.so");
			if (File.Exists(path))
				dlopen(path, RTLD_NOW | RTLD_DEEPBIND);
		}

		/// <summary>Loads the engine once, before the first use of Magick.NET.</summary>
		public static void Load()
		{
		}
	}

	public sealed partial class EngineDecoder
	{
		/// <summary>The Magick.NET blend modes in the order of the engine's PSD blend mode numbers.</summary>
		private static readonly CompositeOperator[] s_psdBlendModes =
		{
			CompositeOperator.Over, CompositeOperator.Multiply, CompositeOperator.Screen, CompositeOperator.Overlay,
			CompositeOperator.Darken, CompositeOperator.Lighten, CompositeOperator.ColorDodge, CompositeOperator.ColorBurn,
			CompositeOperator.HardLight, CompositeOperator.SoftLight, CompositeOperator.Difference, CompositeOperator.Exclusion,
			CompositeOperator.Hue, CompositeOperator.Saturate, CompositeOperator.Colorize, CompositeOperator.Luminize,
			CompositeOperator.LinearBurn, CompositeOperator.LinearDodge, CompositeOperator.LinearLight
		};

		private List<EnginePsdLayer> _layers;

		/// <summary>Gets the layers of a PSD file, bottom first, or null for other formats; frame i + 1 of the decoder is layer i.</summary>
		public IList<EnginePsdLayer> Layers
		{
			get { return _layers; }
		}

		private void OpenPsd(Stream stream)
		{
			MagickEngine.Load();
			using (MagickImageCollection images = new MagickImageCollection())
			{
				try
				{
					images.Read(stream, MagickFormat.Psd);
				}
				catch (MagickException e)
				{
					throw new InvalidDataException("The PSD data cannot be decoded.", e);
				}
				Density density = images[0].Density;
				if (density.Units == DensityUnit.PixelsPerCentimeter)
					density = density.ChangeUnits(DensityUnit.PixelsPerInch);
				double dpiX = density.X > 0 ? density.X : 72, dpiY = density.Y > 0 ? density.Y : 72;
				_layers = new List<EnginePsdLayer>();
				for (int i = 1; i < images.Count; i++)
				{
					IMagickImage<byte> layer = images[i];
					byte opacity;
					_layers.Add(new EnginePsdLayer
					{
						Name = layer.Label ?? string.Empty,
						X = layer.Page.X,
						Y = layer.Page.Y,
						Visible = layer.GetArtifact("psd:layer.visible") != "0",
						Opacity = byte.TryParse(layer.GetArtifact("psd:layer.opacity"), out opacity) ? opacity : (byte)255,
						BlendMode = Math.Max(0, Array.IndexOf(s_psdBlendModes, layer.Compose)),
						Bitmap = FromMagick(layer, dpiX, dpiY)
					});
				}
				EngineBitmap merged = FromMagick(images[0], dpiX, dpiY);
				System.Drawing.Imaging.PixelFormat format = ToGdi(merged.PixelFormat);
				_image = new System.Drawing.Bitmap(merged.Width, merged.Height, format);
				_image.SetResolution((float)dpiX, (float)dpiY);
				Copy(_image, merged, ImageLockMode.WriteOnly, format);
			}
		}

		/// <summary>Copies the pixels of a Magick.NET image, in sRGB, into a new engine bitmap: 32-bit ARGB when it has alpha, else 24-bit RGB.</summary>
		private static EngineBitmap FromMagick(IMagickImage<byte> image, double dpiX, double dpiY)
		{
			if (image.ColorSpace != ColorSpace.sRGB)
				image.ColorSpace = ColorSpace.sRGB;
			bool alpha = image.HasAlpha;
			EngineBitmap bitmap = new EngineBitmap();
			bitmap.Allocate((int)image.Width, (int)image.Height, alpha ? EngineFormats.Format32bppArgb : EngineFormats.Format24bppRgb);
			bitmap.DpiX = dpiX;
			bitmap.DpiY = dpiY;
			int rowBytes = bitmap.Width * (alpha ? 4 : 3);
			using (IUnsafePixelCollection<byte> pixels = image.GetPixelsUnsafe())
			{
				byte[] data = pixels.ToByteArray(alpha ? "BGRA" : "BGR");
				for (int y = 0; y < bitmap.Height; y++)
					Buffer.BlockCopy(data, y * rowBytes, bitmap.Pixels, y * bitmap.Stride, rowBytes);
			}
			return bitmap;
		}
	}
}
