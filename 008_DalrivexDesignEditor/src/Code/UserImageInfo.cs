/*
 * Holds the cached facts about one user image: its source, its metadata, its file size, its last
 * write time and an optional user id. All are set once in the constructor.
 */
using Dalrivex.DesignAtoms.Model.Items;
using System;

namespace Dalrivex.DesignEditor.Code
{
    public class UserImageInfo
    {
        public UserImageInfo(string source, ImageMetaData metadata, long fileSize, DateTime lastModified, string userId = null)
        {
            Source = source;
            Metadata = metadata;
            FileSize = fileSize;
            LastModified = lastModified;
            UserId = userId;
        }

        public string Source { get; }

        public ImageMetaData Metadata { get; }

        public long FileSize { get; }

        /// <summary>
        /// The file's last write time when it was read; the cache entry stays valid only while the
        /// file still reports this exact value.
        /// </summary>
        public DateTime LastModified { get; }

        public string UserId { get; }
    } // class UserImageInfo
} // namespace Dalrivex.DesignEditor.Code
