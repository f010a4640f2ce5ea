using System;
using System.IO;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Provides functionality for reading BMP files.
	/// </summary>
	public sealed class BmpReader : ImageReader
	{
		/// <summary>
		/// This constructor builds the decoder with no source attached, unlike the public overloads
		/// that bind a stream or file name.
		/// </summary>
		internal unsafe BmpReader(): base("BmpReader")
		{
			try
			{
				// The native decoder is allocated first and constructed in place after, so the
				// allocation can be freed on its own if construction throws.
				ImagingFramework.BmpDecoder* pAllocated = WrappersHelper.new_BmpDecoder();
				ImagingFramework.BmpDecoder* pDecoder = null;
				bool constructed = false;
				try
				{
					if (pAllocated != null)
					{
						// The current AppDomain id becomes the decoder's context id, so each
						// AppDomain gets its own context.
						int id = AppDomain.CurrentDomain.Id;
						pDecoder = WrappersHelper.BmpDecoder_BmpDecoder(pAllocated, new ImagingFramework.ContextId((uint)id));
					}
					// Set only after construction returns, so the finally block frees the raw
					// allocation just when construction threw.
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						// If construction threw, nothing else holds the raw allocation and it is
						// released here.
						ImagingHelper.delete_BmpDecoder((void*)pAllocated);
					}
				}

				// When allocation returned null, pDecoder stays null and is passed on as null.
				SetupInternalDecoder((ImagingFramework.ImageDecoder*)pDecoder);
				_frames = new FrameCollectionBase(this);
			}
			catch
			{
				// Any failure after the decoder exists releases the base reader's resources before
				// the exception is rethrown.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Allows to read BMP image file from stream. 
		/// </summary>
		/// <param name="stream">Stream that contains BMP image file. </param>
		/// <exception cref="ArgumentNullException"><paramref name="stream" /> is null. </exception>
		public unsafe BmpReader(Stream stream): base("BmpReader")
		{
			try
			{
				ImagingFramework.BmpDecoder* pAllocated = WrappersHelper.new_BmpDecoder();
				ImagingFramework.BmpDecoder* pDecoder = null;
				bool constructed = false;
				try
				{
					if (pAllocated != null)
					{
						int id = AppDomain.CurrentDomain.Id;
						pDecoder = WrappersHelper.BmpDecoder_BmpDecoder(pAllocated, new ImagingFramework.ContextId((uint)id));
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						ImagingHelper.delete_BmpDecoder((void*)pAllocated);
					}
				}

				SetupInternalDecoder((ImagingFramework.ImageDecoder*)pDecoder, stream);
				_frames = new FrameCollectionBase(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Allows to read BMP image file from file. 
		/// </summary>
		/// <param name="fileName">Name of the file that contains BMP image file. </param>
		/// <exception cref="ArgumentNullException"><paramref name="fileName" /> is null. </exception>
		public unsafe BmpReader(String fileName): base("BmpReader")
		{
			try
			{
				ImagingFramework.BmpDecoder* pAllocated = WrappersHelper.new_BmpDecoder();
				ImagingFramework.BmpDecoder* pDecoder = null;
				bool constructed = false;
				try
				{
					if (pAllocated != null)
					{
						int id = AppDomain.CurrentDomain.Id;
						pDecoder = WrappersHelper.BmpDecoder_BmpDecoder(pAllocated, new ImagingFramework.ContextId((uint)id));
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						ImagingHelper.delete_BmpDecoder((void*)pAllocated);
					}
				}

				SetupInternalDecoder((ImagingFramework.ImageDecoder*)pDecoder, fileName);
				_frames = new FrameCollectionBase(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
	}
}
