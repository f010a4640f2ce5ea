namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Collections.Specialized;
    using System.Web;

    using Resources;

    /// <summary>
    /// Provides data for the <see cref="UploadHandler.FileUploaded">UploadHandler.FileUploaded</see> event.
    /// </summary>
    public class FileUploadedEventArgs : EventArgs
    {
        internal FileUploadedEventArgs(UploadedFile file)
        {
            UploadedFile = file;
        }

        /// <summary>
        /// Gets a reference to the uploaded file.
        /// </summary>
        public UploadedFile UploadedFile
        {
            get; private set;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="UploadHandler.AllFilesUploaded">UploadHandler.AllFilesUploaded</see> event.
    /// </summary>
    public class AllFilesUploadedEventArgs : EventArgs
    {
        private Package[] _packages;
        private NameValueCollection _fields;
        private HttpFileCollection _files;

        /// <summary>
        /// Captures the session at construction. Packages is a copy of the array, while Fields and
        /// Files share the session's collections.
        /// </summary>
        internal AllFilesUploadedEventArgs(IUploadSession uploadSession)
        {
            _packages = uploadSession.GetPackages();
            _fields = uploadSession.GetRequestFields();
            _files = uploadSession.GetRequestFiles();
            AutoSaved = false;
        }

        /// <summary>
        /// Gets a value indicating whether the uploaded files were automatically saved to the destination folder.
        /// </summary>
        public bool AutoSaved
        {
            get; set;
        }

        /// <summary>
        /// Gets a list of the packages of the uploaded files.
        /// </summary>
        public Package[] Packages
        {
            // Each read returns a new shallow array copy, so replacing entries does not affect
            // other readers.
            get { return (Package[])_packages.Clone(); }
        }

        /// <summary>
        /// Gets the collection of form fields.
        /// </summary>
        /// <returns>A <see cref="T:System.Collections.Specialized.NameValueCollection" />
        /// of form fields.</returns>
        public NameValueCollection Fields
        {
            get { return _fields; }
        }

        /// <summary>
        /// Gets the collection of uploaded files.
        /// </summary>
        /// <returns>A <see cref="T:System.Web.HttpFileCollection" /> object that represents uploaded files.</returns>
        public HttpFileCollection Files
        {
            get { return _files; }
        }
    }
}
