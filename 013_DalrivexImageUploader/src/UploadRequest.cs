/*
 * A non-visual page control that wraps one UploadHandler, passes its settings straight through,
 * and runs it against the page's HttpContext during Load. Its events are relayed from the handler
 * with the control as sender.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace Dalrivex.ImageUploader
{
    [NonVisualControl(true)]
    [Designer(typeof(Design.UploadRequestDesigner))]
    [DefaultEvent("FileUploaded")]
    public class UploadRequest : Control
    {
        UploadHandler _uploadHandler;

        public UploadRequest()
        {
            _uploadHandler = new UploadHandler();
        }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;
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
        /// Subscription to the handler is decided here, so page handlers attached after Load begins
        /// are not wired up. Settings the control does not expose, such as MediumTrustCompatibility
        /// and EnableRequestValidation, stay false on the handler. A request already processed by
        /// another UploadHandler is skipped through the handler's HttpContext.Items flag.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            HttpContext context = Context;
            if (context == null)
            {
                return;
            }
            UploadHandler h = _uploadHandler;
            if (FileUploaded != null)
            {
                h.FileUploaded += uh_FileUploaded;
            }
            if (AllFilesUploaded != null)
            {
                h.AllFilesUploaded += uh_AllFilesUploaded;
            }
            h.ProcessRequest(context);
        }

        /// <summary>
        /// Re-raises with this control as sender; the handler list is copied first so a concurrent
        /// unsubscribe cannot null it between the check and the call.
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
