/*
 * Packs a canvas into a tar archive and restores it from one, so that a design carries the images
 * it refers to. Serialize writes the canvas data text as canvas.json. It then copies each
 * storage-backed image from the shared serializable storage into the archive and saves the CMYK,
 * grayscale and RGB color profiles under icc_profiles. Deserialize reads the same entries back and
 * copies images from the archive into the storage. Both directions share CopyImageSources, which
 * can be handed the archive because the archive types are accepted as ISerializableStorage. Any
 * failure is logged and rethrown as a SerializationException that keeps the original as its inner
 * exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.Model.Resources;
using Dalrivex.DesignAtoms.Storage.TarArchive;


namespace Dalrivex.DesignAtoms.Storage
{
    public class ArchiveSerializer : ISerializer
    {
        /// <summary>
        /// Entry names inside the archive. Serialize and Deserialize build them from these same
        /// constants, so renaming one changes the archive layout, and archives written before the
        /// change can no longer be read.
        /// </summary>
        private const string _canvasFileName = "canvas.json";
        private const string _iccFolder = "icc_profiles";
        private const string _cmykProfileFileName = "CmykColorProfile.icm";
        private const string _grayscaleProfileFileName = "GrayscaleColorProfile.icm";
        private const string _rgbProfileFileName = "RgbColorProfile.icm";

        /// <summary>
        /// The image store on the program side: images are copied out of it on save and into it on
        /// load.
        /// </summary>
        private readonly ISerializableStorage _serializableStorage;
        private readonly ILogger _ccLogger;

        public ArchiveSerializer(ISerializableStorage serializableStorage, ILogger ccLogger)
        {
            _serializableStorage = serializableStorage;
            _ccLogger = ccLogger;
        }

        #region ISerializer Members

        public void Serialize(ICanvas canvas, Stream stream)
        {
            try
            {
                using (TarArchive.TarArchive archive = new TarArchive.TarArchive(stream, TarArchive.TarArchive.Mode.Create))
                {
                    // Encoding.Unicode is UTF-16 little-endian. Deserialize decodes with the same
                    // encoding, so the two must change together.
                    using (var memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(canvas.Data)))
                    {
                        archive.AddFileWithId(_canvasFileName, memoryStream, false);
                    }
                    // Only images whose id the archive does not yet hold are added, so an image
                    // used by several items is stored once.
                    CopyImageSources(
                        canvas,
                        _serializableStorage,
                        archive
                    );

                    // Entry names are built with the same Path.Combine calls as in Deserialize, so
                    // the two sides have to stay in step.
                    archive.WriteToStream(
                        Path.Combine(_iccFolder, _cmykProfileFileName),
                        s => canvas.CmykColorProfile.Save(s)
                    );
                    archive.WriteToStream(
                        Path.Combine(_iccFolder, _grayscaleProfileFileName),
                        s => canvas.GrayscaleColorProfile.Save(s)
                    );
                    archive.WriteToStream(
                        Path.Combine(_iccFolder, _rgbProfileFileName),
                        s => canvas.RgbColorProfile.Save(s)
                    );
                }
                System.Console.WriteLine(stream);
            }
            catch (System.Exception ex)
            {
                // Catches everything, including the FileNotFoundException raised by
                // CopyImageSources, so callers only ever see a SerializationException.
                _ccLogger.Error(Model.Resources.Exceptions.CanNotSerializeCanvas, ex);
                throw new SerializationException(Model.Resources.Exceptions.CanNotSerializeCanvas, ex);
            }
        }

        public void Deserialize(Stream stream, ICanvas canvas)
        {
            try
            {
                using (BaseArchive archive = BaseArchive.CreateArchive(stream))
                {
                    using (Stream canvasDataStream = archive.GetReadStream(_canvasFileName, false))
                    {
                        // Must use the same encoding as Serialize, otherwise the canvas text reads
                        // back garbled.
                        using (StreamReader canvasDataStreamReader = new StreamReader(canvasDataStream, Encoding.Unicode))
                        {
                            canvas.Data = canvasDataStreamReader.ReadToEnd();
                        }
                    }

                    // Images flow the other way here, from the archive into the storage, and ids
                    // the storage already holds are skipped.
                    CopyImageSources(
                        canvas,
                        archive,
                        _serializableStorage
                    );

                    // Each profile replaces the canvas's current one and is read from the same
                    // entry name that Serialize wrote.
                    using (Stream stream1 = archive.GetReadStream(Path.Combine(_iccFolder, _cmykProfileFileName), false))
                    {
                        canvas.CmykColorProfile = new ColorProfile(stream1);
                    }
                    using (Stream stream1 = archive.GetReadStream(Path.Combine(_iccFolder, _grayscaleProfileFileName), false))
                    {
                        canvas.GrayscaleColorProfile = new ColorProfile(stream1);
                    }
                    using (Stream stream1 = archive.GetReadStream(Path.Combine(_iccFolder, _rgbProfileFileName), false))
                    {
                        canvas.RgbColorProfile = new ColorProfile(stream1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                _ccLogger.Error(Model.Resources.Exceptions.CanNotDeserializeCanvas, ex);
                throw new SerializationException(Model.Resources.Exceptions.CanNotDeserializeCanvas, ex);
            }
        }

        #endregion

        /// <summary>
        /// Copies every image that an item references by storage id from srcStorage to destStorage.
        /// Items with any other source type are skipped, and so are ids the destination already
        /// has, which avoids duplicate entries when one image is used by many items. An id missing
        /// from the source throws FileNotFoundException naming the id and the source storage type.
        /// The loop stops there, and images copied before it stay copied.
        /// </summary>
        private static void CopyImageSources(ICanvas canvas, ISerializableStorage srcStorage, ISerializableStorage destStorage)
        {
            foreach (var imageItemHandler in canvas.GetImageItemHandlers())
            {
                var imageStorageId = imageItemHandler.Item.Source.Type == Model.Items.ImageItem.ImageSource.SourceType.StorageId
                    ? imageItemHandler.Item.Source.StorageId
                    : null;
                if (!string.IsNullOrEmpty(imageStorageId) && !destStorage.FileExists(imageStorageId))
                {
                    if (!srcStorage.FileExists(imageStorageId))
                    {
                        throw new FileNotFoundException(string.Format("Cannot find image with id {0} in storage {1}!", imageStorageId, srcStorage.GetType()));
                    }
                    using (var stream = srcStorage.GetReadStream(imageStorageId, true))
                    {
                        destStorage.AddFileWithId(imageStorageId, stream, true);
                    }
                }
            }
        }
    }
}
