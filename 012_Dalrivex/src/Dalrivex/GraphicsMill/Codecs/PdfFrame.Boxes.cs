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

        /// <summary>
        /// Gets the vector content of the page as a graphics container of the page's size; the
        /// page's drawing operators are read by the engine's PDF decoder.
        /// </summary>
        public Dalrivex.GraphicsMill.AdvancedDrawing.GraphicsContainer GetContent()
        {
            ValidateState();
            throw new NotSupportedException("The imaging engine stand-in cannot decode PDF page content.");
        }
    }
}
