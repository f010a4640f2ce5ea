using System;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    public partial class CodecRegistry
    {
        /// <summary>Creates a reader for the stream: the custom callback first, then the format recognized from the data.</summary>
        public ImageReader TryCreateReader(Stream stream)
        {
            if (_customReaderCreateCallback != null)
            {
                CustomImageReader custom = _customReaderCreateCallback(stream);
                if (custom != null)
                    return custom;
            }
            return CodecsRegistry.CreateReader(CodecsRegistry.RecognizeFormat(stream), stream);
        }
    }
}
