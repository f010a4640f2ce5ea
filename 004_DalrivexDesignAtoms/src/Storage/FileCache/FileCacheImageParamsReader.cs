/*
 * Reads source-image parameters for files in the file cache and memoizes them in a named memory
 * cache. GetSourceImageParams first requires the file to exist, then asks UpdateCacheItem for the
 * entry of that file and page. On a miss UpdateCacheItem opens the cached file, parses the
 * parameters and stores them; on a hit it only refreshes the entry's access time. A failed parse
 * stores a plain Item instead, which GetSourceImageParams turns into a storage error. GetInfo maps
 * the file cache's own info to a CacheFileInfo.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Storage.FileStorage;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    public class FileCacheImageParamsReader : IFileCacheImageParamsReader
    {
        #region nested types

        /// <summary>
        /// Base cache entry that records when it was created or last looked up; on its own it marks
        /// a file whose parameters could not be read.
        /// </summary>
        internal class Item
        {
            public DateTime LastAccessTime;
            public Item()
            {
                this.Update();
            }

            public void Update()
            {
                this.LastAccessTime = DateTime.Now;
            }
        }

        internal class SourceImageItem : Item
        {
            public readonly SourceImageParams SourceImageParams;

            public SourceImageItem(SourceImageParams imageParams)
                : base()
            {
                this.SourceImageParams = imageParams;
            }
        }

        #endregion

        #region fields

        private readonly IFileCache _fileCache;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly bool _updateCacheItemSynchronously;
        private readonly ICache<Item> _cache;

        #endregion

        #region constructor

        public FileCacheImageParamsReader(IFileCache fileCache, ISourceImageParamsReader imageParamsReader, IMemoryCachingService memoryCachingService)
        {
            _cache = memoryCachingService.GetCache<Item>(nameof(FileCacheImageParamsReader));

            _fileCache = fileCache;
            _imageParamsReader = imageParamsReader;
        }

        #endregion

        #region IFileCacheImageParamsReader Members

        public CacheFileInfo GetInfo(string fileId)
        {
            if (!_fileCache.FileExists(fileId))
                throw new FileStorageException("Unable to get image parameters for " + fileId + " file id.");

            var info = _fileCache.GetInfo(fileId);
            // A null info from the file cache comes back as null rather than as an exception, even
            // though the file was found to exist.
            return info == null ? null : new CacheFileInfo(info.Length, info.Date);
        }

        public SourceImageParams GetSourceImageParams(string fileId, int pageIndex = 0)
        {
            if (!_fileCache.FileExists(fileId))
                throw new FileStorageException("Unable to get image parameters for " + fileId + " file id.");

            // The cast yields null when the entry is a plain Item, meaning the parse failed, and
            // that case is reported with the page index.
            var item = this.UpdateCacheItem(fileId, true, pageIndex) as SourceImageItem;

            if (item == null)
                throw new FileStorageException($"Unable to get image parameters for {fileId} file id and {pageIndex} page index.");

            return item.SourceImageParams;
        }

        #endregion

        #region private & internal methods

        private void UpdateCacheItemAsync(string fileId, bool isSource)
        {
            if (!_updateCacheItemSynchronously)
                Task.Factory.StartNew(() => this.UpdateCacheItem(fileId, isSource));
            else
                this.UpdateCacheItem(fileId, isSource);
        }


        private Item UpdateCacheItem(string fileId, bool isSource, int pageIndex = 0)
        {
            // Page 0 uses the bare file id as its key. For file abc, page 0 is stored under abc
            // and page 2 under abc-2.
            var cacheId = pageIndex == 0 ? fileId : $"{fileId}-{pageIndex}";
            var existItem = _cache.Get(cacheId);

            // For source lookups a cached plain Item counts as a miss, so a file whose parse
            // failed earlier is read and parsed again on the next request. A successful retry
            // replaces the plain entry.
            var item = isSource ? existItem as SourceImageItem : existItem;

            if (item == null)
            {
                if (isSource)
                {
                    try
                    {
                        // The stream is disposed as soon as the parameters have been parsed from
                        // it.
                        using (var stream = _fileCache.GetReadStream(fileId, false))
                            item = new SourceImageItem(_imageParamsReader.GetSourceImageParams(stream, pageIndex));
                    }
                    catch (Exception)
                    {
                        //Destination file may not have a default extension or not generated yet. Just hide this exception. Doesn't affect product's functionality
                        item = new Item();
                    }

                }
                else
                    item = new Item();
            }
            else
                item.Update();

            // Set runs on hits as well, so the entry is written back with its refreshed access
            // time.
            _cache.Set(cacheId, item);
            return item;
        }


        #endregion
    }
}
