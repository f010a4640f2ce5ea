/*
 * Declares ways to render a text item handler at a given dpi, under color settings and a color
 * profile provider. The output can go to a file, a stream, both, or an in-memory bitmap. Four of
 * the six methods take a removeColorProfile flag and report whether text was cropped through a
 * nullable out parameter.
 */
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Image = Dalrivex.GraphicsMill.Bitmap;

namespace Dalrivex.DesignAtoms.Canvas
{
    public interface ITextRenderer
    {
        string RenderToFile(BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider);

        string RenderToStreamAndFile(Stream stream, BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false);

        void RenderToStream(Stream stream, BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false);

        string RenderToFile(BaseTextItemHandler itemHandler, float dpi, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, bool removeColorProfile = false);

        /// <summary>
        /// The bitmap form also returns a cacheFileId through an out parameter, and here
        /// removeColorProfile is required.
        /// </summary>
        Image RenderToBitmap(BaseTextItemHandler itemHandler, float dpi, bool removeColorProfile, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, out bool? textCropped, out string cacheFileId);

        /// <summary>
        /// GetTextBitmap adds a location and an extendBitmap flag but reports no cropping.
        /// </summary>
        Image GetTextBitmap(BaseTextItemHandler itemHandler, float dpi, Point location, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool extendBitmap = false);
    }
}
