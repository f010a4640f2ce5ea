using System;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Reads a WebP image from a stream or a file and stores it in the memory.
    /// Besides, this class provides access to the image properties.
    /// </summary>
    public sealed partial class WebPReader : ImageReader
    {
        /// <summary>
        /// Cached image properties. They keep these defaults until InitParams runs, so
        /// PlaybackCount can return 0 and BackgroundColor null if nothing assigns them.
        /// </summary>
        private int _width = 0;
        private int _heigth = 0;
        private int _playbackCount = 0;
        private Color _pBackgroundColor = null;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Dalrivex.GraphicsMill.Codecs.WebPReader">
        /// WebPReader
        /// </see>
        /// class with the specified
        /// <see cref="System.IO.Stream">Stream</see> instance
        /// that will be used to decode image.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="System.IO.Stream">Stream</see> instance
        /// that will be decoded.
        /// </param>
        public WebPReader(Stream stream) : base("WebPReader")
        {
            // A failure anywhere below, including in InitParams, disposes the reader before
            // rethrowing, since the caller never receives it.
            try
            {
                unsafe
                {
                    // Creates a native decoder only when the internal interface is not already
                    // set. The frame collection and parameters are set up either way.
                    IntPtr* m = (IntPtr*)(_internalInterface);
                    if (m == null)
                    {
                        // Null at first so the catch has a defined pointer if creation throws. If
                        // initialize throws, the created decoder is the one deleted.
                        ImagingFramework.WebPDecoder* decoder = (ImagingFramework.WebPDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.WebPDecoder_create();
                            // AppDomain.Id is an int. The cast keeps its bits as the unsigned id
                            // for this app domain's context.
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32)AppDomain.CurrentDomain.Id);
                            decoder = ImagingHelper.WebPDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.WebPDecoder_delete(decoder);

                            throw;
                        }

                        // This call sits outside the inner try, so a later failure is cleaned up
                        // by Dispose(true), not by WebPDecoder_delete.
                        SetupInternalDecoder((ImagingFramework.ImageDecoder*)decoder, stream);
                    }

                    _frames = new FrameCollection<WebPFrame>(this);
                    // Runs last, after the decoder and the frame collection exist.
                    InitParams();
                }
            }
            catch
            {
                Dispose(true);

                throw;
            }
        }
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Dalrivex.GraphicsMill.Codecs.WebPReader">
        /// WebPReader
        /// </see>
        /// class with the specified string, which
        /// contains the name of the file to read data from.
        /// </summary>
        /// <param name="fileName">
        /// A string that contains the name of the file to read from.
        /// </param>
        public WebPReader(string fileName) : base("WebPReader")
        {
            try
            {
                unsafe
                {
                    // If the derived class was NOT unserialized
                    IntPtr* m = (IntPtr*)(_internalInterface);
                    if (m == null)
                    {
                        ImagingFramework.WebPDecoder* decoder = (ImagingFramework.WebPDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.WebPDecoder_create();
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32)AppDomain.CurrentDomain.Id);
                            decoder = ImagingHelper.WebPDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.WebPDecoder_delete(decoder);

                            throw;
                        }

                        SetupInternalDecoder((ImagingFramework.ImageDecoder*)decoder, fileName);
                    }

                    // This must stay a FrameCollection<WebPFrame>. The Frames getter casts _frames
                    // to that type and would throw InvalidCastException otherwise.
                    _frames = new FrameCollection<WebPFrame>(this);
                    InitParams();
                }
            }
            catch
            {
                Dispose(true);

                throw;
            }
        }

        /// <summary>Gets the collection of image frames.</summary>
        /// <value>
        /// A read-only <see cref="FrameCollection{T}">FrameCollection</see> instance that represents
        /// a collection of <see cref="WebPFrame">WebPFrame</see> instances. </value>
        public new FrameCollection<WebPFrame> Frames
        {
            get { return (FrameCollection<WebPFrame>)_frames; }
        }

        #region Getting Properties
        /// <summary>Gets the height of the first frame in pixels.</summary>
        /// <value> An integer that represents the image height in pixels. </value>
        public override int Height
        {
            // Returns the cached value, not a fresh query of the decoder.
            get { return _heigth; }
        }

        /// <summary>Gets the width of the first frame in pixels.</summary>
        /// <value> An integer that represents the image width in pixels. </value>
        public override int Width
        {
            get { return _width; }
        }
        /// <summary>Animation param.</summary>
        /// <value>Animation playback count.</value>
        public int PlaybackCount
        {
            get { return _playbackCount; }
        }
        /// <summary>Animation param.</summary>
        /// <value> Background color. </value>
        public Color BackgroundColor
        {
            get { return _pBackgroundColor; }
        }
        #endregion
    }
}
