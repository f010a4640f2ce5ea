/*
 * Declares the public calls for filling a list view image list with icons, given either as native
 * handles or as Icon objects, or with Bitmap images. It also declares an internal view that
 * exposes the list's native handle, its size type and its default image index.
 */
using System;

using global::System.Drawing;

namespace Dalrivex.GraphicsMill.WinControls
{
    [ResDescription("IListViewImageList")]
    public interface IListViewImageList
    {
        /// <summary>
        /// Only this overload takes an iconIndex next to the handle; the other AddImage overloads
        /// take just the image.
        /// </summary>
        [ResDescription("IListViewImageList_AddImage0")]
        int AddImage(int iconIndex, IntPtr icon);

        [ResDescription("IListViewImageList_AddImage1")]
        int AddImage(IntPtr icon);

        [ResDescription("IListViewImageList_AddImage1")]
        int AddImage(Icon icon);

        [ResDescription("IListViewImageList_AddImage2")]
        int AddImage(Bitmap image);

        [ResDescription("IListViewImageList_AddDefaultImage0")]
        void AddDefaultImage(IntPtr icon);

        [ResDescription("IListViewImageList_AddDefaultImage0")]
        void AddDefaultImage(Icon icon);

        [ResDescription("IListViewImageList_AddDefaultImage1")]
        void AddDefaultImage(Bitmap image);

        [ResDescription("IListViewImageList_Clear")]
        void Clear();
    }

    /// <summary>
    /// This interface is internal, so code outside the assembly cannot read Handle, Type or
    /// DefaultImageIndex through it.
    /// </summary>
    internal interface IListViewImageListInternal
    {
        IntPtr Handle { get; }

        ImageListType Type { get; }

        int DefaultImageIndex { get; }
    }
}
