using System;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Provides data for the ImageUploader. FileUploaded event.</para>
    /// </summary>
    public class FileUploadedEventArgs : EventArgs
    {
        private UploadedFile _uploadedFile;

        internal FileUploadedEventArgs(UploadedFile uploadedFile)
        {
            _uploadedFile = uploadedFile;
        }
 
        /// <summary>
        /// <para>Gets the uploaded file.</para>
        /// </summary>
        public UploadedFile UploadedFile
        {
            get
            {
                return _uploadedFile;
            }
        }
    }
}
