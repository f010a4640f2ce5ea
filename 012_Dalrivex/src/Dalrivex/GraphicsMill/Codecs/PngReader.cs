/*
 * Reads PNG images through a native decoder. Each PngReader constructor allocates a native
 * PngDecoder and constructs it with the current AppDomain id. It then attaches the decoder to the
 * base reader from a stream or a file name, and only afterwards builds a FrameCollection of
 * PngFrame over the reader. The two-argument constructors pass skipCrcCheck through, while the
 * one-argument constructors pass false. PngFrame reads its interlace flag from the native frame
 * behind its handle.
 */
using System;
using System.Drawing;
using System.IO;

using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PngFrame : Frame
	{
		/// <summary>
		/// Gets a flag that shows whether current <see cref="Frame">Frame</see> is interlaced.
		/// </summary>
		public unsafe bool IsInterlaced 
		{
			get
			{
				bool result;
				unsafe
				{
					// The handle is unwrapped to the native frame, which is cast to the PNG frame
					// type, so this getter relies on the frame having been produced by a
					// PngDecoder.
					ImagingFramework.PngFrame* pIfwFrame = (ImagingFramework.PngFrame*)WrappersHelper.NativeFrameHandle_GetFrame((NativeLayouts.NativeFrameHandle*)this._pIfwFrame.get());
					result = WrappersHelper.PngFrame_GetIsInterlaced(pIfwFrame);
				}
				// Keeps this frame, and with it the handle just read, from being collected until
				// the native call has returned.
				GC.KeepAlive(this);
				return result;
			}
		}
	}

    /// <summary>
    /// PngReader class provides the functionality for reading Png images:
    /// </summary>
    /// <remarks> 
    /// Portable Network Graphics(Png) is a popular bitmap format that allows high compression ratios while keeping all original pixel data.
    /// </remarks>
    public sealed class PngReader : ImageReader
    {
        /// <summary>
        /// The skipCrcCheck value is handed unchanged to the native decoder constructor.
        /// </summary>
        public unsafe PngReader(Stream stream, bool skipCrcCheck)
            : base("PngReader")
        {
            try
            {
                ImagingFramework.PngDecoder* _p = WrappersHelper.new_PngDecoder();
                ImagingFramework.PngDecoder* _p2 = null;
                bool constructed = false;
                try
                {
                    // If the raw allocation returns null, the constructor call is skipped and _p2
                    // stays null when it reaches SetupInternalDecoder.
                    if (_p != null)
                    {
                        int id = AppDomain.CurrentDomain.Id;
                        _p2 = WrappersHelper.PngDecoder_PngDecoder(_p, skipCrcCheck, new ImagingFramework.ContextId((uint)id));
                    }
                    // This line is reached only if the native constructor did not throw. Otherwise
                    // the flag stays false and the finally block frees the raw allocation.
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        ImagingHelper.delete_PngDecoder((void*)_p);
                    }
                }
                // The decoder must be attached before the frame collection is created over this
                // reader.
                this.SetupInternalDecoder((ImagingFramework.ImageDecoder*)_p2, stream);
                this._frames = new FrameCollection<PngFrame>(this);
            }
            catch
            {
                // On any failure, including a failure from SetupInternalDecoder or the collection,
                // the partly built reader is disposed before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Same steps as the stream overload, but the decoder is attached from a file name.
        /// </summary>
        public unsafe PngReader(String fileName, bool skipCrcCheck) : base("PngReader")
        {
            try
            {
                ImagingFramework.PngDecoder* _p = WrappersHelper.new_PngDecoder();
                ImagingFramework.PngDecoder* _p2 = null;
                bool constructed = false;
                try
                {
                    if (_p != null)
                    {
                        int id = AppDomain.CurrentDomain.Id;
                        _p2 = WrappersHelper.PngDecoder_PngDecoder(_p, skipCrcCheck, new ImagingFramework.ContextId((uint)id));
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        ImagingHelper.delete_PngDecoder((void*)_p);
                    }
                }
                this.SetupInternalDecoder((ImagingFramework.ImageDecoder*)_p2, fileName);
                this._frames = new FrameCollection<PngFrame>(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Same steps as the two-argument stream constructor with skipCrcCheck fixed to false.
        /// </summary>
        public unsafe PngReader(Stream stream): base("PngReader")
        {
            try
            {
                ImagingFramework.PngDecoder* _p = WrappersHelper.new_PngDecoder();
                ImagingFramework.PngDecoder* _p2 = null;
                bool constructed = false;
                try
                {
                    if (_p != null)
                    {
                        int id = AppDomain.CurrentDomain.Id;
                        _p2 = WrappersHelper.PngDecoder_PngDecoder(_p, false, new ImagingFramework.ContextId((uint)id));
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        ImagingHelper.delete_PngDecoder((void*)_p);
                    }
                }
                this.SetupInternalDecoder((ImagingFramework.ImageDecoder*)_p2, stream);
                this._frames = new FrameCollection<PngFrame>(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Same steps as the two-argument file-name constructor with skipCrcCheck fixed to false.
        /// </summary>
        public unsafe PngReader(String fileName): base("PngReader")
        {
            try
            {
                ImagingFramework.PngDecoder* _p = WrappersHelper.new_PngDecoder();
                ImagingFramework.PngDecoder* _p2 = null;
                bool constructed = false;
                try
                {
                    if (_p != null)
                    {
                        int id = AppDomain.CurrentDomain.Id;
                        _p2 = WrappersHelper.PngDecoder_PngDecoder(_p, false, new ImagingFramework.ContextId((uint)id));
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        ImagingHelper.delete_PngDecoder((void*)_p);
                    }
                }
                this.SetupInternalDecoder((ImagingFramework.ImageDecoder*)_p2, fileName);
                this._frames = new FrameCollection<PngFrame>(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public FrameCollection<PngFrame> Frames
        {
            get
            {
                // Every constructor in this class assigns a FrameCollection of PngFrame to
                // _frames, so this cast matches what was stored.
                return (FrameCollection<PngFrame>)this._frames;
            }
        }
    }
}
