using System;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class PdfFrame
    {
        /// <summary>Reads the page boxes, the rotation and the user unit of the page from the decoder.</summary>
        private void GetBoxesAndRotation()
        {
            ValidateState();
            // The page is decoded by the engine; decoding it fills the frame's raster parameters.
            Reader.ReadFrame(Index).Dispose();
        }
    }
}
