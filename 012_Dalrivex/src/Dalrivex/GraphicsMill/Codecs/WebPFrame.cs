using System;


namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Exposes the content format of a single WebP frame, read from the native frame object this
    /// instance wraps.
    /// </summary>
    public sealed class WebPFrame : Frame
    {
        /// <summary>
        /// Gets the frame's content format.
        /// </summary>
        /// <value>
        /// The frame's content format.
        /// </value>
        public unsafe WebPFrameFormat FrameFormat
        {
            get
            {
                ImagingFramework.WebPFormat result = NativeMethods.WebPFrameGetFormat(this._pIfwFrame);
                // Keeps this frame reachable until the native call returns, so a finalizer cannot
                // release the native frame while it is being read.
                GC.KeepAlive(this);

                return (WebPFrameFormat)result;
            }
        }
    }
}
