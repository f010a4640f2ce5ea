/*
 * Wraps a Frame, which the constructor passes to the LockableObjectProxy base and which every
 * member reads back as m_pInstance, and exposes the same surface by forwarding. Each property and
 * method casts m_pInstance to Frame and calls the matching Frame member, with no state or checks
 * of its own. The first group mirrors Frame's public members. The underscore group mirrors its
 * underscore-prefixed members; in PreLoadedFrame those read fields without taking the lock that
 * the public members take. If m_pInstance holds something other than a Frame, each cast throws
 * InvalidCastException.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// The link demand makes the runtime check, when code is linked against this class, that the
	/// immediate caller's assembly carries a strong name with this public key; other callers get a
	/// SecurityException when the call is compiled.
	/// </summary>
	[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
	public class FrameProxy : LockableObjectProxy 
	{
		/// <summary>
		/// Members below read the frame from the base at each call, so the proxy reflects the
		/// frame's state at call time rather than a snapshot taken here.
		/// </summary>
		public FrameProxy(Frame @object) : base(@object) {}
		public int Index
		{
			get {return ((Frame)this.m_pInstance).Index;}
		}
		/// <summary>
		/// Name, Left and Top are the only public members here with setters; width, height, pixel
		/// layout and resolution are read-only through the proxy.
		/// </summary>
		public string Name
		{
			get {return ((Frame)this.m_pInstance).Name;}
			set {((Frame)this.m_pInstance).Name = value;}
		}
		public int Width
		{
			get {return ((Frame)this.m_pInstance).Width;}
		}
		public int Height
		{
			get {return ((Frame)this.m_pInstance).Height;}
		}
		public PixelFormat PixelFormat
		{
			get {return ((Frame)this.m_pInstance).PixelFormat;}
		}
		public ColorSpace ColorSpace
		{
			get {return ((Frame)this.m_pInstance).ColorSpace;}
		}
		public int BitsPerPixel
		{
			get {return ((Frame)this.m_pInstance).BitsPerPixel;}
		}
		public bool HasAlpha
		{
			// U1 marshals the bool as a single byte for unmanaged callers; every bool getter in
			// this class carries the same attribute.
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).HasAlpha;}
		}
		public bool IsCmyk
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).IsCmyk;}
		}
		public bool IsGrayScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).IsGrayScale;}
		}
		public bool IsRgb
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).IsRgb;}
		}
		public bool IsExtended
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).IsExtended;}
		}
		public bool IsIndexed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance).IsIndexed;}
		}
		public float HorizontalResolution
		{
			get {return ((Frame)this.m_pInstance).HorizontalResolution;}
		}
		public float VerticalResolution
		{
			get {return ((Frame)this.m_pInstance).VerticalResolution;}
		}
		/// <summary>
		/// The proxy returns whatever object the frame returns and makes no copy of its own.
		/// </summary>
		public ColorProfile ColorProfile
		{
			get {return ((Frame)this.m_pInstance).ColorProfile;}
		}
		/// <summary>
		/// Left and Top forward writes to the frame; in PreLoadedFrame the frame returns 0 and
		/// drops the write.
		/// </summary>
		public int Left
		{
			get {return ((Frame)this.m_pInstance).Left;}
			set {((Frame)this.m_pInstance).Left = value;}
		}
		public int Top
		{
			get {return ((Frame)this.m_pInstance).Top;}
			set {((Frame)this.m_pInstance).Top = value;}
		}
		/// <summary>
		/// GetBitmap and SetBitmap take a caller-owned Bitmap and pass it through unchanged; the
		/// Frame decides what is read or replaced.
		/// </summary>
		public void GetBitmap(Bitmap bitmap)
		{
			((Frame)this.m_pInstance).GetBitmap(bitmap);
		}
		public void SetBitmap(Bitmap bitmap)
		{
			((Frame)this.m_pInstance).SetBitmap(bitmap);
		}
		/// <summary>
		/// Thumbnail width and height go to the frame as given, with no range check in the proxy.
		/// </summary>
		public void GetThumbnail(Bitmap bitmap, int width, int height)
		{
			((Frame)this.m_pInstance).GetThumbnail(bitmap, width, height);
		}
		public void ImportEncoderOptions(IEncoderOptions options)
		{
			((Frame)this.m_pInstance).ImportEncoderOptions(options);
		}
		/// <summary>
		/// This overload hands a caller-supplied options object to the frame; the next one returns
		/// an object produced by the frame.
		/// </summary>
		public void ExportEncoderOptions(IEncoderOptions options)
		{
			((Frame)this.m_pInstance).ExportEncoderOptions(options);
		}
		public IEncoderOptions ExportEncoderOptions()
		{
			return ((Frame)this.m_pInstance).ExportEncoderOptions();
		}

		#region Private Members

		/// <summary>
		/// The members from here on forward to the frame's underscore-prefixed members. Several of
		/// these members also have setters where their public counterparts are read-only: _Width,
		/// _Height, _PixelFormat, both resolutions and _ColorProfile.
		/// </summary>
		public int _Index
		{
			get {return ((Frame)this.m_pInstance)._Index;}
		}

		public string _Name
		{
			get {return ((Frame)this.m_pInstance)._Name;}
			set {((Frame)this.m_pInstance).Name = value;}
		}

		public int _Width
		{
			get {return ((Frame)this.m_pInstance)._Width;}
			set {((Frame)this.m_pInstance)._Width = value;}
		}

		public int _Height
		{
			get {return ((Frame)this.m_pInstance)._Height;}
			set {((Frame)this.m_pInstance)._Height = value;}
		}

		public PixelFormat _PixelFormat
		{
			get {return ((Frame)this.m_pInstance)._PixelFormat;}
			set {((Frame)this.m_pInstance)._PixelFormat = value;}
		}

		public ColorSpace _ColorSpace
		{
			get {return ((Frame)this.m_pInstance)._ColorSpace;}
		}

		public int _BitsPerPixel
		{
			get {return ((Frame)this.m_pInstance)._BitsPerPixel;}
		}

		public bool _HasAlpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance)._HasAlpha;}
		}

		public bool _IsCmyk
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance)._IsCmyk;}
		}

		public bool _IsGrayScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance)._IsGrayScale;}
		}

		public bool _IsRgb
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance)._IsRgb;}
		}

		public bool _IsExtended
		{
			[return: MarshalAs(UnmanagedType.U1)]

			get {return ((Frame)this.m_pInstance)._IsExtended;}
		}

		public bool _IsIndexed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return ((Frame)this.m_pInstance)._IsIndexed;}
		}

		public float _HorizontalResolution
		{
			get {return ((Frame)this.m_pInstance)._HorizontalResolution;}
			set {((Frame)this.m_pInstance)._HorizontalResolution = value;}
		}

		public float _VerticalResolution
		{
			get {return ((Frame)this.m_pInstance)._VerticalResolution;}
			set {((Frame)this.m_pInstance)._VerticalResolution = value;}
		}

		public ColorProfile _ColorProfile
		{
			get {return ((Frame)this.m_pInstance)._ColorProfile;}
			set {((Frame)this.m_pInstance)._ColorProfile = value;}
		}

		public int _Left
		{
			get {return ((Frame)this.m_pInstance)._Left;}
			set {((Frame)this.m_pInstance)._Left = value;}
		}

		public int _Top
		{
			get {return ((Frame)this.m_pInstance)._Top;}
			set {((Frame)this.m_pInstance)._Top = value;}
		}

		/// <summary>
		/// Exposes the frame's reader accessor as a method and returns the frame's result
		/// unchanged.
		/// </summary>
		public FormatReader get__FormatReader()
		{
			return ((Frame)this.m_pInstance).get__FormatReader();
		}

		/// <summary>
		/// Forwards the completion call and its bitmap to the frame; the proxy does nothing before
		/// or after it.
		/// </summary>
		public void _BitmapLoadingComplete(Bitmap bitmap)
		{
			((Frame)this.m_pInstance)._BitmapLoadingComplete(bitmap);
		}

		public void _SetBitmap(Bitmap bitmap)
		{
			((Frame)this.m_pInstance)._SetBitmap(bitmap);
		}

		public void _GetBitmap(Bitmap bitmap)
		{
			((Frame)this.m_pInstance).GetBitmap(bitmap);
		}

		public void _ThumbnailLoadingComplete(Bitmap bitmap)
		{
			((Frame)this.m_pInstance)._ThumbnailLoadingComplete(bitmap);
		}

		public void _GetThumbnail(Bitmap bitmap, int width, int height)
		{
			((Frame)this.m_pInstance)._GetThumbnail(bitmap, width, height);
		}

		public void _ImportEncoderOptions(IEncoderOptions options)
		{
			((Frame)this.m_pInstance)._ImportEncoderOptions(options);
		}

		public IEncoderOptions _ExportEncoderOptions()
		{
			return ((Frame)this.m_pInstance)._ExportEncoderOptions();
		}

		public void _ExportEncoderOptions(IEncoderOptions options)
		{
			((Frame)this.m_pInstance)._ExportEncoderOptions(options);
		}

		/// <summary>
		/// The saving and saved calls are forwarded one by one, and the proxy keeps no order
		/// between them, so callers decide when each is raised.
		/// </summary>
		public void _RaiseBitmapSavingEvent(IEncoderOptions options)
		{
			((Frame)this.m_pInstance)._RaiseBitmapSavingEvent(options);
		}

		public void _RaiseBitmapSavedEvent()
		{
			((Frame)this.m_pInstance)._RaiseBitmapSavedEvent();
		}

		#endregion //Private Members
	}
}
