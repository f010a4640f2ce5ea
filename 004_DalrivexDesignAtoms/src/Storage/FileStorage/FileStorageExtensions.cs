/*
 * Stores a file in an IFileStorage, optionally repairing it first. When fixFile is set, an
 * external converter handles the input if one is supplied and accepts it; otherwise the repairer
 * does. A non-null path from either is stored by path and then deleted. Otherwise the original
 * path or stream is stored.
 */
using System;
using System.IO;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    public static class FileStorageExtensions
    {
        public static string AddFile(
            this IFileStorage storage,
            string filePath,
            bool fixFile,
            Common.ExternalConverter.IExternalConverter externalConverter,
            IFileRepairer fileRepairer,
            Services.Logger.ILogger ccLogger)
        {
            // With fixFile false or a null path, no repair is tried and the path is stored
            // unchanged.
            if (!fixFile || filePath == null)
            {
                return storage.AddFile(filePath);
            }
            
            string fixedFilePath = null;
            // When the converter is missing or refuses the path, fileRepairer is called, so it
            // must be non-null here.
            if (externalConverter != null && externalConverter.CanConvert(filePath))
            {
                fixedFilePath = externalConverter.Convert(filePath);
            }
            else
            {
                fixedFilePath = fileRepairer.FixFile(filePath);
            }

            // A null result from either means there is no repaired copy, so the original file is
            // stored.
            if (fixedFilePath != null)
            {
                return AddFixedFile(storage, ccLogger, fixedFilePath);
            }
            return storage.AddFile(filePath);
        }

        public static string AddFile(
            this IFileStorage storage,
            Stream fileData,
            string extension,
            bool fixFile,
            Common.ExternalConverter.IExternalConverter externalConverter,
            IFileRepairer fileRepairer,
            Services.Logger.ILogger ccLogger)
        {
            if (!fixFile || fileData == null)
            {
                return storage.AddFile(extension, fileData);
            }

            string fixedFilePath = null;
            // Keeps the position so the stream can be rewound later; a non-seekable stream records
            // 0 but is never rewound.
            long startPosition = fileData.CanSeek ? fileData.Position : 0;
            if (externalConverter != null && externalConverter.CanConvertFormat(extension))
            {
                fixedFilePath = externalConverter.Convert(fileData);
            }
            else
            {
                fixedFilePath = fileRepairer.FixFile(fileData);
            }

            if (fixedFilePath != null)
            {
                return AddFixedFile(storage, ccLogger, fixedFilePath);
            }
            // If conversion read the stream, a seekable stream is returned to its starting position.
            if (fileData.CanSeek)
            {
                fileData.Position = startPosition;
            }
            return storage.AddFile(extension, fileData);
        }

        private static string AddFixedFile(IFileStorage storage, Services.Logger.ILogger ccLogger, string filePath)
        {
            var result = storage.AddFile(filePath);

            // A failed delete is only logged as a warning, and the stored result is still
            // returned.
            try
            {
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                ccLogger.Warning("Unable to delete temp file " + filePath, e);
            }
            return result;
        }
    }
}
