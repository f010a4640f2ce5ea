// Stand-in for the native imaging engine, which is not served: bitmap data, counters and the decoders and encoders of the formats System.Drawing reads and writes.
using System;
using System.IO;
using ImagingFramework;

/// <summary>Helpers of the engine.</summary>
public static unsafe partial class ImagingHelper
{
	private static readonly object s_counterRegistry = new object();
	private static int s_libInstances;

	public static object GetGlobalCounterRegistry()
	{
		return s_counterRegistry;
	}

	/// <summary>Counts a use of a library feature.</summary>
	public static void CounterRegistry_AddCounterRef(object registry, ContextId context, FeatureCounter counter)
	{
		System.Threading.Interlocked.Increment(ref s_libInstances);
	}

	private static string s_tempPath = System.IO.Path.GetTempPath();

	/// <summary>Sets the folder the engine writes temporary files to.</summary>
	public static void SetTempPath(string path)
	{
		s_tempPath = path;
	}

	/// <summary>Gets the folder the engine writes temporary files to.</summary>
	public static string TempPath
	{
		get { return s_tempPath; }
	}

	/// <summary>Gets the engine bitmap held by bitmap data.</summary>
	public static EngineBitmap BitmapData_Get(BitmapData* data)
	{
		return Blocks.Get<EngineBitmap>(data) ?? throw new ObjectDisposedException("Bitmap");
	}

	/// <summary>Gives bitmap data a new zeroed buffer of the size and pixel format.</summary>
	public static void BitmapData_Allocate(BitmapData* data, int width, int height, int pixelFormat)
	{
		BitmapData_Get(data).Allocate(width, height, pixelFormat);
	}

	/// <summary>Moves an engine bitmap into bitmap data.</summary>
	public static void BitmapData_Take(BitmapData* data, EngineBitmap bitmap)
	{
		BitmapData_Get(data).TakeFrom(bitmap);
	}

	public static void delete_PngDecoder(void* p) { Blocks.Release(p); Blocks.Free(p); }

	public static void delete_BmpDecoder(void* p) { Blocks.Release(p); Blocks.Free(p); }

	public static void delete_NativeImageDecoder(void* p) { Blocks.Release(p); Blocks.Free(p); }

	public static void FreeCustomDecoder(void* p) { Blocks.Release(p); Blocks.Free(p); }

	/// <summary>Opens a decoder block on a stream.</summary>
	public static void ImageDecoder_Open(ImageDecoder* decoder, Stream stream)
	{
		Decoder(decoder).Open(stream);
	}

	/// <summary>Opens a decoder block on a file.</summary>
	public static void ImageDecoder_Open(ImageDecoder* decoder, string fileName)
	{
		Decoder(decoder).Open(fileName);
	}

	public static EngineDecoder Decoder(ImageDecoder* decoder)
	{
		return Blocks.Get<EngineDecoder>(decoder) ?? throw new InvalidOperationException("The decoder is not created.");
	}

	/// <summary>Creates a decoder block for a format.</summary>
	public static ImageDecoder* NewDecoder(string format)
	{
		ImageDecoder* p = (ImageDecoder*)Blocks.Allocate(8);
		Blocks.Set(p, new EngineDecoder(format));
		return p;
	}

	public static ContextId Core_createContextId(uint appDomainId) { return new ContextId(appDomainId); }

	public static EpsDecoder* EpsDecoder_create() { return (EpsDecoder*)Blocks.Allocate(8); }

	public static EpsDecoder* EpsDecoder_initialize(EpsDecoder* p, ContextId context) { Blocks.Set(p, new EngineDecoder("EPS")); return p; }

	public static void EpsDecoder_delete(EpsDecoder* p) { Blocks.Release(p); Blocks.Free(p); }

	public static TgaDecoder* TgaDecoder_create() { return (TgaDecoder*)Blocks.Allocate(8); }

	public static TgaDecoder* TgaDecoder_initialize(TgaDecoder* p, ContextId context) { Blocks.Set(p, new EngineDecoder("TGA")); return p; }

	public static void TgaDecoder_delete(TgaDecoder* p) { Blocks.Release(p); Blocks.Free(p); }

	public static WebPDecoder* WebPDecoder_create() { return (WebPDecoder*)Blocks.Allocate(8); }

	public static WebPDecoder* WebPDecoder_initialize(WebPDecoder* p, ContextId context) { Blocks.Set(p, new EngineDecoder("WebP")); return p; }

	public static void WebPDecoder_delete(WebPDecoder* p) { Blocks.Release(p); Blocks.Free(p); }

	/// <summary>Releases a decoder block.</summary>
	public static void ImageDecoder_Delete(ImageDecoder* decoder)
	{
		Blocks.Release(decoder);
		Blocks.Free(decoder);
	}
}

/// <summary>Constructors of the engine's codec objects.</summary>
public static unsafe class WrappersHelper
{
	public static PngDecoder* new_PngDecoder() { return (PngDecoder*)Blocks.Allocate(8); }

	public static PngDecoder* PngDecoder_PngDecoder(PngDecoder* p, bool skipCrcCheck, ContextId context)
	{
		Blocks.Set(p, new EngineDecoder("PNG"));
		return p;
	}

	public static BmpDecoder* new_BmpDecoder() { return (BmpDecoder*)Blocks.Allocate(8); }

	public static BmpDecoder* BmpDecoder_BmpDecoder(BmpDecoder* p, ContextId context)
	{
		Blocks.Set(p, new EngineDecoder("BMP"));
		return p;
	}

	/// <summary>Gets the frame a frame block refers to.</summary>
	public static void* NativeFrameHandle_GetFrame<T>(T* block) where T : unmanaged
	{
		return block;
	}

	/// <summary>PNG frames of the System.Drawing decoder are never reported interlaced.</summary>
	public static bool PngFrame_GetIsInterlaced(PngFrame* frame)
	{
		return false;
	}
}
