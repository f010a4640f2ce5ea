/*
 * Copies a barcode handler's file ids and error message into public fields, on top of the shape
 * data set by the base constructor; the parameterless constructor leaves these four fields null.
 */
using Dalrivex.DesignAtoms.Canvas;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class BarcodeHandlerData : ShapeHandlerData
    {
        public string CurrentFileId;

        public string StubTextImageFileId;

        public string ErrorTextImageFileId;

        public string ErrorMessage;

        public BarcodeHandlerData()
        {
        }

        public BarcodeHandlerData(BarcodeItemHandler handler) : base(handler)
        {
            // Encode runs on every construction from a handler, and ErrorMessage is read only
            // after it returns.
            this.CurrentFileId = handler.Encode(72f, null, null, true, false);
            this.ErrorMessage = handler.ErrorMessage;
            this.StubTextImageFileId = handler.StubTextImageFileId;
            this.ErrorTextImageFileId = handler.ErrorTextImageFileId;
        }

    }
}
