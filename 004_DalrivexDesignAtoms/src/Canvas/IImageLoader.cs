/*
 * Declares how image data gets into the canvas. The LoadImage overloads take a pipeline reader, a
 * file, a stream or an existing image source, and either return a string identifier or write the
 * result onto a given ImageItem. A separate method loads from a remote URI. Other members change
 * item sizes, cache image sources and build ImageSource objects, some of them as a Task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Color = System.Drawing.Color;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;
using Image = Dalrivex.GraphicsMill.Bitmap;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;

namespace Dalrivex.DesignAtoms.Canvas
{
    public interface IImageLoader
    {
        /// <summary>
        ///     Renders image and saves it to image storage.
        /// </summary>
        /// <param name="reader">Image reader.</param>
        /// <param name="fileFormat">File format of image after render.</param>
        /// <param name="actualSize">Flag shows how image should be rendered: in actual size or to fit view port.</param>
        /// <param name="preserveAspectRatio">
        ///     Flag shows should image preserve aspect ratio. If not image will fit viewport
        ///     (canvas).
        /// </param>
        /// <returns>Unique identificator of saved image.</returns>
        string LoadImage(PipelineElement reader, FileFormat fileFormat = FileFormat.Jpeg, bool actualSize = false, bool preserveAspectRatio = false);

        /// <summary>
        /// This file-based form returns a string identifier, and its optional storageId defaults to
        /// null.
        /// </summary>
        string LoadImage(FileInfo sourceImage, bool allowImageFileDelete = false, string storageId = null);

        /// <summary>
        /// Unlike the string-returning reader overload, this one writes into imageItem and returns
        /// nothing. It adds pageIndex and takeIntoAccountImageDpi, which default to 0 and false.
        /// </summary>
        void LoadImage(ImageItem imageItem, PipelineElement reader, FileFormat fileFormat, bool actualSize = false, bool preserveAspectRatio = false, int pageIndex = 0, bool takeIntoAccountImageDpi = false);

        void LoadImage(ImageItem imageItem, FileInfo imageFile, bool actualSize, int pageIndex = 0);

        void LoadImage(ImageItem imageItem, FileInfo sourceImage, bool actualSize, bool preserveAspectRatio, bool allowImageFileDelete = false, int pageIndex = 0, bool takeIntoAccountImageDpi = false);

        string LoadImage(ImageItem.ImageSource source);

        /// <summary>
        /// The sizing flags are all required arguments here. sourceUrl is optional, and the
        /// resolution defaults to 72 by 72 dpi.
        /// </summary>
        void Update(ImageItem item, bool needToDownloadImage, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, string sourceUrl = null, float xDpi = 72f, float yDpi = 72f);

        void LoadImageFromRemoteUrl(ImageItem item, Uri imageUri, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, string storageId = null);

        void LoadImage(ImageItem item, Stream imageStream, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, int pageIndex = 0, string storageId = null);

        /// <summary>
        /// Takes a storage file id instead of a file or stream, with the same sizing flags and 72
        /// dpi defaults as Update.
        /// </summary>
        void SetItemImage(ImageItem item, string storageFileId, int pageIndex, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, float xDpi = 72f, float yDpi = 72f);

        string CacheImageSource(ImageItem.ImageSource imageSource);

        /// <summary>
        /// Both dimension setters take a flag named for the opposite dimension, and it is true by
        /// default.
        /// </summary>
        void SetImageItemHeight(ImageItem item, float height, bool calculateWidth = true);

        void SetImageItemWidth(ImageItem item, float width, bool calculateHeight = true);

        /// <summary>
        /// Blocking and Task-based forms of one lookup, both returning the ExtendedImageSource type
        /// nested in ImageLoader.
        /// </summary>
        ImageLoader.ExtendedImageSource GetExtendedImageSource(ImageItem.ImageSource imageSource);

        Task<ImageLoader.ExtendedImageSource> GetExtendedImageSourceAsync(ImageItem.ImageSource imageSource);

        /// <summary>
        /// An ImageItem.ImageSource is built either from a stream plus a page index or from a
        /// bitmap plus a file format.
        /// </summary>
        ImageItem.ImageSource CreateImageSource(Stream inputStream, int pageIndex);

        ImageItem.ImageSource CreateImageSource(Bitmap bitmap, FileFormat fileFormat);
    }
}
