// Stand-in for the native imaging engine, which is not served: the engine's value types, strings and exceptions.
using System;
using System.Runtime.InteropServices;
using ImagingFramework;

namespace ImagingFramework
{
	/// <summary>An exception raised inside the engine; the block holds the message and the source.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public unsafe struct Exception
	{
		private IntPtr _handle;

		/// <summary>Gets the message as a zero-ended string of the platform's characters.</summary>
		public char* Message()
		{
			fixed (Exception* self = &this)
			{
				EngineError error = Blocks.Get<EngineError>(self);
				return error == null ? null : (char*)error.MessagePtr;
			}
		}
	}

	/// <summary>The managed side of an engine exception block.</summary>
	public sealed class EngineError : IDisposable
	{
		public readonly string Message;
		public readonly string Source;
		public readonly IntPtr MessagePtr;

		public EngineError(string message, string source)
		{
			Message = message;
			Source = source;
			MessagePtr = Marshal.StringToHGlobalAuto(message);
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(MessagePtr);
		}
	}

	public enum XMPNodeType
	{
		XNT_SimpleProperty = 0,
		XNT_UnorderedArray = 1,
		XNT_OrderedArray = 2,
		XNT_AlternativeArray = 3,
		XNT_LocalizedText = 4,
		XNT_Structure = 5,
		XNT_Qualifier = 6
	}

	/// <summary>A reference-counted engine object.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct NativeMetadata { private IntPtr _handle; }
}

namespace ImagingFramework.StripeTransforms
{
	/// <summary>A convolution kernel block of the engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct CnvMatrix { private IntPtr _handle; }

	public static class FlipTransform
	{
		public enum FlipType
		{
			Horizontal = 0,
			Vertical = 1,
			Both = 2
		}
	}
}

namespace NativeLayouts
{
	/// <summary>A wide string of the engine; the block holds the managed string.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	public struct NativeString { private IntPtr _handle; }

	/// <summary>An ANSI string of the engine; the block holds the managed string.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	public struct AnsiString { private IntPtr _handle; }
}

/// <summary>Calls into the engine.</summary>
public static unsafe partial class NativeMethods
{
	private sealed class PinnedText : IDisposable
	{
		public readonly IntPtr Unicode;
		public readonly IntPtr Ansi;
		public readonly string Text;

		public PinnedText(string text)
		{
			Text = text;
			Unicode = Marshal.StringToHGlobalUni(text);
			Ansi = Marshal.StringToHGlobalAnsi(text);
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(Unicode);
			Marshal.FreeHGlobal(Ansi);
		}
	}

	/// <summary>Creates a string block holding the text.</summary>
	public static NativeLayouts.NativeString* CreateNativeString(string text)
	{
		NativeLayouts.NativeString* p = (NativeLayouts.NativeString*)ImagingFramework.Blocks.Allocate(32);
		ImagingFramework.Blocks.Set(p, new PinnedText(text ?? string.Empty));
		return p;
	}

	public static char* GetNativeStringData(NativeLayouts.NativeString* s)
	{
		PinnedText t = ImagingFramework.Blocks.Get<PinnedText>(s);
		return t == null ? null : (char*)t.Unicode;
	}

	public static sbyte* GetAnsiStringData(NativeLayouts.AnsiString* s)
	{
		PinnedText t = ImagingFramework.Blocks.Get<PinnedText>(s);
		return t == null ? null : (sbyte*)t.Ansi;
	}

	public static char* GetCString(NativeLayouts.NativeString* s)
	{
		return GetNativeStringData(s);
	}

	public static bool StringIsEmpty(NativeLayouts.NativeString* s)
	{
		PinnedText t = ImagingFramework.Blocks.Get<PinnedText>(s);
		return t == null || t.Text.Length == 0;
	}

	public static char* GetExceptionMessage(ImagingFramework.Exception* e)
	{
		ImagingFramework.EngineError error = ImagingFramework.Blocks.Get<ImagingFramework.EngineError>(e);
		return error == null ? null : (char*)error.MessagePtr;
	}

	public static NativeLayouts.NativeString* GetExceptionSource(ImagingFramework.Exception* e)
	{
		ImagingFramework.EngineError error = ImagingFramework.Blocks.Get<ImagingFramework.EngineError>(e);
		return CreateNativeString(error == null ? string.Empty : error.Source);
	}

	/// <summary>Turns an engine exception block into a managed exception.</summary>
	public static System.Exception CreateManagedException(ImagingFramework.Exception* e)
	{
		ImagingFramework.EngineError error = ImagingFramework.Blocks.Get<ImagingFramework.EngineError>(e);
		return new InvalidOperationException(error == null ? string.Empty : error.Message);
	}

	public static void InitTransAffine(agg.trans_affine* a, float m11, float m12, float m21, float m22, float dx, float dy)
	{
		a->sx = m11; a->shy = m12; a->shx = m21; a->sy = m22; a->tx = dx; a->ty = dy;
	}

	/// <summary>Creates a PDF decoder block; the stand-in cannot decode PDF, so opening it throws NotSupportedException.</summary>
	public static ImagingFramework.ImageDecoder* CreatePdfDecoder(float dpiX, float dpiY, uint appDomainId)
	{
		return ImagingHelper.NewDecoder("PDF");
	}

	/// <summary>The format of a WebP frame; the stand-in cannot decode WebP.</summary>
	public static WebPFormat WebPFrameGetFormat(FramePtr frame)
	{
		throw new NotSupportedException("The imaging engine stand-in cannot decode WebP images.");
	}

	/// <summary>The stand-in runs on one thread per call.</summary>
	public static int GetMultiProcessorSupport()
	{
		return Environment.ProcessorCount > 1 ? 1 : 0;
	}

	/// <summary>No Adobe colour engine is present.</summary>
	public static int GetAdobeCmmAccessible()
	{
		return 0;
	}

	public static ImagingFramework.ContextId GetContextForAppDomain(uint appDomainId)
	{
		return new ImagingFramework.ContextId(appDomainId);
	}

	private static bool s_telemetry;

	public static bool EnableTelemetry(ImagingFramework.ContextId context)
	{
		return s_telemetry;
	}

	public static void EnableTelemetry(bool value, ImagingFramework.ContextId context)
	{
		s_telemetry = value;
	}
}

namespace TextWhizz
{
	/// <summary>An exception raised inside the text engine; same block layout as the imaging engine's.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct Exception { private IntPtr _handle; }
}

namespace LicenseFramework
{
	/// <summary>A licence exception raised inside the engine; same block layout as the imaging engine's.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct LicenseException { private IntPtr _handle; }
}

namespace NativeLayouts
{
	/// <summary>The frame block of a decoder.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeFrameHandle { private IntPtr _handle; }
}

namespace ImagingFramework
{
	/// <summary>The IPTC block of the engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct IptcDataStorage { private IntPtr _handle; }

	/// <summary>The Adobe image resources block of the engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct AdobeResources { private IntPtr _handle; }
}
