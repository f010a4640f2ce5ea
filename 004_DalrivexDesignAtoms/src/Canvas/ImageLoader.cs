/*
 * Brings images from bitmaps, streams, pipeline elements, local files, remote URLs and public or
 * user image libraries into the file cache, and binds the resulting storage id to an ImageItem.
 * Most entry points end in a LoadImage overload that returns a cache id; the overloads that take
 * an item then pass that id to SetItemImage. SetItemImage updates the item's source and, when
 * asked, resizes or refits its source rectangle from the cached image's pixel size and resolution.
 * Dimensions come from ExtendedImageSource, which measures a source once when constructed;
 * GetExtendedImageSourceAsync first turns URL, user and public sources into cache ids. Remote
 * downloads depend on the AllowDownloadImageToCache setting, and several synchronous methods block
 * on asynchronous provider calls.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model.Math;

using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NLog;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;

namespace Dalrivex.DesignAtoms.Canvas
{
    public class ImageLoader : IImageLoader
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly IUserImagesProvider _userImagesProvider;
        private readonly IPublicImagesProvider _publicImagesProvider;
        /// <summary>
        /// Optional, and only user-image sources need it; Update throws InvalidOperationException
        /// for a user image when it is null.
        /// </summary>
        private readonly ISessionContext _sessionContext;
        private readonly IRemoteImageLoader _remoteImageLoader;
        public ImageLoader(
            IConfiguration configuration,
            IFileCache fileCache,
            IRemoteImageLoader remoteImageLoader,
            ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            IPublicImagesProvider publicImagesProvider,
            IUserImagesProvider userImagesProvider,
            ISessionContext sessionContext = null)
        {
            this._configuration = configuration;
            this._fileCache = fileCache;
            this._imageParamsReader = imageParamsReader;
            this._fileCacheImageParamsReader = fileCacheImageParamsReader;
            this._remoteImageLoader = remoteImageLoader;
            this._publicImagesProvider = publicImagesProvider;
            this._userImagesProvider = userImagesProvider;
            this._sessionContext = sessionContext;
        }

        /// <summary>
        /// Encodes the bitmap in the requested format into memory, then caches those bytes through
        /// the stream overload, so the cached extension is detected from the encoded data.
        /// </summary>
        public ImageItem.ImageSource CreateImageSource(Bitmap bitmap, FileFormat fileFormat)
        {
            var writerSettings = ImageUtils.GetWriterSettings(fileFormat);
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, writerSettings);
                ms.EnsureStreamAtZeroPosition();
                return CreateImageSource(ms);
            }
        }

        /// <summary>
        /// Wraps the stream so it can be rewound, reads only the header to learn the format and
        /// pick an extension, then caches the whole stream under a new id and returns a source
        /// pointing at it with the given page index.
        /// </summary>
        public ImageItem.ImageSource CreateImageSource(Stream inputStream, int pageIndex = 0)
        {
            var rs = inputStream.EnsureStreamIsSeekable().EnsureStreamAtZeroPosition();
            string extension;

            using (var reader = ImageReader.Create(rs))
            {
                extension = ImageUtils.GetImageExtension(reader.FileFormat.ToModel());
            }

            // ImageReader has advanced the stream, so it is rewound again; without this the cached
            // file would start part-way through the image.
            rs.EnsureStreamAtZeroPosition();
            return new ImageItem.ImageSource(_fileCache.AddFile(extension, rs, true), 0, 0, false, pageIndex, null);
        }

        /// <summary>
        /// Runs the caller's pipeline element into an encoder for fileFormat (TIFF by default) that
        /// writes to memory, then caches the encoded bytes and returns the new cache id.
        /// </summary>
        public string LoadImage(PipelineElement reader, FileFormat fileFormat = FileFormat.Tiff, bool actualSize = false, bool preserveAspectRatio = false)
        {
            var gmFileFormat = fileFormat.ToGm();

            using (var outputStream = new MemoryStream())
            {
                using (var imageFileWriter = ImageWriter.Create(gmFileFormat, outputStream))
                {
                    var tiffWriter = imageFileWriter as TiffWriter;
                    if (tiffWriter != null)
                    {
                        // TIFF output is written with Zip compression; other formats keep the
                        // writer's defaults.
                        tiffWriter.Compression = CompressionType.Zip;
                    }

                    var pipeline = new Pipeline(reader);
                    pipeline.Add(imageFileWriter);

                    pipeline.Run();
                    // The reader is removed before DisposeAllElements so the caller's element is
                    // left out of that disposal and stays owned by the caller.
                    pipeline.Remove(reader);
                    pipeline.DisposeAllElements();

                    // Rewind so AddFile reads the encoded image from its first byte.
                    outputStream.Position = 0;

                    // Get output file extension
                    var outputExtension = ImageUtils.GetImageExtension(fileFormat);
                    return _fileCache.AddFile(outputExtension, outputStream, true);
                }
            }
        }

        /// <summary>
        /// Without storageId the file is cached under a newly generated id; with one, it is cached
        /// under exactly that id, and that id is returned.
        /// </summary>
        public string LoadImage(FileInfo sourceImage, bool allowImageFileDelete = false, string storageId = null)
        {
            var id = storageId ?? _fileCache.AddFile(sourceImage.FullName, true);

            if (storageId != null)
                _fileCache.AddFileWithId(id, sourceImage.FullName, true);

            // Deletion happens only after the file has been added to the cache, and a failed
            // delete is logged rather than thrown, so the id is still returned.
            try
            {
                if (allowImageFileDelete)
                    sourceImage.Delete();
            }
            catch (global::System.Exception ex)
            {
                _logger.Error(ex, "Unable to delete {0} file.", sourceImage.Name);
            }

            return id;
        }

        public void LoadImage(ImageItem imageItem, PipelineElement reader, FileFormat fileFormat, bool actualSize = false, bool preserveAspectRatio = false, int pageIndex = 0, bool takeIntoAccountImageDpi = false)
        {
            var fileId = LoadImage(reader, fileFormat, actualSize, preserveAspectRatio);
            SetItemImage(imageItem, fileId, pageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
        }

        /// <summary>
        /// Shorthand that always preserves the aspect ratio, never deletes the source file and
        /// ignores the image's own resolution.
        /// </summary>
        public void LoadImage(ImageItem imageItem, FileInfo imageFile, bool actualSize, int pageIndex = 0)
        {
            LoadImage(imageItem, imageFile, actualSize, true, false, pageIndex);
        }

        public void LoadImage(ImageItem imageItem, FileInfo sourceImage, bool actualSize, bool preserveAspectRatio, bool allowImageFileDelete = false, int pageIndex = 0, bool takeIntoAccountImageDpi = false)
        {
            var fileId = LoadImage(sourceImage, allowImageFileDelete);
            SetItemImage(imageItem, fileId, pageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
        }

        /// <summary>
        /// Resolves a source to a cache id: None yields null, File is cached now, StorageId is
        /// returned as is, and Url reuses an id already on the source before falling back to a
        /// download. Public, user and any other source types raise NotSupportedException.
        /// </summary>
        public string LoadImage(ImageItem.ImageSource source)
        {
            if (source == null)
                throw new ArgumentNullException("source", "Source parameter must not be null");

            switch (source.Type)
            {
                case ImageItem.ImageSource.SourceType.None:
                    return null;
                case ImageItem.ImageSource.SourceType.File:
                    return LoadImage(source.FileSource);
                case ImageItem.ImageSource.SourceType.StorageId:
                    return source.StorageId;
                case ImageItem.ImageSource.SourceType.Url:
                    if (source.StorageId != null)
                        return source.StorageId;

                    if (_configuration.AllowDownloadImageToCache)
                        return _remoteImageLoader.DownloadImageToCache(source.Url);

                    throw new InvalidOperationException("Unable to use ImageItem with the Source type of Url when AllowDownloadImageToCache is disabled.");

                default:
                    throw new NotSupportedException($"source of type {source.Type} is not supported.");
            }
        }

        /// <summary>
        /// The four blocks are separate ifs, so one call can run more than one. A Url source
        /// handled in the first block already has StorageId set by SetItemImage, so when sourceUrl
        /// is null the final else-if applies it a second time with the xDpi and yDpi given here.
        /// When needToDownloadImage is false nothing is fetched, and only a source that already
        /// carries a StorageId is reapplied.
        /// </summary>
        public void Update(ImageItem item, bool needToDownloadImage, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, string sourceUrl = null, float xDpi = 72f, float yDpi = 72f)
        {
            if (needToDownloadImage && item.Source.Type == ImageItem.ImageSource.SourceType.Url)
            {
                var imageUri = item.Source.Url;
                // The cache name derived from the URL serves as the storage id, so a cached copy
                // that passes validation is reused without downloading.
                var storageId = _remoteImageLoader.GetImageUrlCacheName(imageUri);
                // Blocks synchronously on the asynchronous validation; any result other than true
                // leads to a fresh download stored under the same cache name.
                if (_remoteImageLoader.ValidateCachedImageAsync(imageUri, storageId).ConfigureAwait(false).GetAwaiter().GetResult() == true)
                {
                    SetItemImage(item, storageId, item.Source.PageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
                }
                else
                {
                    _logger.Info("loading remote url: " + imageUri);
                    LoadImageFromRemoteUrl(item, imageUri, actualSize, preserveAspectRatio, takeIntoAccountImageDpi, storageId);
                }
            }
            if (needToDownloadImage && item.Source.Type == ImageItem.ImageSource.SourceType.PublicImage)
            {
                // Public images are looked up by path and bound to the storage id found in their
                // metadata.
                var publicImagesMetadata = this._publicImagesProvider.GetMetadata(item.Source.Path).GetAwaiter().GetResult();
                SetItemImage(item, publicImagesMetadata.StorageId, item.Source.PageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
            }
            if (needToDownloadImage && item.Source.Type == ImageItem.ImageSource.SourceType.UserImage)
            {
                if (this._sessionContext == null)
                {
                    throw new InvalidOperationException("ISessionContext is null, in order to user user images session context must be provided.");
                }

                // The metadata lookup is scoped to the id of the current session's user.
                var userId = this._sessionContext.GetUserId();
                var userImagesMetadata = this._userImagesProvider.GetMetadata(item.Source.Path, userId).ConfigureAwait(false).GetAwaiter().GetResult();
                SetItemImage(item, userImagesMetadata.StorageId, item.Source.PageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
            }
            // An explicit sourceUrl takes precedence over reapplying the existing StorageId; a
            // malformed URL is reported through ExceptionFactory.SourceFormat rather than as a
            // UriFormatException.
            if (needToDownloadImage && sourceUrl != null)
            {
                Uri imageUri;
                try
                {
                    imageUri = new Uri(sourceUrl);
                }
                catch (UriFormatException ex)
                {
                    throw ExceptionFactory.SourceFormat(ex);
                }

                LoadImageFromRemoteUrl(item, imageUri, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
            }
            else if (item.Source != null && item.Source.StorageId != null)
            {
                // This is the only path that passes xDpi and yDpi on; they matter only when
                // actualSize is set and takeIntoAccountImageDpi is not.
                SetItemImage(item, item.Source.StorageId, item.Source.PageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi, xDpi, yDpi);
            }
        }

        /// <summary>
        /// Downloads to the cache, then feeds the cached copy back through the stream overload so
        /// the item is bound and sized; when storageId is given, the bytes are also stored under
        /// that id. Any failure, including the DownloadDeny raised when downloads are disabled, is
        /// rethrown as CanNotDownloadImage carrying the URL and the original exception.
        /// </summary>
        public void LoadImageFromRemoteUrl(ImageItem item, Uri imageUri, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, string storageId = null)
        {
            try
            {
                if (_configuration.AllowDownloadImageToCache)
                {
                    var cachedImageId = _remoteImageLoader.DownloadImageToCache(imageUri);

                    using (var imageStream = _fileCache.GetReadStream(cachedImageId))
                        LoadImage(item, imageStream, actualSize, preserveAspectRatio, takeIntoAccountImageDpi, 0, storageId);
                }
                else
                    throw ExceptionFactory.DownloadDeny();
            }
            catch (global::System.Exception ex)
            {
                throw ExceptionFactory.CanNotDownloadImage(imageUri.ToString(), ex);
            }
        }

        /// <summary>
        /// Seekable streams are cached directly, with an extension detected from their content.
        /// Other streams are first copied to a temp file so the file overload can cache them; that
        /// overload is asked to delete the temp file, and the finally block removes it if that
        /// delete failed or an exception came first.
        /// </summary>
        public void LoadImage(ImageItem item, Stream imageStream, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, int pageIndex = 0, string storageId = null)
        {
            if (imageStream.CanSeek)
            {
                var imageExtension = ImageUtils.GetImageExtension(imageStream);
                var sId = storageId ?? _fileCache.AddFile(imageExtension, imageStream, true);

                // When storageId is given, the expression above never calls AddFile, so this is
                // the only write to the cache.
                if (storageId != null)
                    _fileCache.AddFileWithId(sId, imageStream, true);

                SetItemImage(item, sId, pageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
            }
            else
            {
                string tempFile = FsUtils.GetTempFilePath(_configuration.TempDirectory, "tmp");
                try
                {
                    // CreateNew throws rather than overwrite a file that already exists at the
                    // temp path.
                    using (FileStream fileStream = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
                        imageStream.CopyTo(fileStream);
                    var fileId = LoadImage(new FileInfo(tempFile), true, storageId);
                    SetItemImage(item, fileId, pageIndex, actualSize, preserveAspectRatio, takeIntoAccountImageDpi);
                }
                finally
                {
                    if (System.IO.File.Exists(tempFile))
                        System.IO.File.Delete(tempFile);
                }
            }
        }

        /// <summary>
        /// Points the item at a cache entry and optionally reshapes its source rectangle.
        /// actualSize takes precedence over preserveAspectRatio; with neither set, the rectangle is
        /// left unchanged.
        /// </summary>
        public void SetItemImage(ImageItem item, string storageFileId, int pageIndex, bool actualSize, bool preserveAspectRatio, bool takeIntoAccountImageDpi, float xDpi = 72f, float yDpi = 72f)
        {
            Size imageSize;
            float hRes;
            float vRes;
            if (item.Source == null)
                item.Source = new ImageItem.ImageSource(storageFileId, pageIndex);
            else
            {
                // The type is captured before StorageId is assigned and restored afterwards, so a
                // Url source is still a Url source after this call even if assigning StorageId
                // changes Type.
                var isRemoteUrlSource = false;
                if (item.Source.Type == ImageItem.ImageSource.SourceType.Url)
                    isRemoteUrlSource = true;

                item.Source.StorageId = storageFileId;
                item.Source.PageIndex = pageIndex;

                if (isRemoteUrlSource)
                    item.Source.Type = ImageItem.ImageSource.SourceType.Url;
            }

            // Reads the pixel size and resolution of the cached page; the resolutions are used
            // only when takeIntoAccountImageDpi is set.
            ImageUtils.GetImageSize(_fileCacheImageParamsReader, storageFileId, pageIndex, out imageSize, out hRes, out vRes);

            // Resizes the rectangle to the image's own size in points and keeps its X and Y. The
            // image's resolution is used when takeIntoAccountImageDpi is set; otherwise the xDpi
            // and yDpi arguments are used, which default to 72.
            if (actualSize)
            {
                var newSourceRect = item.SourceRectangle;
                if (takeIntoAccountImageDpi)
                {
                    newSourceRect.Width = Model.Math.Utils.ConvertPixelsToPoints(hRes, imageSize.Width);
                    newSourceRect.Height = Model.Math.Utils.ConvertPixelsToPoints(vRes, imageSize.Height);
                }
                else
                {
                    newSourceRect.Width = Model.Math.Utils.ConvertPixelsToPoints(xDpi, imageSize.Width);
                    newSourceRect.Height = Model.Math.Utils.ConvertPixelsToPoints(yDpi, imageSize.Height);
                }

                item.SourceRectangle = newSourceRect;
            }
            else if (preserveAspectRatio)
            {
                // Fits the image into the current rectangle without distortion. The larger of the
                // two image-to-rectangle ratios is used as the divisor, so the result never
                // exceeds the rectangle on either axis, and the spare space is split evenly on
                // both sides.
                var extendedSource = GetExtendedImageSource(item.Source);

                double destinationSize;
                double actualSizeLength;

                // Width is converted with the horizontal resolution and height with the vertical
                // one, so an image with unequal resolutions is fitted by its size in points, not
                // by its pixel counts.
                if (takeIntoAccountImageDpi)
                {
                    destinationSize = Model.Math.Utils.ConvertPixelsToPoints(hRes, extendedSource.Width.Value);
                    actualSizeLength = Model.Math.Utils.ConvertPixelsToPoints(vRes, extendedSource.Height.Value);
                }
                else
                {
                    destinationSize = extendedSource.Width.Value;
                    actualSizeLength = extendedSource.Height.Value;
                }

                var imageItemSourceRect = item.SourceRectangle;

                double xFactor = destinationSize / imageItemSourceRect.Width;
                double yFactor = actualSizeLength / imageItemSourceRect.Height;
                // For a 200 x 100 rectangle and a 400 x 400 image, xFactor is 2 and yFactor is 4,
                // so the factor is 4 and the image becomes 100 x 100; X moves right by 50 and Y
                // stays the same. An image smaller than the rectangle gives a factor below 1 and
                // is scaled up.
                var increasingFactor = xFactor > yFactor ? xFactor : yFactor;
                var newWidth = (float)(destinationSize / increasingFactor);
                var newHeight = (float)(actualSizeLength / increasingFactor);
                if (newWidth < imageItemSourceRect.Width)
                    imageItemSourceRect.X += (imageItemSourceRect.Width - newWidth) / 2;

                if (newHeight < imageItemSourceRect.Height)
                    imageItemSourceRect.Y += (imageItemSourceRect.Height - newHeight) / 2;

                imageItemSourceRect.Width = newWidth;
                imageItemSourceRect.Height = newHeight;

                item.SourceRectangle = imageItemSourceRect;
            }
        }

        /// <summary>
        /// Like LoadImage(ImageSource) but with no null check. Url sources are downloaded even when
        /// a StorageId is already present, DownloadDeny is thrown when downloads are disabled, and
        /// None, public, user and any other types return null instead of throwing.
        /// </summary>
        public string CacheImageSource(ImageItem.ImageSource imageSource)
        {
            switch (imageSource.Type)
            {
                case ImageItem.ImageSource.SourceType.File:
                    return LoadImage(imageSource.FileSource);
                case ImageItem.ImageSource.SourceType.StorageId:
                    return imageSource.StorageId;
                case ImageItem.ImageSource.SourceType.Url:
                    if (_configuration.AllowDownloadImageToCache)
                        return _remoteImageLoader.DownloadImageToCache(imageSource.Url);

                    throw ExceptionFactory.DownloadDeny();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the height and, unless calculateWidth is false or the source is None, derives the
        /// width from the image's width-to-height ratio: a 400 x 200 image (ratio 2) set to height
        /// 50 gets width 100. Measuring the source may download or look it up, and throws when its
        /// size cannot be read.
        /// </summary>
        public void SetImageItemHeight(ImageItem item, float height, bool calculateWidth = true)
        {
            var sourceRect = item.SourceRectangle;
            sourceRect.Height = height;

            if (calculateWidth && item.Source.Type != ImageItem.ImageSource.SourceType.None)
                sourceRect.Width = CalculateImageItemWidth(item, height);

            item.SourceRectangle = sourceRect;
        }

        /// <summary>
        /// Mirror of SetImageItemHeight: the height becomes width divided by the ratio, so width
        /// 100 on a 400 x 200 image gives height 50.
        /// </summary>
        public void SetImageItemWidth(ImageItem item, float width, bool calculateHeight = true)
        {
            var sourceRect = item.SourceRectangle;
            sourceRect.Width = width;

            if (calculateHeight && item.Source.Type != ImageItem.ImageSource.SourceType.None)
                sourceRect.Height = CalculateImageItemHeight(item, width);

            item.SourceRectangle = sourceRect;
        }

        private float CalculateImageItemHeight(ImageItem item, float width)
        {
            var ratio = GetExtendedImageSource(item.Source).GetRatioWidthToHeight();
            var height = width / ratio;

            return height;
        }

        private float CalculateImageItemWidth(ImageItem item, float height)
        {
            var ratio = GetExtendedImageSource(item.Source).GetRatioWidthToHeight();
            var width = height * ratio;

            return width;
        }

        /// <summary>
        /// Blocks the calling thread until the asynchronous resolution and measurement finish.
        /// </summary>
        public ExtendedImageSource GetExtendedImageSource(ImageItem.ImageSource imageSource)
        {
            return GetExtendedImageSourceAsync(imageSource).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Turns sources that need resolving into something ExtendedImageSource can measure. A Url
        /// without a StorageId is downloaded when allowed, and the id is written onto the caller's
        /// own source object; when downloads are disabled it is passed on unresolved and its size
        /// stays unknown. User and public images are replaced by a new StorageId source, which
        /// leaves the caller's object unchanged.
        /// </summary>
        public async Task<ExtendedImageSource> GetExtendedImageSourceAsync(ImageItem.ImageSource imageSource)
        {
            if(imageSource.Type == ImageItem.ImageSource.SourceType.Url && imageSource.StorageId == null)
            {
                if (this._configuration.AllowDownloadImageToCache)
                {
                    imageSource.StorageId = await this._remoteImageLoader.DownloadImageToCacheAsync(imageSource.Url).ConfigureAwait(false);
                    // Type is set back to Url after the StorageId assignment, as in SetItemImage,
                    // so the source keeps its Url type.
                    imageSource.Type = ImageItem.ImageSource.SourceType.Url;
                }
            }
            else if(imageSource.Type == ImageItem.ImageSource.SourceType.UserImage)
            {
                var userId = this._sessionContext.GetUserId();
                var userImagesMetadata = await this._userImagesProvider.GetMetadata(imageSource.Path, userId).ConfigureAwait(false);
                imageSource = new ImageItem.ImageSource(userImagesMetadata.StorageId, imageSource.PageIndex);
            }
            else if(imageSource.Type == ImageItem.ImageSource.SourceType.PublicImage)
            {
                var publicImageMetadata = await this._publicImagesProvider.GetMetadata(imageSource.Path).ConfigureAwait(false);
                imageSource = new ImageItem.ImageSource(publicImageMetadata.StorageId, imageSource.PageIndex);
            }

            return imageSource == null ? null : new ExtendedImageSource(_configuration, _fileCache, _fileCacheImageParamsReader, _imageParamsReader, imageSource);
        }

        /// <summary>
        /// Holds a source's pixel size, resolution and whether its format counts as vector content;
        /// the constructor reads these values once through UpdateSize.
        /// </summary>
        public class ExtendedImageSource
        {
            private readonly IConfiguration _configuration;
            private readonly IFileCache _fileCache;
            private readonly ISourceImageParamsReader _imageParamsReader;
            private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

            private ImageItem.ImageSource _source;
            public ImageItem.ImageSource Source => _source;

            /// <summary>
            /// Null when the size could not be read, as for a Url without a cached copy or a None,
            /// public or user source.
            /// </summary>
            public int? Width { get; internal set; }
            public int? Height { get; internal set; }
            public float HorizontalResolution { get; internal set; }
            public float VerticalResolution { get; internal set; }
            public float DpiX => HorizontalResolution;
            public float DpiY => VerticalResolution;
            public bool? IsVector { get; internal set; }

            public ExtendedImageSource(IConfiguration configuration, IFileCache fileCache, IFileCacheImageParamsReader fileCacheImageParamsReader, ISourceImageParamsReader imageParamsReader, ImageItem.ImageSource source)
            {
                this._configuration = configuration;
                this._fileCache = fileCache;
                this._source = source;
                this._imageParamsReader = imageParamsReader;
                this._fileCacheImageParamsReader = fileCacheImageParamsReader;

                UpdateSize();
            }

            /// <summary>
            /// Throws for None sources and for sources whose size is unknown; otherwise it divides
            /// as floats, so a 400 x 200 image gives 2.0.
            /// </summary>
            public float GetRatioWidthToHeight()
            {
                if (_source.Type == ImageItem.ImageSource.SourceType.None)
                    throw new InvalidOperationException(string.Format("Cannot calculate image size for source type {0}.", Source.Type));

                if (!Width.HasValue || !Height.HasValue)
                    throw new InvalidOperationException("Cannot calculate image size because source width or heigth is empty.");

                return (float)Width.Value / (float)Height.Value;
            }

            /// <summary>
            /// Only File, StorageId and Url sources that already have a StorageId are measured;
            /// every other type leaves Width, Height and IsVector null.
            /// </summary>
            private void UpdateSize()
            {
                switch (_source.Type)
                {
                    case ImageItem.ImageSource.SourceType.File:
                        
                        // FileShare.Read lets other readers open the same file while it is being
                        // measured.
                        using (var fileStream = new FileStream(_source.FileSource.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            var imageParams = _imageParamsReader.GetSourceImageParams(fileStream, _source.PageIndex);
                            Width = imageParams.Width;
                            Height = imageParams.Height;
                            HorizontalResolution = imageParams.DpiX;
                            VerticalResolution = imageParams.DpiY;
                            // The params reader has advanced the stream, so it is rewound before
                            // format recognition reads the header.
                            fileStream.Position = 0;
                            IsVector = ImageItemHandler.VectorContentSupported(_configuration, ImageReader.RecognizeFormat(fileStream).ToModel());
                        }

                        break;
                    case ImageItem.ImageSource.SourceType.StorageId:
                        var sourceParams = _fileCacheImageParamsReader.GetSourceImageParams(_source.StorageId, _source.PageIndex);
                        Width = sourceParams.Width;
                        Height = sourceParams.Height;
                        HorizontalResolution = sourceParams.DpiX;
                        VerticalResolution = sourceParams.DpiY;
                        IsVector = ImageItemHandler.VectorContentSupported(_configuration, sourceParams.FileFormat);
                        break;
                    case ImageItem.ImageSource.SourceType.Url:
                        if (_source.StorageId != null)
                        {
                            var cachedImageParams = _fileCacheImageParamsReader.GetSourceImageParams(_source.StorageId, _source.PageIndex);
                            Width = cachedImageParams.Width;
                            Height = cachedImageParams.Height;
                            HorizontalResolution = cachedImageParams.DpiX;
                            VerticalResolution = cachedImageParams.DpiY;
                            IsVector = ImageItemHandler.VectorContentSupported(_configuration, cachedImageParams.FileFormat);
                        }
                        break;
                }

                // Unread or non-positive resolutions, including the 0 left on unmeasured sources,
                // fall back to 72, so callers always see a positive resolution.
                if (HorizontalResolution <= 0)
                    HorizontalResolution = 72;

                if (VerticalResolution <= 0)
                    VerticalResolution = 72;
            }
        }
    }
}
