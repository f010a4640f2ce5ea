/*
 * Internal disposable storage with a replaceable function that returns a file id's last access
 * time, or null.
 */
namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    using System;

    internal interface ICleanableFileStorage : IFileStorage, IDisposable
    {
        Func<string, DateTime?> GetLastAccessTimeMethod { get; set; }
    }
}
