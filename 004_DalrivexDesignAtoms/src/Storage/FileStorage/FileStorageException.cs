/*
 * Exception type with no members of its own; its three constructors pass an optional message and
 * inner exception straight to Exception.
 */
using System;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    public class FileStorageException : Exception
    {
        public FileStorageException()
            : base()
        {
        }

        public FileStorageException(string message) : base(message)
        {
        }

        public FileStorageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
