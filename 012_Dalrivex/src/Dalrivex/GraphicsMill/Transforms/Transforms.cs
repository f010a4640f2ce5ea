/*
 * Wraps bitmap transforms in two ways. Proxy classes hold a wrapped transform in m_pInstance and
 * forward each call to it after a cast. Partial transform classes expose public properties that
 * take the object's lock, read or write an internal underscore-prefixed counterpart, and release
 * the lock in a finally block. Internal setters reject null colors and channel orders. Measurement
 * properties keep their raw value in float or PointF fields and push it back through the internal
 * setters after the base unit changes. A small enumerator walks a lookup table by position, and
 * each transform offers FinalizeNow to run its finalizer at once.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dalrivex.GraphicsMill.Transforms
{
	/// <summary>
	/// Link demand: each immediate caller of this class must be signed with the strong name whose
	/// public key is given here. The check is made when the caller is linked, not on every call.
	/// Both subclasses below carry the same demand.
	/// </summary>
	[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
	public class BitmapTransformProxy : UnitConverterHandlerProxy
	{
		public BitmapTransformProxy(BitmapTransform @object) : base(@object)
		{
		}

		public PixelFormat[] SupportedPixelFormats
		{
			get
			{
				PixelFormat[] pixelFormatArray = ((BitmapTransform)m_pInstance).SupportedPixelFormats;
				return pixelFormatArray;
			}
		}
		
		/// <summary>
		/// U1 marshals the bool result as a single byte for unmanaged callers. The same attribute
		/// recurs on the other bool members below.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPixelFormatSupported(PixelFormat format)
		{
			bool flag = ((BitmapTransform)m_pInstance).IsPixelFormatSupported(format);
			return flag;
		}

		/// <summary>
		/// The three ApplyTransform overloads forward as they are. Argument types choose the
		/// overload at compile time, so ApplyTransform(bmp) and ApplyTransform(src, dst) reach
		/// different members of the wrapped transform.
		/// </summary>
		public void ApplyTransform(Bitmap bitmap)
		{
			((BitmapTransform)m_pInstance).ApplyTransform(bitmap);
		}

		public void ApplyTransform(BitmapData source, Bitmap destination)
		{
			((BitmapTransform)m_pInstance).ApplyTransform(source, destination);
		}

		public void ApplyTransform(Bitmap source, Bitmap destination)
		{
			((BitmapTransform)m_pInstance).ApplyTransform(source, destination);
		}

		/// <summary>
		/// Raw handle property, read and written straight through. Unlike the public properties of
		/// the transform classes further down, nothing here calls Lock first.
		/// </summary>
		public IntPtr _Transform
		{
			get
			{
				IntPtr intPtr = ((BitmapTransform)m_pInstance)._Transform;
				return intPtr;
			}
			set
			{
				((BitmapTransform)m_pInstance)._Transform = value;
			}
		}

		/// <summary>
		/// The underscore-prefixed forms are forwarded next to the public ones, so callers holding
		/// only the proxy can reach both.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool _IsPixelFormatSupported(PixelFormat format)
		{
			bool flag = ((BitmapTransform)m_pInstance)._IsPixelFormatSupported(format);
			return flag;
		}

		/// <summary>
		/// An ordinary method, not a property accessor, even though it mirrors
		/// SupportedPixelFormats.
		/// </summary>
		public PixelFormat[] get__SupportedPixelFormats()
		{
			PixelFormat[] result = ((BitmapTransform)m_pInstance).get__SupportedPixelFormats();
			return result;
		}

		/// <summary>
		/// Read-only on the proxy; no setter is offered for the source data or the destination
		/// bitmap.
		/// </summary>
		public BitmapData _SourceBitmapData
		{
			get
			{
				BitmapData bitmapData = ((BitmapTransform)m_pInstance)._SourceBitmapData;
				return bitmapData;
			}
		}

		public Bitmap _DestinationBitmap
		{
			get
			{
				Bitmap bitmap = ((BitmapTransform)m_pInstance)._DestinationBitmap;
				return bitmap;
			}
		}
	}

	[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
	public class MaskedBitmapTransformProxy : BitmapTransformProxy
	{
		/// <summary>
		/// The parameter type is BitmapTransform, yet every member of this class casts to
		/// MaskedBitmapTransform. The wrapped object must be a MaskedBitmapTransform, or each call
		/// throws InvalidCastException.
		/// </summary>
		public MaskedBitmapTransformProxy(BitmapTransform @object) : base(@object)
		{
		}

		/// <summary>
		/// Adds a single BitmapData overload; the inherited ApplyTransform overloads stay available
		/// on this proxy.
		/// </summary>
		public void ApplyTransform(BitmapData bitmapData)
		{
			((MaskedBitmapTransform)m_pInstance).ApplyTransform(bitmapData);
		}

		/// <summary>
		/// ApplyMaskTransform mirrors ApplyTransform with a mask inserted after the input.
		/// Three-argument forms take source, mask and destination, and two-argument forms take one
		/// image followed by the mask.
		/// </summary>
		public void ApplyMaskTransform(BitmapData source, Bitmap mask, Bitmap destination)
		{
			((MaskedBitmapTransform)m_pInstance).ApplyMaskTransform(source, mask, destination);
		}

		public void ApplyMaskTransform(BitmapData bitmapData, Bitmap mask)
		{
			((MaskedBitmapTransform)m_pInstance).ApplyMaskTransform(bitmapData, mask);
		}

		public void ApplyMaskTransform(Bitmap source, Bitmap mask, Bitmap destination)
		{
			((MaskedBitmapTransform)m_pInstance).ApplyMaskTransform(source, mask, destination);
		}

		public void ApplyMaskTransform(Bitmap bitmap, Bitmap mask)
		{
			((MaskedBitmapTransform)m_pInstance).ApplyMaskTransform(bitmap, mask);
		}
	}

	[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
	public class PerChannelBitmapTransformProxy : MaskedBitmapTransformProxy
	{
		/// <summary>
		/// The parameter is narrowed to PerChannelBitmapTransform, matching the casts in every
		/// member of this class.
		/// </summary>
		public PerChannelBitmapTransformProxy(PerChannelBitmapTransform @object) : base(@object)
		{
		}

		/// <summary>
		/// Channels, the select and deselect pair and ApplyOnAlpha, in both public and underscore
		/// form, each forward to the same-named member of the wrapped transform.
		/// </summary>
		public bool[] Channels
		{
			get
			{
				bool[] result = ((PerChannelBitmapTransform)m_pInstance).Channels;
				return result;
			}
			set
			{
				((PerChannelBitmapTransform)m_pInstance).Channels = value;
			}
		}

		public void SelectAllChannels()
		{
			((PerChannelBitmapTransform)m_pInstance).SelectAllChannels();
		}

		public void DeselectAllChannels()
		{
			((PerChannelBitmapTransform)m_pInstance).DeselectAllChannels();
		}

		public bool ApplyOnAlpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = ((PerChannelBitmapTransform)m_pInstance).ApplyOnAlpha;
				return result;
			}
			// Marshals the incoming bool as one byte, matching the U1 marshaling on the getter's
			// return.
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				((PerChannelBitmapTransform)m_pInstance).ApplyOnAlpha = value;
			}
		}

		public bool[] _Channels
		{
			get
			{
				bool[] result = ((PerChannelBitmapTransform)m_pInstance)._Channels;
				return result;
			}
			set
			{
				((PerChannelBitmapTransform)m_pInstance)._Channels = value;
			}
		}

		public void _SelectAllChannels()
		{
			((PerChannelBitmapTransform)m_pInstance)._SelectAllChannels();
		}

		public void _DeselectAllChannels()
		{
			((PerChannelBitmapTransform)m_pInstance)._DeselectAllChannels();
		}

		public bool _ApplyOnAlpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = ((PerChannelBitmapTransform)m_pInstance)._ApplyOnAlpha;
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				((PerChannelBitmapTransform)m_pInstance)._ApplyOnAlpha = value;
			}
		}
	}
	/// <summary>
	/// Walks a Lut by position. For a table of Length 3, MoveNext returns true at indexes 0, 1 and
	/// 2, then false when the index reaches 3.
	/// </summary>
	internal class LutEnumerator : IEnumerator
	{
		internal LutEnumerator(Lut lut)
		{
			// Rejecting null here means Current and MoveNext never meet a null table later.
			if (lut == null)
			{
				throw new ArgumentNullException("lut");
			}
			m_pLut = lut;
			// Starting one before the first entry is what makes the first MoveNext land on index
			// 0.
			m_intIndex = -1;
		}

		public virtual object Current
		{
			get
			{
				// Reads the table entry at the current index. The value is meaningful only after
				// MoveNext has returned true.
				object result = m_pLut[m_intIndex];
				return result;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			// The increment comes before the bound test, so past the end each call still raises
			// the index by one and keeps returning false.
			m_intIndex++;
			bool flag = m_intIndex < m_pLut.Length;
			return flag;
		}

		public virtual void Reset()
		{
			// Returns to -1, the same state the constructor leaves, so enumeration can start over.
			m_intIndex = -1;
		}

		private int m_intIndex;

		private Lut m_pLut;
	}

	public sealed partial class Buttonize : MaskedBitmapTransform
	{
		/// <summary>
		/// Adds no cleanup of its own before deferring to the base Dispose.
		/// </summary>
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Each public property here takes the lock, copies the internal value under it, releases
		/// the lock in finally, then returns the copy. Because of finally, Unlock still runs when
		/// an internal setter throws, such as on a null color, so a failed set leaves the lock
		/// free.
		/// </summary>
		public float BorderWidth
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _BorderWidth;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_BorderWidth = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public FadeType FadeType
		{
			get
			{
				Lock();
				FadeType result;
				try
				{
					result = _FadeType;
				}
				finally
				{
					Unlock();
				}
				FadeType fadeType = result;
				return fadeType;
			}
			set
			{
				Lock();
				try
				{
					_FadeType = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Direction Direction
		{
			get
			{
				Lock();
				Direction result;
				try
				{
					result = _Direction;
				}
				finally
				{
					Unlock();
				}
				Direction direction = result;
				return direction;
			}
			set
			{
				Lock();
				try
				{
					_Direction = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public bool HorizontalBorder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Lock();
				bool result;
				try
				{
					result = _HorizontalBorder;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Lock();
				try
				{
					_HorizontalBorder = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public bool VerticalBorder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Lock();
				bool result;
				try
				{
					result = _VerticalBorder;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Lock();
				try
				{
					_VerticalBorder = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color LightColor
		{
			get
			{
				// The null initial value shows that Color is a reference type in this code. The
				// getter returns the stored reference itself, not a new object.
				Color result = null;
				Lock();
				try
				{
					result = _LightColor;
				}
				finally
				{
					Unlock();
				}
				Color lightColor = result;
				return lightColor;
			}
			set
			{
				Lock();
				try
				{
					_LightColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color ShadowColor
		{
			get
			{
				Color result = null;
				Lock();
				try
				{
					result = _ShadowColor;
				}
				finally
				{
					Unlock();
				}
				Color shadowColor = result;
				return shadowColor;
			}
			set
			{
				Lock();
				try
				{
					_ShadowColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// The base unit is set first, and only then is m_fBorderWidth handed back to the
		/// _BorderWidth setter. The width therefore passes through that setter again after the unit
		/// has changed; swapping the two lines would run it before the change.
		/// </summary>
		internal Unit _Unit
		{
			set
			{
				base._Unit = value;
				_BorderWidth = m_fBorderWidth;
			}
		}

		internal float _BorderWidth
		{
			get
			{
				// Returns the raw stored field with no conversion in this getter.
				float fBorderWidth = m_fBorderWidth;
				return fBorderWidth;
			}
		}

		internal Color _LightColor
		{
			get
			{
				Color lightColor = m_pLightColor;
				return lightColor;
			}
			set
			{
				// Null is rejected before the assignment, so m_pLightColor keeps its previous
				// value when the set fails.
				if (value == null)
				{
					throw new ArgumentNullException("lightColor");
				}
				m_pLightColor = value;
			}
		}

		internal Color _ShadowColor
		{
			get
			{
				Color shadowColor = m_pShadowColor;
				return shadowColor;
			}
			set
			{
				// Same null guard as the light color; the old shadow color survives a rejected
				// set.
				if (value == null)
				{
					throw new ArgumentNullException("shadowColor");
				}
				m_pShadowColor = value;
			}
		}

		/// <summary>
		/// Suppresses the pending finalizer first, then runs Finalize at once. The finalizer's work
		/// happens here instead of again later from the garbage collector.
		/// </summary>
		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Raw border width as last assigned, re-sent to its setter whenever the unit changes.
		/// </summary>
		private float m_fBorderWidth;
	}

	public sealed partial class MaximumFilter : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Radius is an int here, so only whole values can be stored. Access follows the same lock,
		/// copy, unlock pattern as Buttonize.
		/// </summary>
		public int Radius
		{
			get
			{
				Lock();
				int result;
				try
				{
					result = _Radius;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Radius = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Same eager finalization as Buttonize: suppress first, then run.
		/// </summary>
		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}
	}

	public sealed partial class MedianFilter : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Integer radius behind the shared lock pattern.
		/// </summary>
		public int Radius
		{
			get
			{
				Lock();
				int result;
				try
				{
					result = _Radius;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Radius = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}
	}

	public sealed partial class MinimumFilter : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Integer radius behind the shared lock pattern, as in the other two filters.
		/// </summary>
		public int Radius
		{
			get
			{
				Lock();
				int result;
				try
				{
					result = _Radius;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Radius = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}
	}

	public sealed partial class PageCurl : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public float Width
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Width;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Width = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public float Height
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Height;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Height = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Corner reuses the Direction type; its value is passed to the internal setter unchanged.
		/// </summary>
		public Direction Corner
		{
			get
			{
				Lock();
				Direction result;
				try
				{
					result = _Corner;
				}
				finally
				{
					Unlock();
				}
				Direction corner = result;
				return corner;
			}
			set
			{
				Lock();
				try
				{
					_Corner = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Orientation Orientation
		{
			get
			{
				Lock();
				Orientation result;
				try
				{
					result = _Orientation;
				}
				finally
				{
					Unlock();
				}
				Orientation orientation = result;
				return orientation;
			}
			set
			{
				Lock();
				try
				{
					_Orientation = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color BackgroundColor
		{
			get
			{
				Color result = null;
				Lock();
				try
				{
					result = _BackgroundColor;
				}
				finally
				{
					Unlock();
				}
				Color backgroundColor = result;
				return backgroundColor;
			}
			set
			{
				Lock();
				try
				{
					_BackgroundColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color CurlColor
		{
			get
			{
				Color result = null;
				Lock();
				try
				{
					result = _CurlColor;
				}
				finally
				{
					Unlock();
				}
				Color curlColor = result;
				return curlColor;
			}
			set
			{
				Lock();
				try
				{
					_CurlColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// After the base unit changes, both stored sizes go back through their setters, width
		/// first. With m_fWidth 10 and m_fHeight 20, _Width receives 10 and then _Height receives
		/// 20.
		/// </summary>
		internal Unit _Unit
		{
			set
			{
				base._Unit = value;
				_Width = m_fWidth;
				_Height = m_fHeight;
			}
		}

		internal float _Width
		{
			get
			{
				float fWidth = m_fWidth;
				return fWidth;
			}
		}

		internal float _Height
		{
			get
			{
				float fHeight = m_fHeight;
				return fHeight;
			}
		}

		internal Color _BackgroundColor
		{
			get
			{
				Color backgroundColor = m_pBackgroundColor;
				return backgroundColor;
			}
			set
			{
				// Null is refused, so m_pBackgroundColor keeps its prior value and the lock is
				// still released by the public setter's finally.
				if (value == null)
				{
					throw new ArgumentNullException("backgroundColor");
				}
				m_pBackgroundColor = value;
			}
		}

		internal Color _CurlColor
		{
			get
			{
				Color curlColor = m_pCurlColor;
				return curlColor;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("curlColor");
				}
				m_pCurlColor = value;
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Raw width and height as last assigned, kept so _Unit can replay them.
		/// </summary>
		private float m_fWidth;

		private float m_fHeight;
	}

	/// <summary>
	/// Only the null reference is checked on set; the array's length and contents are stored
	/// exactly as given.
	/// </summary>
	public sealed class SwapChannels : MaskedBitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public int[] ChannelsOrder
		{
			get
			{
				// The array reference comes back unchanged. Element edits made by a caller
				// therefore reach the transform without passing through the lock or the setter.
				int[] result = null;
				Lock();
				try
				{
					result = _ChannelsOrder;
				}
				finally
				{
					Unlock();
				}
				int[] channelsOrder = result;
				return channelsOrder;
			}
			set
			{
				Lock();
				try
				{
					_ChannelsOrder = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		internal int[] _ChannelsOrder
		{
			get
			{
				int[] channelsOrder = m_pChannelsOrder;
				return channelsOrder;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("channels");
				}
				m_pChannelsOrder = value;
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Holds the caller's own array reference, not a copy made here.
		/// </summary>
		private int[] m_pChannelsOrder;
	}

	public sealed partial class Swirl : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public PointF Center
		{
			get
			{
				// default(PointF) is (0, 0) and is always overwritten by the locked read before
				// the return.
				PointF result = default(PointF);
				Lock();
				try
				{
					result = _Center;
				}
				finally
				{
					Unlock();
				}
				PointF center = result;
				return center;
			}
			set
			{
				Lock();
				try
				{
					_Center = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// ScaleFactor is a plain float with no conversion in this class.
		/// </summary>
		public float ScaleFactor
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _ScaleFactor;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_ScaleFactor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color BackgroundColor
		{
			get
			{
				Color result = null;
				Lock();
				try
				{
					result = _BackgroundColor;
				}
				finally
				{
					Unlock();
				}
				Color backgroundColor = result;
				return backgroundColor;
			}
			set
			{
				Lock();
				try
				{
					_BackgroundColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public InterpolationMode InterpolationMode
		{
			get
			{
				Lock();
				InterpolationMode result;
				try
				{
					result = _InterpolationMode;
				}
				finally
				{
					Unlock();
				}
				InterpolationMode interpolationMode = result;
				return interpolationMode;
			}
			set
			{
				Lock();
				try
				{
					_InterpolationMode = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Only the center is replayed through its setter after the unit changes; ScaleFactor is
		/// not part of this setter.
		/// </summary>
		internal Unit _Unit
		{
			set
			{
				base._Unit = value;
				_Center = m_objCenter;
			}
		}

		internal PointF _Center
		{
			get
			{
				PointF objCenter = m_objCenter;
				return objCenter;
			}
		}

		internal Color _BackgroundColor
		{
			get
			{
				Color backgroundColor = m_pBackgroundColor;
				return backgroundColor;
			}
			set
			{
				// A null background is refused before the field changes.
				if (value == null)
				{
					throw new ArgumentNullException("background");
				}
				m_pBackgroundColor = value;
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Raw center as last assigned, replayed by _Unit.
		/// </summary>
		private PointF m_objCenter;
	}

	public sealed partial class Waddle : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public Direction Direction
		{
			get
			{
				Lock();
				Direction result;
				try
				{
					result = _Direction;
				}
				finally
				{
					Unlock();
				}
				Direction direction = result;
				return direction;
			}
			set
			{
				Lock();
				try
				{
					_Direction = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public float Radius
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Radius;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Radius = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// The radius is replayed through its setter after the base unit is set, in the same order
		/// as the other transforms.
		/// </summary>
		internal Unit _Unit
		{
			set
			{
				base._Unit = value;
				_Radius = m_fRadius;
			}
		}

		internal float _Radius
		{
			get
			{
				float fRadius = m_fRadius;
				return fRadius;
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Raw radius kept for replay on a unit change.
		/// </summary>
		private float m_fRadius;
	}

	public sealed partial class WaterDrop : BitmapTransform
	{
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public PointF Center
		{
			get
			{
				PointF result = default(PointF);
				Lock();
				try
				{
					result = _Center;
				}
				finally
				{
					Unlock();
				}
				PointF center = result;
				return center;
			}
			set
			{
				Lock();
				try
				{
					_Center = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public float Radius
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Radius;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Radius = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public float Amplitude
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Amplitude;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Amplitude = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public float Wavelength
		{
			get
			{
				Lock();
				float result;
				try
				{
					result = _Wavelength;
				}
				finally
				{
					Unlock();
				}
				return result;
			}
			set
			{
				Lock();
				try
				{
					_Wavelength = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public Color BackgroundColor
		{
			get
			{
				Color result = null;
				Lock();
				try
				{
					result = _BackgroundColor;
				}
				finally
				{
					Unlock();
				}
				Color backgroundColor = result;
				return backgroundColor;
			}
			set
			{
				Lock();
				try
				{
					_BackgroundColor = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		public InterpolationMode InterpolationMode
		{
			get
			{
				Lock();
				InterpolationMode result;
				try
				{
					result = _InterpolationMode;
				}
				finally
				{
					Unlock();
				}
				InterpolationMode interpolationMode = result;
				return interpolationMode;
			}
			set
			{
				Lock();
				try
				{
					_InterpolationMode = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Replays four stored values in order: center, radius, amplitude, wavelength. A Radius of
		/// 5 stays 5 in m_fRadius and is handed to the _Radius setter again under the new unit.
		/// </summary>
		internal Unit _Unit
		{
			set
			{
				base._Unit = value;
				_Center = m_objCenter;
				_Radius = m_fRadius;
				_Amplitude = m_fAmplitude;
				_Wavelength = m_fWavelength;
			}
		}

		internal PointF _Center
		{
			get
			{
				PointF objCenter = m_objCenter;
				return objCenter;
			}
		}

		internal float _Radius
		{
			get
			{
				float fRadius = m_fRadius;
				return fRadius;
			}
		}

		internal float _Amplitude
		{
			get
			{
				float fAmplitude = m_fAmplitude;
				return fAmplitude;
			}
		}

		internal float _Wavelength
		{
			get
			{
				float fWavelength = m_fWavelength;
				return fWavelength;
			}
		}

		internal Color _BackgroundColor
		{
			get
			{
				Color backgroundColor = m_pBackgroundColor;
				return backgroundColor;
			}
			set
			{
				// Null is rejected, so m_pBackgroundColor is left as it was.
				if (value == null)
				{
					throw new ArgumentNullException("backgroundColor");
				}
				m_pBackgroundColor = value;
			}
		}

		public void FinalizeNow()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}

		/// <summary>
		/// Raw values as last assigned; _Unit reads all four of these fields.
		/// </summary>
		private PointF m_objCenter;

		private float m_fRadius;

		private float m_fAmplitude;

		private float m_fWavelength;
	}
}
