/*
 * A plain exception for a file missing from file storage, with optional inner cause.
 */
using System;
using System.Web;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class FileStorageFileNotFound : Exception
    {
        public FileStorageFileNotFound(string message) : base(message) { }
        public FileStorageFileNotFound(string message, Exception innerException) : base(message, innerException) { }
    }
}
