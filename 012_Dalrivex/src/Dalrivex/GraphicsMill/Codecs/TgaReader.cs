using System;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Reads a Tga image from a stream or a file and stores it in the memory.
    /// Besides, this class provides access to the image properties.
    /// </summary>
    public sealed class TgaReader : ImageReader
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Dalrivex.GraphicsMill.Codecs.TgaReader">TgaReader</see>
        /// class with the specified
        /// <see cref="System.IO.Stream">Stream</see> instance
        /// that will be used to decode image.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="System.IO.Stream">Stream</see> instance
        /// that will be decoded.
        /// </param>
        public TgaReader(Stream stream) : base("TgaReader")
        {
            // A throw from setup or frame creation disposes the partly built reader, then
            // rethrows, since no instance reaches the caller.
            try
            {
                unsafe
                {
                    // If the derived class was NOT unserialized
                    IntPtr* m = (IntPtr*) (_internalInterface);
                    // A native decoder is made only when no internal interface exists yet.
                    // Otherwise only the frame collection is built.
                    if (m == null)
                    {
                        // Starts null so the catch has a defined value to pass if
                        // TgaDecoder_create throws.
                        ImagingFramework.TgaDecoder* decoder = (ImagingFramework.TgaDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.TgaDecoder_create();
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32) AppDomain.CurrentDomain.Id);
                            // The pointer returned here replaces the created one. If this call
                            // throws, the catch deletes the created decoder.
                            decoder = ImagingHelper.TgaDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.TgaDecoder_delete(decoder);

                            throw;
                        }

                        // This call is left outside the inner try. After this hand-off, cleanup on
                        // failure comes from Dispose(true), not TgaDecoder_delete.
                        SetupInternalDecoder((ImagingFramework.ImageDecoder*)decoder, stream);
                    }

                    _frames = new FrameCollectionBase(this);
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
        /// <see cref="Dalrivex.GraphicsMill.Codecs.TgaReader">TgaReader</see>
        /// class with the specified string, which
        /// contains the name of the file to read data from.
        /// </summary>
        /// <param name="fileName">
        /// A string that contains the name of the file to read from.
        /// </param>
        public TgaReader(string fileName) : base("TgaReader")
        {
            try
            {
                unsafe
                {
                    // If the derived class was NOT unserialized
                    IntPtr* m = (IntPtr*) (_internalInterface);
                    if (m == null)
                    {
                        ImagingFramework.TgaDecoder* decoder = (ImagingFramework.TgaDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.TgaDecoder_create();
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32) AppDomain.CurrentDomain.Id);
                            decoder = ImagingHelper.TgaDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.TgaDecoder_delete(decoder);

                            throw;
                        }

                        // Mirrors the stream path, except SetupInternalDecoder gets the file name
                        // instead of a stream.
                        SetupInternalDecoder((ImagingFramework.ImageDecoder*)decoder, fileName);
                    }

                    _frames = new FrameCollectionBase(this);
                }
            }
            catch
            {
                Dispose(true);

                throw;
            }
        }
    }
}
