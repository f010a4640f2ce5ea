using System;
using System.ComponentModel;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Provides properties, methods, and events that are required for all  implementations of upload controls in ASP.NET 2.0.
    /// </summary>
    public abstract class BaseUploadControl : BaseControl
    {
        /// <summary>
        /// The handler is created once per control and is configured through the pass-through
        /// properties below before OnLoad runs.
        /// </summary>
        private readonly UploadHandler _uploadHandler = new UploadHandler();

        /// <summary>
        /// Field ID of the control in HTTP request
        /// </summary>
        internal const string ControlIdFieldName = "UploaderID";

        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.BaseUploadControl"/> class
        /// </summary>
        protected BaseUploadControl()
        {
            // Files are not saved to DestinationFolder unless AutoSave is turned on; page code is
            // expected to save them from the events.
            _uploadHandler.AutoSave = false;
            _uploadHandler.EnableRequestValidation = true;
        }

        /// <summary>
        /// Processes an upload POST request addressed to this control, if there is one.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var currentContext = this.Context;

            // Without an HTTP context there is no request to inspect.
            if (currentContext == null) return;

            if (this.Context.Request.HttpMethod == "POST")
            {
                //If request comes from uploader
                string packageGuid = currentContext.Request[PostFields.PackageGuid];

                // A POST without a package GUID is an ordinary postback, not an upload, so it is
                // left to the page.
                if (String.IsNullOrEmpty(packageGuid))
                {
                    return;
                }

                string targetControlId = currentContext.Request[BaseUploadControl.ControlIdFieldName];

                // Several upload controls may share a page; only the one whose ClientID matches
                // the posted UploaderID handles the request.
                if (String.IsNullOrEmpty(targetControlId) || targetControlId != this.TargetUploaderID)
                {
                    return;
                }

                // The handler's events are wired only when this control has subscribers at this
                // point, so handlers attached after OnLoad are never called for this request.
                if (this.FileUploaded != null)
                    _uploadHandler.FileUploaded += new EventHandler<FileUploadedEventArgs>(uh_FileUploaded);

                if (this.AllFilesUploaded != null)
                    _uploadHandler.AllFilesUploaded += new EventHandler<AllFilesUploadedEventArgs>(uh_AllFilesUploaded);

                // ProcessRequest runs after the event wiring so both events can fire during it.
                _uploadHandler.ProcessRequest(currentContext);
            }
        }

        /// <summary>
        /// Occurs when one file is uploaded.
        /// </summary>
        public event EventHandler<FileUploadedEventArgs> FileUploaded;

        /// <summary>
        /// Occurs when all files are uploaded.
        /// </summary>
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;

        private void uh_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            if (this.FileUploaded != null)
            {
                this.FileUploaded(this, e);
            }
        }

        private void uh_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
        {
            if (this.AllFilesUploaded != null)
            {
                this.AllFilesUploaded(this, e);
            }
        }

        #region UploaderHandler properties
        /// <summary>
        /// Indicates whether the upload handler can be run in medium trust mode.
        /// </summary>
        [DefaultValue(false)]
        public bool MediumTrustCompatibility
        {
            get { return _uploadHandler.MediumTrustCompatibility; }
            set { _uploadHandler.MediumTrustCompatibility = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether uploaded files will be automatically saved in the package folder.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoSave
        {
            get { return _uploadHandler.AutoSave; }
            set { _uploadHandler.AutoSave = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies a directory for temporary package files.
        /// </summary>
        public string TempDirectory
        {
            get { return _uploadHandler.TempDirectory; }
            set { _uploadHandler.TempDirectory = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies the destination folder for automatically saved files.
        /// </summary>
        public string DestinationFolder
        {
            get { return _uploadHandler.DestinationFolder; }
            set { _uploadHandler.DestinationFolder = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether UploaderHandler can receive images from ImageUploader Control.
        /// </summary>
        public bool EnableRequestValidation
        {
            get { return _uploadHandler.EnableRequestValidation; }
            set { _uploadHandler.EnableRequestValidation = value; }
        }
        #endregion

        /// <summary>
        /// Compared with the UploaderID field the client posts back.
        /// </summary>
        private string TargetUploaderID
        {
            get { return this.ClientID; }
        }
    }
}
