/*
 * Wraps a Bitmap in a proxy class so that callers reach it through one inherited reference. The
 * constructor passes the Bitmap to the UnitConverterObjectProxy base. Each instance member then
 * casts m_pInstance back to Bitmap and forwards its arguments and result unchanged, with no
 * checks, caching or state of its own. Members come in two groups: plainly named ones forward to
 * the Bitmap's public API, and underscore-prefixed ones mostly forward to matching underscore
 * members. Bool results carry one-byte marshalling attributes, and the pointer members convert
 * between IntPtr and BitmapData pointers inside unsafe blocks.
 */
using System;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.Drawing;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.Codecs;
using System.Security.Permissions;
using System.IO;
using System.Drawing;
using System.Security;



namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// Where code access security link demands are enforced, this attribute requires the immediate
	/// caller's assembly to carry a strong name with the given public key. The check happens when
	/// the call is linked, not when a member body runs, and a caller without the key gets a
	/// SecurityException. The attribute sits on the class, so it covers every member, the static
	/// one included.
	/// </summary>
	[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
	public class BitmapProxy : UnitConverterObjectProxy
	{
		/// <summary>
		/// Static, so it can be called without any proxy or Bitmap instance. It hands both
		/// destination sizes by reference to the static Bitmap.PreserveScaleFactor, and whatever
		/// that method writes into them is what the caller sees afterwards. The [In, Out]
		/// attributes only matter when the method is reached through interop marshalling; for
		/// ordinary managed calls, ref already carries values both ways.
		/// </summary>
		public static void PreserveScaleFactor(Int32 sourceWidth, Int32 sourceHeight, [In, Out] ref Int32 destinationWidth, [In, Out] ref Int32 destinationHeight)
		{
			// The caller's own ref variables are passed straight through, so no copy-back step is
			// needed here.
			Bitmap.PreserveScaleFactor(sourceWidth, sourceHeight, ref destinationWidth, ref destinationHeight);
		}


		/// <summary>
		/// Does no checks of its own. Every later member casts m_pInstance to Bitmap, so that
		/// reference must actually hold a Bitmap; the cast throws InvalidCastException for any
		/// other type.
		/// </summary>
		public BitmapProxy(Bitmap @object)
			:base(@object)
		{
		}

		/// <summary>
		/// The four size-based Create overloads differ only in whether background and palette are
		/// supplied. Each passes its arguments in the same order to the Bitmap overload of the same
		/// shape, so defaults for the omitted ones are chosen by Bitmap, not here.
		/// </summary>
		public void Create(Color background, Single width, Single height, PixelFormat format, ColorPalette palette)
		{
			((Bitmap)m_pInstance).Create(background, width, height, format, palette);
		}
		
		
		/// <summary>
		/// Width and height are Single, so fractional sizes reach Bitmap unrounded. Any conversion
		/// to whole pixels happens there.
		/// </summary>
		public void Create(Single width, Single height, PixelFormat format, ColorPalette palette)
		{
			((Bitmap)m_pInstance).Create(width, height, format, palette);
		}
		
		
		public void Create(Color background, Single width, Single height, PixelFormat format)
		{
			((Bitmap)m_pInstance).Create(background, width, height, format);
		}
		
		
		public void Create(Single width, Single height, PixelFormat format)
		{
			((Bitmap)m_pInstance).Create(width, height, format);
		}
		
		
		/// <summary>
		/// Overload resolution picks this form or the next by the argument's static type: this
		/// library's Bitmap here, System.Drawing.Bitmap below.
		/// </summary>
		public void Create(Bitmap bitmap)
		{
			((Bitmap)m_pInstance).Create(bitmap);
		}
		
		
		/// <summary>
		/// Inside this namespace the bare name Bitmap resolves to Dalrivex.GraphicsMill.Bitmap
		/// before the System.Drawing import is considered, which is why the GDI+ bitmap type is
		/// written out in full.
		/// </summary>
		public void Create(System.Drawing.Bitmap bitmap)
		{
			((Bitmap)m_pInstance).Create(bitmap);
		}
		
		
		/// <summary>
		/// The proxy holds no pixel data or fields of its own, so there is nothing to release on
		/// this side. Releasing is left to Bitmap.Unload.
		/// </summary>
		public void Unload()
		{
			((Bitmap)m_pInstance).Unload();
		}
		
		
		/// <summary>
		/// hdc is an unmanaged device-context handle passed as IntPtr. The proxy neither validates
		/// nor releases it, and the rectangle is forwarded without clipping.
		/// </summary>
		public void LoadFromHdc(IntPtr hdc, System.Drawing.Rectangle rectangle)
		{
			((Bitmap)m_pInstance).LoadFromHdc(hdc, rectangle);
		}
		
		
		public void LoadFromClipboard()
		{
			((Bitmap)m_pInstance).LoadFromClipboard();
		}
		
		
		public void SaveToClipboard()
		{
			((Bitmap)m_pInstance).SaveToClipboard();
		}
		
		
		/// <summary>
		/// The stream is passed on as it is. Its position, and whether it is closed afterwards, are
		/// left to Bitmap.Load.
		/// </summary>
		public void Load(Stream stream)
		{
			((Bitmap)m_pInstance).Load(stream);
		}
		
		
		public void Load(String fileName)
		{
			((Bitmap)m_pInstance).Load(fileName);
		}
		
		
		/// <summary>
		/// The pixel array has three dimensions. How they map to rows, columns and channels is
		/// decided by Bitmap.Load together with the format and, in this overload, the palette.
		/// </summary>
		public void Load(Int32[,,] array, PixelFormat format, ColorPalette palette)
		{
			((Bitmap)m_pInstance).Load(array, format, palette);
		}
		
		
		public void Load(Int32[,,] array, PixelFormat format)
		{
			((Bitmap)m_pInstance).Load(array, format);
		}
		
		
		/// <summary>
		/// Thumbnail sizes are Int32, unlike the Single sizes taken by Create.
		/// </summary>
		public void LoadThumbnail(Stream stream, Int32 width, Int32 height)
		{
			((Bitmap)m_pInstance).LoadThumbnail(stream, width, height);
		}
		
		
		public void LoadThumbnail(String fileName, Int32 width, Int32 height)
		{
			((Bitmap)m_pInstance).LoadThumbnail(fileName, width, height);
		}
		
		
		/// <summary>
		/// Of the three Save overloads, only the file-name form exists without options, so saving
		/// to a stream through this proxy always needs an IEncoderOptions.
		/// </summary>
		public void Save(Stream stream, IEncoderOptions options)
		{
			((Bitmap)m_pInstance).Save(stream, options);
		}
		
		
		public void Save(String fileName)
		{
			((Bitmap)m_pInstance).Save(fileName);
		}
		
		
		public void Save(String fileName, IEncoderOptions options)
		{
			((Bitmap)m_pInstance).Save(fileName, options);
		}
		
		
		/// <summary>
		/// Returns the System.Drawing.Bitmap that the wrapped object produces. The proxy does not
		/// dispose it or keep a reference to it.
		/// </summary>
		public System.Drawing.Bitmap ToGdiplusBitmap()
		{
			System.Drawing.Bitmap _result = ((Bitmap)m_pInstance).ToGdiplusBitmap();
			return _result;
		}
		
		
		public System.Drawing.Bitmap ToGdiplusBitmapDirectly()
		{
			System.Drawing.Bitmap _result = ((Bitmap)m_pInstance).ToGdiplusBitmapDirectly();
			return _result;
		}
		
		
		/// <summary>
		/// Graphics is IDisposable. It is handed on without a using block, so its lifetime is left
		/// to the caller.
		/// </summary>
		public Graphics GetGdiplusGraphics()
		{
			Graphics _result = ((Bitmap)m_pInstance).GetGdiplusGraphics();
			return _result;
		}
		
		
		public GdiGraphics GetGdiGraphics()
		{
			GdiGraphics _result = ((Bitmap)m_pInstance).GetGdiGraphics();
			return _result;
		}
		
		
		
		/// <summary>
		/// This and every read-only property below query Bitmap on each access. Nothing is cached,
		/// so values reflect the bitmap's state at the moment of the call.
		/// </summary>
		public System.Int32 MemoryUsed
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).MemoryUsed;
				return _result;
			}
		}
		
		
		public System.Boolean BitsLocked
		{
            // The U1 return attribute makes interop callers receive the bool as a single byte
            // rather than the default four-byte Win32 BOOL. Managed callers are unaffected.
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).BitsLocked;
				return _result;
			}
		}
		
		
		public System.Boolean IsEmpty
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsEmpty;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Width and Height are Int32, while LogicalWidth and LogicalHeight are Single. This proxy
		/// only passes each one through and does not relate them.
		/// </summary>
		public System.Int32 Width
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).Width;
				return _result;
			}
		}
		
		
		public System.Int32 Height
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).Height;
				return _result;
			}
		}
		
		
		public System.Single LogicalWidth
		{
			get
			{
				System.Single _result = ((Bitmap)m_pInstance).LogicalWidth;
				return _result;
			}
		}
		
		
		public System.Single LogicalHeight
		{
			get
			{
				System.Single _result = ((Bitmap)m_pInstance).LogicalHeight;
				return _result;
			}
		}
		
		
		public PixelFormat PixelFormat
		{
			get
			{
				PixelFormat _result = ((Bitmap)m_pInstance).PixelFormat;
				return _result;
			}
		}
		
		
		public ColorSpace ColorSpace
		{
			get
			{
				ColorSpace _result = ((Bitmap)m_pInstance).ColorSpace;
				return _result;
			}
		}
		
		
		public System.Int32 BitsPerPixel
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).BitsPerPixel;
				return _result;
			}
		}
		
		
		public System.Boolean HasAlpha
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).HasAlpha;
				return _result;
			}
		}
		
		
		public System.Boolean IsCmyk
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsCmyk;
				return _result;
			}
		}
		
		
		public System.Boolean IsGrayScale
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsGrayScale;
				return _result;
			}
		}
		
		
		public System.Boolean IsRgb
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsRgb;
				return _result;
			}
		}
		
		
		public System.Boolean IsExtended
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsExtended;
				return _result;
			}
		}
		
		
		public System.Boolean IsIndexed
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsIndexed;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Read-only here. The only palette setter in this proxy is on _Palette.
		/// </summary>
		public ColorPalette Palette
		{
			get
			{
				ColorPalette _result = ((Bitmap)m_pInstance).Palette;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Provider objects are returned as Bitmap gives them. Operations invoked on them go to the
		/// Bitmap's provider, not to anything owned by the proxy.
		/// </summary>
		public ChannelsProvider Channels
		{
			get
			{
				ChannelsProvider _result = ((Bitmap)m_pInstance).Channels;
				return _result;
			}
		}
		
		
		public ColorAdjustmentProvider ColorAdjustment
		{
			get
			{
				ColorAdjustmentProvider _result = ((Bitmap)m_pInstance).ColorAdjustment;
				return _result;
			}
		}
		
		
		public TransformsProvider Transforms
		{
			get
			{
				TransformsProvider _result = ((Bitmap)m_pInstance).Transforms;
				return _result;
			}
		}
		
		
		public ColorManagementProvider ColorManagement
		{
			get
			{
				ColorManagementProvider _result = ((Bitmap)m_pInstance).ColorManagement;
				return _result;
			}
		}
		
		
		public BitmapStatisticsProvider Statistics
		{
			get
			{
				BitmapStatisticsProvider _result = ((Bitmap)m_pInstance).Statistics;
				return _result;
			}
		}

		/// <summary>
		/// The setter passes value through with no null check, so clearing or replacing the profile
		/// is governed entirely by Bitmap.
		/// </summary>
		public Dalrivex.GraphicsMill.ColorProfile ColorProfile
		{
			get
			{
				Dalrivex.GraphicsMill.ColorProfile _result = ((Bitmap)m_pInstance).ColorProfile;
				return _result;
			}
			set
			{
				((Bitmap)m_pInstance).ColorProfile = value;
			}
		}
		
		
		public System.Boolean Modified
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).Modified;
				return _result;
			}
            // The param attribute marshals the setter's incoming bool as one byte for interop
            // callers, mirroring the getter's return attribute.
            [param: MarshalAs(UnmanagedType.U1)]
			set
			{
				((Bitmap)m_pInstance).Modified = (System.Boolean)value;
			}
		}
		
		
		public System.Boolean ProfessionalVersion
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).ProfessionalVersion;
				return _result;
			}
		}
		
		
		
		
		/// <summary>
		/// The fill color goes through as given; the proxy does not check whether the bitmap is
		/// empty.
		/// </summary>
		public void Clear(Color color)
		{
			((Bitmap)m_pInstance).Clear(color);
		}
		
		
		/// <summary>
		/// Five LockBits overloads cover Single coordinates, Int32 coordinates, RectangleF,
		/// Rectangle and no region at all. Each returns the BitmapData produced by Bitmap.
		/// UnlockBits takes a BitmapData, so keep the object returned here to pass back.
		/// </summary>
		public BitmapData LockBits(Single left, Single top, Single width, Single height)
		{
			BitmapData _result = ((Bitmap)m_pInstance).LockBits(left, top, width, height);
			return _result;
		}
		
		
		/// <summary>
		/// Int32 arguments bind to this overload rather than converting to the Single one above,
		/// because an exact match is preferred.
		/// </summary>
		public BitmapData LockBits(Int32 left, Int32 top, Int32 width, Int32 height)
		{
			BitmapData _result = ((Bitmap)m_pInstance).LockBits(left, top, width, height);
			return _result;
		}
		
		
		public BitmapData LockBits(RectangleF rectangle)
		{
			BitmapData _result = ((Bitmap)m_pInstance).LockBits(rectangle);
			return _result;
		}
		
		
		public BitmapData LockBits(System.Drawing.Rectangle rectangle)
		{
			BitmapData _result = ((Bitmap)m_pInstance).LockBits(rectangle);
			return _result;
		}
		
		
		/// <summary>
		/// With no region given, the choice of area is left to Bitmap.
		/// </summary>
		public BitmapData LockBits()
		{
			BitmapData _result = ((Bitmap)m_pInstance).LockBits();
			return _result;
		}
		
		
		/// <summary>
		/// Forwards the same BitmapData object the caller supplies; the proxy keeps no record of
		/// outstanding locks.
		/// </summary>
		public void UnlockBits(BitmapData bitmapData)
		{
			((Bitmap)m_pInstance).UnlockBits(bitmapData);
		}
		
		
		/// <summary>
		/// Draw has eight shapes for each of four destination kinds: a Bitmap, a GdiGraphics, a
		/// System.Drawing Graphics and a raw hdc. Every shape forwards combine, opacity and
		/// interpolationMode unchanged, with no range check on opacity here.
		/// </summary>
		public void Draw(Bitmap destinationBitmap, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Having separate Int32 and Single overloads means integer literals bind here exactly and
		/// are not converted to floating point.
		/// </summary>
		public void Draw(Bitmap destinationBitmap, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, Int32 sourceX, Int32 sourceY, Int32 sourceWidth, Int32 sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Bitmap destinationBitmap, RectangleF destinationRectangle, RectangleF sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Bitmap destinationBitmap, System.Drawing.Rectangle destinationRectangle, System.Drawing.Rectangle sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Shapes without source arguments forward no source region, so Bitmap decides which part
		/// of the image is drawn.
		/// </summary>
		public void Draw(Bitmap destinationBitmap, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Bitmap destinationBitmap, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Bitmap destinationBitmap, RectangleF destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Bitmap destinationBitmap, System.Drawing.Rectangle destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationBitmap, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Same eight shapes as above, with a GdiGraphics as the destination.
		/// </summary>
		public void Draw(GdiGraphics destinationGraphics, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, Int32 sourceX, Int32 sourceY, Int32 sourceWidth, Int32 sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, RectangleF destinationRectangle, RectangleF sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, System.Drawing.Rectangle destinationRectangle, System.Drawing.Rectangle sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, RectangleF destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(GdiGraphics destinationGraphics, System.Drawing.Rectangle destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Same eight shapes again. Here the destination is System.Drawing.Graphics, which is also
		/// what GetGdiplusGraphics returns.
		/// </summary>
		public void Draw(Graphics destinationGraphics, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, Int32 sourceX, Int32 sourceY, Int32 sourceWidth, Int32 sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, RectangleF destinationRectangle, RectangleF sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, System.Drawing.Rectangle destinationRectangle, System.Drawing.Rectangle sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, RectangleF destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(Graphics destinationGraphics, System.Drawing.Rectangle destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(destinationGraphics, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// The hdc overloads pass the handle as a raw IntPtr; the proxy does not test it against
		/// IntPtr.Zero.
		/// </summary>
		public void Draw(IntPtr hdc, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, Int32 sourceX, Int32 sourceY, Int32 sourceWidth, Int32 sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, RectangleF destinationRectangle, RectangleF sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, System.Drawing.Rectangle destinationRectangle, System.Drawing.Rectangle sourceRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationRectangle, sourceRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationX, destinationY, destinationWidth, destinationHeight, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, RectangleF destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		public void Draw(IntPtr hdc, System.Drawing.Rectangle destinationRectangle, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance).Draw(hdc, destinationRectangle, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Returns the Bitmap built by the wrapped object, not a proxy around it. A caller who
		/// needs a proxy wraps the result with the constructor.
		/// </summary>
		public Bitmap GetEmptyMask()
		{
			Bitmap _result = ((Bitmap)m_pInstance).GetEmptyMask();
			return _result;
		}
		
		
		/// <summary>
		/// Forwards directly. The proxy keeps no abort flag; _Aborted below exposes the Bitmap's
		/// own.
		/// </summary>
		public void Abort()
		{
			((Bitmap)m_pInstance).Abort();
		}
		
		
		
		/// <summary>
		/// Import takes pixels in as an Int32[,,] array and Export hands one out. The proxy neither
		/// copies nor checks the array's dimensions.
		/// </summary>
		public void Import(System.Int32[,,] array)
		{
			((Bitmap)m_pInstance).Import(array);
		}
		
		
		public System.Int32[,,] Export()
		{
			System.Int32[,,] _result = ((Bitmap)m_pInstance).Export();
			return _result;
		}
		
		
		/// <summary>
		/// Coordinates are not range-checked in the proxy; any out-of-range handling is Bitmap's.
		/// </summary>
		public Color GetPixel(System.Int32 x, System.Int32 y)
		{
			Color _result = ((Bitmap)m_pInstance).GetPixel(x, y);
			return _result;
		}
		
		
		public void SetPixel(System.Int32 x, System.Int32 y, Color color)
		{
			((Bitmap)m_pInstance).SetPixel(x, y, color);
		}
		
		
		/// <summary>
		/// The new modifier hides any inherited member of the same signature, and virtual lets
		/// subclasses override this forwarding version. A call made through a base-class reference
		/// therefore does not reach it.
		/// </summary>
		public new virtual void Undo(Int32 undoSteps)
		{
			((Bitmap)m_pInstance).Undo(undoSteps);
		}
		
		
		/// <summary>
		/// No step count is passed, so how far to undo is decided by Bitmap.
		/// </summary>
		public new virtual void Undo()
		{
			((Bitmap)m_pInstance).Undo();
		}
		
		
		public new virtual void Redo(Int32 redoSteps)
		{
			((Bitmap)m_pInstance).Redo(redoSteps);
		}
		
		
		public new virtual void Redo()
		{
			((Bitmap)m_pInstance).Redo();
		}
		
		
		/// <summary>
		/// Like the other undo members, this hides by name with new virtual, and its bool is
		/// marshalled as one byte.
		/// </summary>
		public new virtual System.Boolean CanRedo
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).CanRedo;
				return _result;
			}
		}
		
		
		public new virtual System.Boolean CanUndo
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).CanUndo;
				return _result;
			}
		}
		
		
		public new virtual System.Int32 UndoStepCount
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).UndoStepCount;
				return _result;
			}
		}
		
		
		public new virtual System.Int32 RedoStepCount
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).RedoStepCount;
				return _result;
			}
		}
		
		
		public new virtual void SaveState()
		{
			((Bitmap)m_pInstance).SaveState();
		}
		
		
		/// <summary>
		/// Values go to Bitmap without any check for zero or negative counts.
		/// </summary>
		public new virtual System.Int32 MaxUndoStepCount
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).MaxUndoStepCount;
				return _result;
			}
			set
			{
				((Bitmap)m_pInstance).MaxUndoStepCount = value;
			}
		}
		
		
		/// <summary>
		/// Read and written through the Bitmap on every access, so toggling it here is seen
		/// immediately by any other holder of the same Bitmap.
		/// </summary>
		public new virtual System.Boolean UndoRedoEnabled
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).UndoRedoEnabled;
				return _result;
			}
            [param: MarshalAs(UnmanagedType.U1)]
			set
			{
                ((Bitmap)m_pInstance).UndoRedoEnabled = (System.Boolean)value;
			}
		}
		
		
		
		
		/// <summary>Attaches the <see cref="Bitmap" /> object to external bitmap.</summary>
		/// <param name="bitmap">an external bitmap.</param>
		public void _Attach(IntPtr bitmap)
		{
			// ToPointer turns the IntPtr into an ImagingFramework.BitmapData pointer. The proxy
			// does no check of the address, so IntPtr.Zero arrives as a null pointer. The unsafe
			// block needs the assembly built with unsafe code allowed.
			unsafe
            {
				((Bitmap)m_pInstance)._Attach((ImagingFramework.BitmapData*)bitmap.ToPointer());
			}
		}
		
		
		public void _Detach()
		{
			((Bitmap)m_pInstance)._Detach();
		}
		
		
		/// <summary>
		/// Forwards to the Bitmap's underscore creation path with a GDI+ bitmap; overload
		/// resolution separates it from the library-Bitmap and IntPtr forms below.
		/// </summary>
		public void _Create(System.Drawing.Bitmap bitmap)
		{
			((Bitmap)m_pInstance)._Create(bitmap);
		}
		
		
		/// <summary>
		/// Width, height, format, palette and background are all forwarded.
		/// </summary>
		public void _Create(Single width, Single height, PixelFormat format, ColorPalette palette, Color background)
		{
			((Bitmap)m_pInstance)._Create(width, height, format, palette, background);
		}
		
		
		/// <summary>
		/// In every _Create overload background comes last, unlike the public Create where it comes
		/// first. Int32 sizes bind here, and Single sizes bind to the overload above.
		/// </summary>
		public void _Create(Int32 width, Int32 height, PixelFormat format, ColorPalette palette, Color background)
		{
			((Bitmap)m_pInstance)._Create(width, height, format, palette, background);
		}
		
		
		/// <summary>
		/// Same ordering as the form above, with no palette argument.
		/// </summary>
		public void _Create(Single width, Single height, PixelFormat format, Color background)
		{
			((Bitmap)m_pInstance)._Create(width, height, format, background);
		}
		
		
		public void _Create(Int32 width, Int32 height, PixelFormat format, Color background)
		{
			((Bitmap)m_pInstance)._Create(width, height, format, background);
		}
		
		
		public void _Create(Bitmap bitmap)
		{
			((Bitmap)m_pInstance)._Create(bitmap);
		}
		
		
		/// <summary>
		///		Creates this object as a copy of specified bitmap.
		/// </summary>
		/// <param name="bitmap">specified bitmap</param>
		public void _Create(IntPtr bitmap)
		{
			// Converts the IntPtr to a BitmapData pointer the same way as _Attach, with no check
			// of the address.
			unsafe
            {
				((Bitmap)m_pInstance)._Create((ImagingFramework.BitmapData*)bitmap.ToPointer());
			}
		}
		
		
		/// <summary>
		/// The four _Load overloads mirror the public Load ones argument for argument but call the
		/// Bitmap's underscore members.
		/// </summary>
		public void _Load(Stream stream)
		{
			((Bitmap)m_pInstance)._Load(stream);
		}
		
		
		public void _Load(String fileName)
		{
			((Bitmap)m_pInstance)._Load(fileName);
		}
		
		
		public void _Load(Int32[,,] array, PixelFormat format, ColorPalette palette)
		{
			((Bitmap)m_pInstance)._Load(array, format, palette);
		}
		
		
		public void _Load(Int32[,,] array, PixelFormat format)
		{
			((Bitmap)m_pInstance)._Load(array, format);
		}
		
		
		/// <summary>
		/// As in LoadFromHdc, the handle and rectangle are forwarded without validation.
		/// </summary>
		public void _LoadFromHdc(IntPtr hdc, System.Drawing.Rectangle rectangle)
		{
			((Bitmap)m_pInstance)._LoadFromHdc(hdc, rectangle);
		}
		
		
		public void _LoadFromClipboard()
		{
			((Bitmap)m_pInstance)._LoadFromClipboard();
		}
		
		
		public void _SaveToClipboard()
		{
			((Bitmap)m_pInstance)._SaveToClipboard();
		}
		
		
		public void _Unload()
		{
			((Bitmap)m_pInstance)._Unload();
		}
		
		
		/// <summary>
		/// Nothing is returned, so any outcome takes effect inside the Bitmap or as an exception.
		/// </summary>
		public void _ValidateLicenseKey()
		{
			((Bitmap)m_pInstance)._ValidateLicenseKey();
		}
		
		
		/// <summary>
		/// Mirrors ToGdiplusBitmap through the underscore member; the returned object is handed
		/// over untouched.
		/// </summary>
		public System.Drawing.Bitmap _ToGdiplusBitmap()
		{
			System.Drawing.Bitmap _result = ((Bitmap)m_pInstance)._ToGdiplusBitmap();
			return _result;
		}
		
		
		public System.Drawing.Bitmap _ToGdiplusBitmapDirectly()
		{
			System.Drawing.Bitmap _result = ((Bitmap)m_pInstance)._ToGdiplusBitmapDirectly();
			return _result;
		}
		
		
		public Graphics _GetGdiplusGraphics()
		{
			Graphics _result = ((Bitmap)m_pInstance)._GetGdiplusGraphics();
			return _result;
		}
		
		
		public GdiGraphics _GetGdiGraphics()
		{
			GdiGraphics _result = ((Bitmap)m_pInstance)._GetGdiGraphics();
			return _result;
		}
		
		
		/// <summary>
		/// Reads the public MemoryUsed property, not an underscore member, so it always yields the
		/// same value as MemoryUsed.
		/// </summary>
		public System.Int32 _MemoryUsed
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance).MemoryUsed;
				return _result;
			}
		}
		
		
		public System.Boolean _BitsLocked
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._BitsLocked;
				return _result;
			}
		}
		
		
		public System.Boolean _IsEmpty
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._IsEmpty;
				return _result;
			}
		}
		
		
		public System.Int32 _Width
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance)._Width;
				return _result;
			}
		}
		
		
		public System.Int32 _Height
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance)._Height;
				return _result;
			}
		}
		
		
		public System.Single _LogicalWidth
		{
			get
			{
				System.Single _result = ((Bitmap)m_pInstance)._LogicalWidth;
				return _result;
			}
		}
		
		
		public System.Single _LogicalHeight
		{
			get
			{
				System.Single _result = ((Bitmap)m_pInstance)._LogicalHeight;
				return _result;
			}
		}
		
		
		public PixelFormat _PixelFormat
		{
			get
			{
				PixelFormat _result = ((Bitmap)m_pInstance)._PixelFormat;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Reads the public ColorSpace property, so it always matches ColorSpace.
		/// </summary>
		public ColorSpace _ColorSpace
		{
			get
			{
				ColorSpace _result = ((Bitmap)m_pInstance).ColorSpace;
				return _result;
			}
		}
		
		
		public System.Int32 _BitsPerPixel
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance)._BitsPerPixel;
				return _result;
			}
		}
		
		
		public System.Boolean _HasAlpha
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._HasAlpha;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Reads the public IsCmyk property, so it always matches IsCmyk.
		/// </summary>
		public System.Boolean _IsCmyk
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance).IsCmyk;
				return _result;
			}
		}
		
		
		public System.Boolean _IsGrayScale
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._IsGrayScale;
				return _result;
			}
		}
		
		
		public System.Boolean _IsRgb
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._IsRgb;
				return _result;
			}
		}
		
		
		public System.Boolean _IsExtended
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._IsExtended;
				return _result;
			}
		}
		
		
		public System.Boolean _IsIndexed
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._IsIndexed;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Unlike Palette, this one is writable. Both the getter and the setter go to the Bitmap's
		/// _Palette.
		/// </summary>
		public ColorPalette _Palette
		{
			get
			{
				ColorPalette _result = ((Bitmap)m_pInstance)._Palette;
				return _result;
			}
			// The setter casts value to Dalrivex.GraphicsMill.ColorPalette before assigning it,
			// which makes the target type explicit.
			set
			{
				((Bitmap)m_pInstance)._Palette = (Dalrivex.GraphicsMill.ColorPalette)value;
			}
		}
		
		
		public ChannelsProvider _Channels
		{
			get
			{
				ChannelsProvider _result = ((Bitmap)m_pInstance)._Channels;
				return _result;
			}
		}
		
		
		public ColorAdjustmentProvider _ColorAdjustment
		{
			get
			{
				ColorAdjustmentProvider _result = ((Bitmap)m_pInstance)._ColorAdjustment;
				return _result;
			}
		}
		
		
		public TransformsProvider _Transforms
		{
			get
			{
				TransformsProvider _result = ((Bitmap)m_pInstance)._Transforms;
				return _result;
			}
		}
		
		
		public ColorManagementProvider _ColorManagement
		{
			get
			{
				ColorManagementProvider _result = ((Bitmap)m_pInstance)._ColorManagement;
				return _result;
			}
		}
		
		
		public BitmapStatisticsProvider _Statistics
		{
			get
			{
				BitmapStatisticsProvider _result = ((Bitmap)m_pInstance)._Statistics;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Gets and sets through the Bitmap's _ColorProfile, separately from the public
		/// ColorProfile property.
		/// </summary>
		public Dalrivex.GraphicsMill.ColorProfile _ColorProfile
		{
			get
			{
				Dalrivex.GraphicsMill.ColorProfile _result = ((Bitmap)m_pInstance)._ColorProfile;
				return _result;
			}
			set
			{
				((Bitmap)m_pInstance)._ColorProfile = value;
			}
		}
		
		
		/// <summary>
		/// Both accessors carry one-byte marshalling, matching Modified.
		/// </summary>
		public System.Boolean _Modified
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._Modified;
				return _result;
			}
            [param: MarshalAs(UnmanagedType.U1)]
			set
			{
                ((Bitmap)m_pInstance)._Modified = (System.Boolean)value;
			}
		}
		
		
		/// <summary>
		/// Only the Single-coordinate form exists among the underscore lock members.
		/// </summary>
		public BitmapData _LockBits(Single left, Single top, Single width, Single height)
		{
			BitmapData _result = ((Bitmap)m_pInstance)._LockBits(left, top, width, height);
			return _result;
		}
		
		
		/// <summary>
		/// Pairs with _LockBits in that it takes the BitmapData type _LockBits returns.
		/// </summary>
		public void _UnlockBits(BitmapData bitmapData)
		{
			((Bitmap)m_pInstance)._UnlockBits(bitmapData);
		}
		
		
		/// <summary>
		/// Only the full Single form with a source region is provided for the underscore draws, and
		/// there is no Graphics-destination variant.
		/// </summary>
		public void _Draw(Bitmap destinationBitmap, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance)._Draw(destinationBitmap, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void _Draw(GdiGraphics graphics, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance)._Draw(graphics, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		public void _Draw(IntPtr hdc, Single destinationX, Single destinationY, Single destinationWidth, Single destinationHeight, Single sourceX, Single sourceY, Single sourceWidth, Single sourceHeight, CombineMode combine, Single opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			((Bitmap)m_pInstance)._Draw(hdc, destinationX, destinationY, destinationWidth, destinationHeight, sourceX, sourceY, sourceWidth, sourceHeight, combine, opacity, interpolationMode);
		}
		
		
		/// <summary>
		/// Returns the Bitmap built by _GetEmptyMask, unwrapped.
		/// </summary>
		public Bitmap _GetEmptyMask()
		{
			Bitmap _result = ((Bitmap)m_pInstance)._GetEmptyMask();
			return _result;
		}
		
		
		/// <summary>Returns a pointer to internal BitmapData object.</summary>
		/// <value>the pointer to internal BitmapData object.</value>
		public IntPtr InternalBitmapData
		{
			get
			{
				unsafe
				{
					// Wraps the address returned by Bitmap in an IntPtr without copying the
					// structure it points to. The IntPtr is only meaningful while the Bitmap keeps
					// that data alive, and a null pointer comes back as IntPtr.Zero.
					IntPtr _result = new IntPtr(((Bitmap)m_pInstance).InternalBitmapData);
					return _result;
				}
			}
		}
		
		
		/// <summary>
		/// Same pointer-to-IntPtr wrapping as InternalBitmapData, read from the underscore member.
		/// </summary>
		public IntPtr _InternalBitmapData
		{
			get
			{
				unsafe
				{
					IntPtr _result = new IntPtr(((Bitmap)m_pInstance)._InternalBitmapData);
					return _result;
				}
			}
		}
		
		
		/// <summary>
		///	Returns a pointer to internal BitmapData structure that contains bitmap information.
		/// </summary>
		/// <value>the pointer to internal BitmapData structure</value>
		public IntPtr InternalBitmapDataUnsafe
		{
			get
			{
				unsafe
				{
					// Wraps the pointer from InternalBitmapDataUnsafe, with the same lifetime rule
					// as InternalBitmapData.
					IntPtr _result = new IntPtr(((Bitmap)m_pInstance).InternalBitmapDataUnsafe);
					return _result;
				}
			}
		}
		
		
		/// <summary>
		///	Returns a pointer to internal BitmapData structure that contains bitmap information.
		/// </summary>
		/// <value>the pointer to internal BitmapData structure</value>
		public IntPtr _InternalBitmapDataUnsafe
		{
			get
			{
				unsafe
				{
					// Same wrapping again, from the underscore member.
					IntPtr _result = new IntPtr(((Bitmap)m_pInstance)._InternalBitmapDataUnsafe);
					return _result;
				}
			}
		}
		
		
		/// <summary>
		/// These _Raise members let outside code trigger the Bitmap's event-raising code. The proxy
		/// enforces no order between the Saving/Saved, Changing/Changed, Undoing/Undone or
		/// Redoing/Redone calls.
		/// </summary>
		public void _RaiseSavingEvent(IEncoderOptions options)
		{
			((Bitmap)m_pInstance)._RaiseSavingEvent(options);
		}
		
		
		public void _RaiseSavedEvent()
		{
			((Bitmap)m_pInstance)._RaiseSavedEvent();
		}
		
		
		/// <summary>
		/// The BitmapChange value passes through as given to both the changing and changed raisers.
		/// </summary>
		public void _RaiseChangingEvent(BitmapChange change)
		{
			((Bitmap)m_pInstance)._RaiseChangingEvent(change);
		}
		
		
		public void _RaiseChangedEvent(BitmapChange change)
		{
			((Bitmap)m_pInstance)._RaiseChangedEvent(change);
		}
		
		
		/// <summary>
		/// cur and max are forwarded as given; nothing here checks that cur is at most max or that
		/// max is positive.
		/// </summary>
		public void _RaiseProgressEvent(Int32 cur, Int32 max)
		{
			((Bitmap)m_pInstance)._RaiseProgressEvent(cur, max);
		}
		
		
		public void _RaiseUndoingEvent()
		{
			((Bitmap)m_pInstance)._RaiseUndoingEvent();
		}
		
		
		public void _RaiseUndoneEvent()
		{
			((Bitmap)m_pInstance)._RaiseUndoneEvent();
		}
		
		
		public void _RaiseRedoingEvent()
		{
			((Bitmap)m_pInstance)._RaiseRedoingEvent();
		}
		
		
		public void _RaiseRedoneEvent()
		{
			((Bitmap)m_pInstance)._RaiseRedoneEvent();
		}
		
		
		
		/// <summary>
		/// Readable and writable, unlike the public surface, which only offers Abort. The flag
		/// itself lives in the Bitmap.
		/// </summary>
		public System.Boolean _Aborted
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._Aborted;
				return _result;
			}
            [param: MarshalAs(UnmanagedType.U1)]
			set
			{
                ((Bitmap)m_pInstance)._Aborted = (System.Boolean)value;
			}
		}
		
		
		/// <summary>
		/// Uses new without virtual, so unlike Undo and Redo these cannot be overridden in a
		/// subclass.
		/// </summary>
		public new void _Undo(Int32 undoSteps)
		{
			((Bitmap)m_pInstance)._Undo(undoSteps);
		}
		
		
		public new void _Redo(Int32 redoSteps)
		{
			((Bitmap)m_pInstance)._Redo(redoSteps);
		}
		
		
		public System.Boolean _CanRedo
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._CanRedo;
				return _result;
			}
		}
		
		
		public System.Boolean _CanUndo
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{
				System.Boolean _result = ((Bitmap)m_pInstance)._CanUndo;
				return _result;
			}
		}
		
		
		public System.Int32 _UndoStepCount
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance)._UndoStepCount;
				return _result;
			}
		}
		
		
		public System.Int32 _RedoStepCount
		{
			get
			{
				System.Int32 _result = ((Bitmap)m_pInstance)._RedoStepCount;
				return _result;
			}
		}
		
		
		/// <summary>
		/// Also hides by name without virtual, so a subclass cannot override it.
		/// </summary>
		public new void _SaveState()
		{
			((Bitmap)m_pInstance)._SaveState();
		}
		
		
		/// <summary>
		/// Written as explicit get and set methods rather than a property. The getter reads the
		/// public MaxUndoStepCount property, while the setter calls the Bitmap's
		/// set__MaxUndoStepCount, so the pair goes through different members.
		/// </summary>
		public System.Int32 get__MaxUndoStepCount()
		{
			System.Int32 _result = ((Bitmap)m_pInstance).MaxUndoStepCount;
			return _result;
		}
		
		
		public void set__MaxUndoStepCount(System.Int32 maxUndoStepCount)
		{
            ((Bitmap)m_pInstance).set__MaxUndoStepCount((System.Int32)maxUndoStepCount);
		}
		
		
        /// <summary>
        /// The return attribute sits on the method itself here, since there is no property accessor
        /// to carry it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public System.Boolean get__UndoRedoEnabled()
		{
			System.Boolean _result = ((Bitmap)m_pInstance).get__UndoRedoEnabled();
			return _result;
		}
		
		
		/// <summary>
		/// The value is passed through as given. The parameter's one-byte marshalling matches the
		/// getter's return.
		/// </summary>
		public void set__UndoRedoEnabled([MarshalAs(UnmanagedType.U1)] System.Boolean unableUndoRedo)
		{
            ((Bitmap)m_pInstance).set__UndoRedoEnabled((System.Boolean)unableUndoRedo);
		}
		
		
		/// <summary>
		/// Unlike the static PreserveScaleFactor, this takes no source sizes. Only the two refs are
		/// forwarded, and what the Bitmap writes into them reaches the caller.
		/// </summary>
		public void _PreserveScaleFactor([In, Out] ref Int32 width, [In, Out] ref Int32 height)
		{
			((Bitmap)m_pInstance)._PreserveScaleFactor(ref width, ref height);
		}
		
		
		public void _Clear(Color background)
		{
			((Bitmap)m_pInstance)._Clear(background);
		}
		
		
		/// <summary>
		/// The proxy keeps no reference of its own, so a value set here is read back from the
		/// Bitmap on every get.
		/// </summary>
		public Dalrivex.GraphicsMill.Drawing.GdiGraphics _Graphics
		{
			set
			{
				((Bitmap)m_pInstance)._Graphics = (Dalrivex.GraphicsMill.Drawing.GdiGraphics)value;
			}
			get
			{
				Dalrivex.GraphicsMill.Drawing.GdiGraphics _result = ((Bitmap)m_pInstance)._Graphics;
				return _result;
			}
		}
		
		
		
		
		
		/// <summary>
		/// Underscore counterpart of Import; the array is forwarded without checks of its shape.
		/// </summary>
		public void _Import(System.Int32[,,] array)
		{
			((Bitmap)m_pInstance)._Import(array);
		}
		
		
		public System.Int32[,,] _Export()
		{
			System.Int32[,,] _result = ((Bitmap)m_pInstance)._Export();
			return _result;
		}
		
		
		/// <summary>
		/// As with GetPixel, coordinates are forwarded without range checks.
		/// </summary>
		public Color _GetPixel(System.Int32 x, System.Int32 y)
		{
			Color _result = ((Bitmap)m_pInstance)._GetPixel(x, y);
			return _result;
		}
		
		
		public void _SetPixel(System.Int32 x, System.Int32 y, Color color)
		{
			((Bitmap)m_pInstance)._SetPixel(x, y, color);
		}
		
		
	}
}
