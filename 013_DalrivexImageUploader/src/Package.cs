using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Represents an abstract package
    /// <see cref="Dalrivex.ImageUploader.ConvertedPackage"/>.
    /// </summary>
    public abstract class Package
    {
        #region Properties
        /// <summary>
        /// Determines whether the file transfer has succeeded.
        /// </summary>
        internal abstract bool Completed { get; }

        /// <summary>
        /// Gets the number of all packages has already been sent to the server.
        /// </summary>
        public abstract int PackageCount { get;}

        /// <summary>
        /// Gets a collection of the Uploader control form data field name/value pairs by passing the form's information to the server.
        /// </summary>
        public abstract NameValueCollection PackageFields { get; }

        /// <summary>
        /// Gets the total number of the files in the package.
        /// </summary>
        public abstract int PackageFileCount { get; }

        /// <summary>
        /// Gets a Guid of the package.
        /// </summary>
        public abstract Guid PackageGuid { get; }

        /// <summary>
        /// Gets the additional index of the package.
        /// </summary>
        public abstract int PackageIndex { get; }

        /// <summary>
        /// Gets uploaded files collection.
        /// </summary>
        public abstract ReadOnlyCollection<UploadedFile> UploadedFiles { get; }

        /// <summary>
        /// Gets an upload session instance.
        /// </summary>
        internal abstract IUploadSession UploadSession { get; }
        #endregion
    }
}
