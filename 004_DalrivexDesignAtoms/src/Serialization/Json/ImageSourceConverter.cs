/*
 * Converts ImageItem.ImageSource values to and from JSON, and picks the JSON shape by source type.
 * URL sources keep their URL unless conversion to storage is enabled. Resource and file sources
 * use Json.NET's default serialization. Every other source is written as an image id with its
 * measurements. On writing, the image is cached through the image loader, and when both storages
 * are set its bytes are copied from the runtime storage into the serialization storage. Reading
 * reverses that copy, and depending on ignoreExifRotate it may re-encode the image rotated by its
 * EXIF orientation into the file cache under a new id.
 */
using System;
using System.IO;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.GmConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ImageSourceConverter : JsonConverter
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Key looked up in the reader's EXIF data during reading; an entry whose first value is
        /// "1" leaves the image as stored.
        /// </summary>
        private const long ExifOrientationId = 4026532114L;
        
        /// <summary>
        /// Storage used at run time; WriteJson copies image bytes from here into
        /// _serializationStorage, and ReadJson copies them back the other way, but only when both
        /// fields are set.
        /// </summary>
        private readonly ISerializableStorage _runTimeStorage;
        private readonly ISerializableStorage _serializationStorage;
        private readonly IImageLoader _imageLoader;
        private readonly IFileCache _fileCache;
        private readonly IFontService _fontService;
        private readonly ISvgReaderFactory _svgReaderFactory;
        /// <summary>
        /// Returns whether an url source should be converted to the storage source.
        /// </summary>
        private readonly bool _convertUrlSourcesToStorage;

        /// <summary>
        /// The storages default to null, and then both WriteJson and ReadJson skip every storage
        /// copy; fileCache, fontService and svgReaderFactory are used only on the EXIF-rotation
        /// path of ReadJson.
        /// </summary>
        public ImageSourceConverter(IFileCache fileCache, IImageLoader imageLoader, IFontService fontService, ISvgReaderFactory svgReaderFactory, ISerializableStorage runTimeStorage = null, ISerializableStorage serializationStorage = null, bool convertUrlSourcesToStorage = false)
        {
            _imageLoader = imageLoader;
            _serializationStorage = serializationStorage;
            _runTimeStorage = runTimeStorage;
            _convertUrlSourcesToStorage = convertUrlSourcesToStorage;
            _fileCache = fileCache;
            _fontService = fontService;
            _svgReaderFactory = svgReaderFactory;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var imageSource = (ImageItem.ImageSource)value;

            //Url source
            if (imageSource.Type == ImageItem.ImageSource.SourceType.Url && !_convertUrlSourcesToStorage)
            {
                // The extended source may be null here, so every measured field is written through
                // ?. and comes out as JSON null when nothing is known.
                var extendedImageSource = _imageLoader.GetExtendedImageSource(imageSource);

                serializer.Serialize(writer, new
                {
                    url = imageSource.Url.ToString(),
                    pageIndex = imageSource.PageIndex,
                    actualSize = imageSource.ActualSize,
                    saveAspectRatio = imageSource.SaveAspectRatio,
                    id = imageSource.StorageId,
                    width = extendedImageSource?.Width,
                    height = extendedImageSource?.Height,
                    isVector = extendedImageSource?.IsVector,
                    horizontalResolution = extendedImageSource?.HorizontalResolution,
                    verticalResolution = extendedImageSource?.VerticalResolution,
                    origin = imageSource.Origin
                });
            }
            //Resource or file source
            else if (imageSource.Type == ImageItem.ImageSource.SourceType.Resource || imageSource.Type == ImageItem.ImageSource.SourceType.File)
            {
                // Removing this converter makes the nested Serialize use default object
                // serialization instead of calling WriteJson again without end; the finally block
                // puts it back even if serialization throws.
                serializer.Converters.Remove(this);
                try
                {
                    serializer.Serialize(writer, imageSource);
                }
                finally
                {
                    serializer.Converters.Add(this);
                }
            }
            //Image source -> Storage source
            else
            {
                // Caches the image and yields the id written below; an empty id skips the storage
                // copy but is still written.
                var imageId = _imageLoader.CacheImageSource(imageSource);

                if (!string.IsNullOrEmpty(imageId))
                {
                    if (_serializationStorage != null && _runTimeStorage != null)
                    {
                        // The image is copied only when the serialization storage lacks it, so
                        // repeated writes of one id copy it once; if the runtime storage lacks it
                        // too, serialization fails with FileStorageFileNotFound.
                        if (!_serializationStorage.FileExists(imageId))
                        {
                            if (!_runTimeStorage.FileExists(imageId))
                            {
                                throw new FileStorageFileNotFound(
                                    $"Image with id {imageId} not found in storage {_runTimeStorage.GetType()}!");
                            }

                            using (var stream = _runTimeStorage.GetReadStream(imageId))
                            {
                                _serializationStorage.AddFileWithId(imageId, stream);
                            }
                        }
                    }
                }

                // Unlike the URL branch, this dereferences the extended source directly and so
                // expects GetExtendedImageSource to return a value.
                var extendedImageSource = _imageLoader.GetExtendedImageSource(imageSource);
                serializer.Serialize(writer, new
                {
                    id = imageId,
                    width = extendedImageSource.Width,
                    height = extendedImageSource.Height,
                    horizontalResolution = extendedImageSource.HorizontalResolution,
                    verticalResolution = extendedImageSource.VerticalResolution,
                    isVector = extendedImageSource.IsVector,
                    pageIndex = imageSource.PageIndex,
                    origin = imageSource.Origin
                });
            }
        }

        /// <summary>
        /// Accepts either an object or a bare string token holding only the id; any other token
        /// leaves every local at its default, and the source is then built from a null id.
        /// Recognised keys fill the locals below, unknown keys are ignored.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string imageId = null;
            string url = null;
            int? width = null;
            int? height = null;
            var actualSize = false;
            // Defaults apply when a key is absent: aspect ratio kept, page 0, raster, not actual
            // size, EXIF flag off.
            var saveAspectRatio = true;
            var isVector = false;
            var pageIndex = 0;
            SourceOrigin origin = null;
            var ignoreExifRotate = false;
            var sourceType = ImageItem.ImageSource.SourceType.None;
            string path = null;

            // Old converter emits the source id as a simple value if only this value isn't null
            if (reader.TokenType == JsonToken.StartObject)
            {
                var obj = (JObject)serializer.Deserialize(reader);

                foreach (var token in obj)
                {
                    switch (token.Key)
                    {
                        case "id":
                            imageId = token.Value.Value<string>();
                            break;
                        case "width":
                            width = token.Value.Value<int?>();
                            break;
                        case "height":
                            height = token.Value.Value<int?>();
                            break;
                        case "isVector":
                            isVector = token.Value.Value<bool?>() ?? false;
                            break;
                        case "pageIndex":
                            pageIndex = token.Value.Value<int>();
                            break;
                        case "url":
                            url = token.Value.Value<string>();
                            break;
                        case "actualSize":
                            actualSize = token.Value.Value<bool>();
                            break;
                        case "saveAspectRatio":
                            saveAspectRatio = token.Value.Value<bool>();
                            break;
                        case "origin":
                            origin = token.Value.ToObject<SourceOrigin>();
                            break;
                        case "ignoreExifRotate":
                            ignoreExifRotate = token.Value.Value<bool?>() ?? false;
                            break;
                        case "path":
                            path = token.Value.Value<string>();
                            break;
                        case "type":
                            // Only an integer is accepted and cast directly to SourceType; a
                            // string or any other token type raises SerializationException.
                            if (token.Value.Type == JTokenType.Integer)
                            {
                                sourceType = (ImageItem.ImageSource.SourceType)token.Value.Value<int>();
                            }
                            else
                            {
                                throw new System.Runtime.Serialization.SerializationException($"Unexpected value type ${token.Value} (key: {token})");
                            }
                            break;
                    }
                }
            }
            else if (reader.TokenType == JsonToken.String)
            {
                imageId = (string)reader.Value;
            }

            // Bytes move from serialization storage into runtime storage only when the id is set,
            // both storages exist and the serialization storage holds the file; otherwise the id
            // is used exactly as read.
            if (!string.IsNullOrEmpty(imageId) && _serializationStorage != null && _runTimeStorage != null && _serializationStorage.FileExists(imageId))
            {
                using (var originalStream = _serializationStorage.GetReadStream(imageId))
                {
                    // rotate image according to exif orientation
                    if (!ignoreExifRotate)
                    {
                        // With ignoreExifRotate false the stored bytes are copied as they are,
                        // without decoding the image.
                        AddOriginalStreamToRuntimeStorage(originalStream, imageId);
                    }
                    else
                    {
                        // With ignoreExifRotate true the image is decoded to inspect its EXIF
                        // orientation; the stream is made seekable because format detection and
                        // the later rewind both need to seek.
                        using (var fontRegistry = _fontService.GetFontRegistry())
                        using (var stream = EnsureStreamIsSeekable(originalStream))
                        using (var imageReader = CreateImageReader(stream, fontRegistry))
                        {
                            // Missing EXIF, no orientation entry, or a first value of "1" means
                            // the bytes are copied unchanged under the same id.
                            if (imageReader.Exif == null ||
                                !imageReader.Exif.Contains(ExifOrientationId) ||
                                ((object[])imageReader.Exif.GetItemArray(ExifOrientationId))[0].ToString() == "1")
                            {
                                // Rewinds because creating the reader consumed the stream; without
                                // this the storage would receive only the bytes after the reader's
                                // position.
                                stream.Seek(0, SeekOrigin.Begin);
                                AddOriginalStreamToRuntimeStorage(stream, imageId);
                            }
                            else
                            {
                                // Otherwise the rotated image goes to the file cache with an
                                // extension derived from the source format, and the id the cache
                                // returns replaces imageId, so the built source points at the
                                // rotated copy rather than the stored original.
                                using (var rotatedStream = ImageUtils.RotateByExif(imageReader, _logger))
                                {
                                    imageId = _fileCache.AddFile(

                                        ImageUtils.GetImageExtension(

                                            GmConverters.FileFormatConverter.ToModel(imageReader.FileFormat)

                                        ), rotatedStream

                                    );
                                }
                            }
                        }
                    }
                }
            }

            ImageItem.ImageSource imageSource;
            // Resource and File types take precedence over url and id: Type and Path are set and
            // Url is cleared after construction.
            if (sourceType == ImageItem.ImageSource.SourceType.Resource || sourceType == ImageItem.ImageSource.SourceType.File)
            {
                imageSource = new ImageItem.ImageSource(new Uri("http://temp.uri"), actualSize,
                    saveAspectRatio, origin) { Type = sourceType, Path = path, Url = null };
            }
            else if (string.IsNullOrEmpty(url))
            {
                // The sized constructor is used only when the id is non-empty and both width and
                // height were read; e.g. {"id":"a","width":100} lacks height and takes the id-only
                // constructor.
                imageSource = !string.IsNullOrEmpty(imageId) && width != null && height != null
                    ? new ImageItem.ImageSource(imageId, width.Value, height.Value, isVector, pageIndex, origin)
                    : new ImageItem.ImageSource(imageId, pageIndex, origin);
            }
            else
            {
                // A non-empty url that is not an absolute URI makes new Uri throw
                // UriFormatException.
                imageSource = new ImageItem.ImageSource(new Uri(url), actualSize, saveAspectRatio, origin);
            }

            return imageSource;
        }

        /// <summary>
        /// Adds the stream under the given id, or, if that id already exists, only refreshes its
        /// access time and keeps the existing copy; callers reach this only after checking that
        /// _runTimeStorage is non-null.
        /// </summary>
        private void AddOriginalStreamToRuntimeStorage(Stream originalStream, string storageId)
        {
            if (!_runTimeStorage.FileExists(storageId))
            {
                _runTimeStorage.AddFileWithId(storageId, originalStream);
            }
            else
            {
                _runTimeStorage.UpdateLastAccessTime(storageId);
            }
        }

        /// <summary>
        /// Ensures that the provided input stream is seekable. If not - copies the entire stream to a memory stream and returns it.
        /// </summary>
        /// <param name="inputStream">The input stream that might not be seekable.</param>
        /// <returns>A seekable stream.</returns>
        private Stream EnsureStreamIsSeekable(Stream inputStream)
        {
            if (inputStream.CanSeek)
            {
                return inputStream;
            }

            var seekableMemoryStream = new MemoryStream();
            inputStream.CopyTo(seekableMemoryStream);
            return seekableMemoryStream;
        }

        /// <summary>
        /// Creates the ImageReader which can read both raster and vector images.
        /// </summary>
        /// <param name="stream">Input stream.</param>
        /// <returns>ImageReader.</returns>
        private ImageReader CreateImageReader(Stream stream, FontRegistry fontRegistry)
        {
            // Format detection reads from the stream, so it is rewound before a reader is created;
            // SVG goes to the factory together with the font registry, other formats to the
            // generic reader.
            var format = ImageReader.RecognizeFormat(stream);
            stream.Seek(0, SeekOrigin.Begin);
            return format == FileFormat.Svg
                ? _svgReaderFactory.Create(stream, fontRegistry)
                : ImageReader.Create(stream);
        }

        public override bool CanConvert(Type checkType)
        {
            // Exact type match only; subclasses of ImageSource are not claimed.
            return checkType == typeof(ImageItem.ImageSource);
        }
    }
}
