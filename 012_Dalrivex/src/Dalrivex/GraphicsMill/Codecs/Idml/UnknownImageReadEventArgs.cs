using System;
using System.IO;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    /// <summary>
    /// Passed to UnknownImageRead handlers. A handler sets GraphicsContainer to supply an image
    /// that the reader could not decode itself.
    /// </summary>
    public class UnknownImageReadEventArgs : EventArgs
    {
        /// <summary>
        /// The file name may be null when native code gives none.
        /// </summary>
        String _fileName;
        /// <summary>
        /// Stream may be null. When present it is disposed as soon as the handlers return, so
        /// handlers must not keep it.
        /// </summary>
        Stream _stream;
        GraphicsContainer _graphicsContainer;

        internal UnknownImageReadEventArgs(String fileName, Stream stream)
        {
            _fileName = fileName;
            _stream = stream;
        }

        /// <summary>
        /// Gets stream of the embedded image.
        /// </summary>
        /// <value>
        /// A <see cref="Stream"/> object representing stream of the embedded image.
        /// </value>
        public Stream Stream
        {
            get
            {
                return _stream;
            }
        }

        /// <summary>
        /// Gets path to the image file.
        /// </summary>
        /// <value>
        /// A System.String that contains path to resolved image's file.
        /// </value>
        public String FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Gets or sets <see cref="GraphicsContainer"/> instance that denotes
        /// the resolved image.
        /// </summary>
        /// <value>
        /// <see cref="GraphicsContainer"/> instance that denotes resolved image's
        /// contents.
        /// </value>
        public GraphicsContainer GraphicsContainer
        {
            get
            {
                return _graphicsContainer;
            }
            set
            {
                _graphicsContainer = value;
            }
        }
    }
}
