/*
 * Non-visual page control that owns one UploadHandler. It passes its settings straight through to
 * that handler and runs it during the control's Load phase. Events are forwarded with the control
 * as sender, so page code can handle uploads declaratively without registering a separate HTTP
 * handler.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;

    using Design;

    /// <summary>
    /// Marks the control as non-visual for the designer and makes FileUploaded the event that the
    /// designer wires by default.
    /// </summary>
    [Designer(typeof(ImageUploader.Design.UploadRequestDesigner))]
    [NonVisualControl(true)]
    [DefaultEvent("FileUploaded")]
    public class UploadRequest : Control
    {
        /// <summary>
        /// Created with the control. Property setters write into it, so values set in markup or
        /// before OnLoad reach the handler that processes the request.
        /// </summary>
        private UploadHandler _uploadHandler;

        public UploadRequest()
        {
            // The UploadHandler constructor preprocesses the current request, so creating this
            // control does the same.
            _uploadHandler = new UploadHandler();
        }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;

        /// <summary>
        /// Passes through to the handler, whose constructor sets a 15-minute default.
        /// </summary>
        public TimeSpan CacheAliveTimeout
        {
            get
            {
                return _uploadHandler.CacheAliveTimeout;
            }

            set 
            {
                _uploadHandler.CacheAliveTimeout = value;
            }
        }

        /// <summary>
        /// Indicates whether the uploaded files should be automatically saved to the server
        /// in the <see cref="UploadRequest.DestinationFolder">destination folder</see>.
        /// </summary>
        public bool AutoSave
        {
            get
            {
                return _uploadHandler.AutoSave;
            }

            set
            {
                _uploadHandler.AutoSave = value;
            }
        }

        /// <summary>
        /// Specifies the name of the folder where files should be uploaded.
        /// </summary>
        public string DestinationFolder
        {
            get
            {
                return _uploadHandler.DestinationFolder;
            }

            set
            {
                _uploadHandler.DestinationFolder = value;
            }
        }

        public string TempDirectory
        {
            get
            {
                return _uploadHandler.TempDirectory;
            }

            set
            {
                _uploadHandler.TempDirectory = value;
            }
        }

        /// <summary>
        /// base.OnLoad runs first and raises Load. Anything subscribed in a Load handler is
        /// therefore counted when deciding which handler events to wire. Subscribers added after
        /// this point are not wired.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            HttpContext context = Context;
            // Without an HttpContext there is no request to process, so nothing is wired or run.
            if (context == null)
            {
                return;
            }

            UploadHandler uh = _uploadHandler;
            if (FileUploaded != null)
            {
                uh.FileUploaded += uh_FileUploaded;
            }

            if (AllFilesUploaded != null)
            {
                uh.AllFilesUploaded += uh_AllFilesUploaded;
            }

            // The handler itself ignores non-POST requests and requests already marked as
            // processed, so this call is a no-op on normal page views.
            uh.ProcessRequest(context);
        }

        /// <summary>
        /// Re-raises the handler's event with this control as sender.
        /// </summary>
        private void uh_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            EventHandler<FileUploadedEventArgs> handler = FileUploaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void uh_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
        {
            EventHandler<AllFilesUploadedEventArgs> handler = AllFilesUploaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
