using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using Dalrivex.ImageUploader.AmazonS3.Design;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3;
using Dalrivex.ImageUploader;
using System.Web.UI.Design;
using Dalrivex.ImageUploader.Design;
using System.Security.Permissions;

namespace Dalrivex.ImageUploader {
    /// <summary>
    /// Event data for the all-files-uploaded event. Packages are read from the upload session once,
    /// at construction, so later changes to the session are not seen.
    /// </summary>
    public class AllFilesUploadedEventArgs : EventArgs {
        public Package[] Packages {
            get {
                return this._packages;
            }
        }

        /// <summary>
        /// Flattened view of every package's files, built on first access and cached. Order follows
        /// the packages, then the files within each package. Later calls return the same list
        /// instance, so edits made by a caller are visible to other readers.
        /// </summary>
        public List<UploadedFile> UploadedFiles {
            get {
                if (_uploadedFiles == null) {
                    _uploadedFiles = new List<UploadedFile>();
                    foreach (var package in _packages)
                        foreach (var file in package.UploadedFiles) {
                            _uploadedFiles.Add(file);
                        }
                }
                return _uploadedFiles;
            }
        }
        /// <summary>
        /// Assumes uploadSession is not null and that GetPackages returns a non-null array;
        /// otherwise UploadedFiles would throw when it is enumerated.
        /// </summary>
        internal AllFilesUploadedEventArgs(IUploadSession uploadSession) {
            _packages = uploadSession.GetPackages();
        }

        List<UploadedFile> _uploadedFiles = null;
        Package[] _packages;
    }

    /// <summary>
    /// Text settings for the dialog the client shows while it builds the list of selected files.
    /// Each property is sent to the client through the JavaScript method named in its ClientMethod
    /// attribute.
    /// </summary>
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class AddFilesProgressDialog {
        private string _WaitText;
        private string _TitleText;
        private string _TotalFilesText;
        private string _CurrentFileText;
        private string _CancelButtonText;


        /// <summary>
        /// Text that appears while the client is building the list of files to be selected.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocDefaultValue("addFilesProgressDialog_waitText")]
        [ClientMethod("waitText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public string WaitText {
            get {
                return _WaitText;
            }
            set {
                _WaitText = value;
            }
        }

        /// <summary>
        /// Title text that's shown in the dialog header during the build of the list of selected files. See also WaitText.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocDefaultValue("addFilesProgressDialog_titleText")]
        [ClientMethod("titleText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public string TitleText {
            get {
                return _TitleText;
            }
            set {
                _TitleText = value;
            }
        }

        /// <summary>
        /// Text that is shown along with the total number of files being selected.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocDefaultValue("addFilesProgressDialog_totalFilesText")]
        [ClientMethod("totalFilesText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public string TotalFilesText {
            get {
                return _TotalFilesText;
            }
            set {
                _TotalFilesText = value;
            }
        }

        /// <summary>
        /// Text that is shown along with the name of the file that the client is right now adding to the list of selected files.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocDefaultValue("addFilesProgressDialog_currentFileText")]
        [ClientMethod("currentFileText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public string CurrentFileText {
            get {
                return _CurrentFileText;
            }
            set {
                _CurrentFileText = value;
            }
        }


        /// <summary>
        /// Text that appears on the cancel button.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocDefaultValue("addFilesProgressDialog_cancelButtonText")]
        [ClientMethod("cancelButtonText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public string CancelButtonText {
            get {
                return _CancelButtonText;
            }
            set {
                _CancelButtonText = value;
            }
        }

        /// <summary>
        /// Internal so that only the owning control creates instances; pages set the texts through
        /// the parent property.
        /// </summary>
        internal AddFilesProgressDialog() {
        }
    }
}
