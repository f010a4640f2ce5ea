/*
 * Wraps a natively allocated custom decoder in an ImageReader and releases it on disposal. Both
 * dispose paths run DisposeUnmanaged, directly or through DisposeManaged. In both paths the base
 * Dispose call sits in a finally block, so base cleanup runs even if freeing the native decoder
 * throws.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Provides an image reader for decoders implemented using <see cref="IImageReader">IImageReader</see> interface.
	/// </summary>
	public sealed partial class CustomImageReader : ImageReader
	{
		internal unsafe CustomImageReader(NativeLoadStripeDelegate loadStripeDelegate, NativeImageParamsDelegate imageParamsDelegate, ImagingFramework.BottomTopOrder bottomTopOrder, bool useSeekDelegate):
			base(CreateInstance(loadStripeDelegate, imageParamsDelegate, bottomTopOrder, useSeekDelegate))
		{

		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeManaged();
				}
				finally
				{
					// Passing true on this path and false on the other keeps the base class on the
					// same disposal path as this override.
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					this.DisposeUnmanaged();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}

		private void DisposeManaged()
		{
			this.DisposeUnmanaged();
			GC.KeepAlive(this);
		}

		private unsafe void DisposeUnmanaged()
		{
			NativeLayouts.NativeImageDecoder* pInternalImageDecoder = _pInternalImageDecoder;
			// The null check, together with clearing the pointer afterwards, makes a repeated
			// dispose a no-op. The custom decoder state is freed before the decoder object itself
			// is deleted.
			if (pInternalImageDecoder != null)
			{
				NativeLayouts.NativeImageDecoder* _p = pInternalImageDecoder;
				ImagingHelper.FreeCustomDecoder(_p);
				ImagingHelper.delete_NativeImageDecoder((void*)_p);
				_pInternalImageDecoder = null;
			}
			if (_loadStripeDelegate != null)
			{
				_loadStripeDelegate = null;
			}
			if (_imageParamsDelegate != null)
			{
				_imageParamsDelegate = null;
			}
		}

		/// <summary>
		/// Returns an <see cref="IImageReader">IImageReader</see> object.
		/// </summary>
		public IImageReader InternalImageReader
		{
			get
			{
				return this._piImageReader;
			}
		}

		private NativeLoadStripeDelegate _loadStripeDelegate;

		private NativeImageParamsDelegate _imageParamsDelegate;

		private unsafe NativeLayouts.NativeImageDecoder* _pInternalImageDecoder;

		private IImageReader _piImageReader;
	}
}
