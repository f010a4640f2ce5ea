using System;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>Reads an EPS image from a stream and provides access to its properties.</summary>
    public sealed class EpsReader: ImageReader
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Dalrivex.GraphicsMill.Codecs.EpsReader">EpsReader</see>
        /// class with the specified
        /// <see cref="System.IO.Stream">Stream</see> instance
        /// that will be used to decode image.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="System.IO.Stream">Stream</see> instance
        /// that will be decoded.
        /// </param>
        public EpsReader(Stream stream) : base("EpsReader")
        {
            // Any failure below is caught so the partly built reader is disposed before
            // rethrowing, because the caller never gets an instance to dispose.
            try
            {
                unsafe
                {
                    // If the derived class was NOT unserialized
                    IntPtr* m = (IntPtr*) (_internalInterface);
                    // A native decoder is built only when the internal interface is not already
                    // set. The frame collection is created either way.
                    if (m == null)
                    {
                        // Starts null so the catch has a defined pointer to pass if
                        // EpsDecoder_create throws.
                        ImagingFramework.EpsDecoder* decoder = (ImagingFramework.EpsDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.EpsDecoder_create();
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32) AppDomain.CurrentDomain.Id);
                            // Keep the returned pointer. If this call throws, decoder still holds
                            // the created one and the catch deletes it.
                            decoder = ImagingHelper.EpsDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.EpsDecoder_delete(decoder);

                            throw;
                        }

                        // This call sits outside the inner try, so nothing deletes the decoder
                        // here. A failure from now on is left to Dispose(true).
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
        /// <see cref="Dalrivex.GraphicsMill.Codecs.EpsReader">EpsReader</see>
        /// class with the specified string, which
        /// contains the name of the file to read data from.
        /// </summary>
        /// <param name="fileName">
        /// A string that contains the name of the file to read from.
        /// </param>
        public EpsReader(string fileName) : base("EpsReader")
        {
            try
            {
                unsafe
                {
                    // If the derived class was NOT unserialized
                    IntPtr* m = (IntPtr*) (_internalInterface);
                    // Same decoder setup as the stream constructor, except the decoder reads from
                    // the named file.
                    if (m == null)
                    {
                        ImagingFramework.EpsDecoder* decoder = (ImagingFramework.EpsDecoder*)0;
                        try
                        {
                            decoder = ImagingHelper.EpsDecoder_create();
                            ImagingFramework.ContextId contextId = ImagingHelper.Core_createContextId((UInt32) AppDomain.CurrentDomain.Id);
                            decoder = ImagingHelper.EpsDecoder_initialize(decoder, contextId);
                        }
                        catch
                        {
                            ImagingHelper.EpsDecoder_delete(decoder);

                            throw;
                        }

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
