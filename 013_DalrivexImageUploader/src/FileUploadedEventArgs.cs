using System;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Provides data for the event that occurs when one file is uploaded.
    /// </summary>
    public class FileUploadedEventArgs : EventArgs
    {
        private UploadedFile _uploadedFile;

        /// <summary>
        /// Only this assembly creates the event data.
        /// </summary>
        internal FileUploadedEventArgs(UploadedFile uploadedFile)
        {
            _uploadedFile = uploadedFile;
        }

        /// <summary>
        /// Gets the uploaded file.
        /// </summary>
        public UploadedFile UploadedFile
        {
            get { return _uploadedFile; }
        }
    }
}
