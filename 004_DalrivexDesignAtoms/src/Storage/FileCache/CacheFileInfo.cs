/*
 * Immutable pair of a cached file's length and date, returned by the file-cache image parameter
 * reader.
 */
using System;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    public class CacheFileInfo
    {
        public long Length { get; }
        public DateTime Date { get; }

        public CacheFileInfo(long length, DateTime date)
        {
            Length = length;
            Date = date;
        }
    }
}
