/*
 * Immutable pair of a file's length and date, both set once in the constructor and exposed
 * read-only.
 */
using System;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    public class StorageFileInfo
    {
        public long Length { get; }
        public DateTime Date { get; }

        public StorageFileInfo(long length, DateTime date)
        {
            Length = length;
            Date = date;
        }
    }
}
