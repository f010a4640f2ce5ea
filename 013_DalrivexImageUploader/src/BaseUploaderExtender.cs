/*
 * Base for extenders that configure an Uploader. It resolves TargetControlID to that Uploader and
 * caches the result per ID. It also supplies the standard POST field names that predefined meta
 * properties may reference.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Dalrivex.ImageUploader.Design;
using System.Web.UI.WebControls;
using System.Globalization;
using Dalrivex.ImageUploader.Resources;
using System.ComponentModel;
using System.Security.Permissions;

namespace Dalrivex.ImageUploader {
    public abstract class BaseUploaderExtender : BaseExtender {
        /// <summary>
        /// Cache of resolved uploaders keyed by ID. Each distinct ID is searched in the control
        /// tree once per extender instance.
        /// </summary>
        Dictionary<string, Uploader> _targetControls = new Dictionary<string, Uploader>();

        public BaseUploaderExtender() {
        }

        /// <summary>
        /// Overridden only to narrow IDReferenceProperty to Uploader, so the designer offers just
        /// Uploader IDs.
        /// </summary>
        [Browsable(true)]
        [IDReferenceProperty(typeof(Uploader))]
        public override string TargetControlID {
            get {
                return base.TargetControlID;
            }
            set {
                base.TargetControlID = value;
            }
        }

        protected Uploader TargetControl {
            get {
                return FindControlHelper(TargetControlID);
            }
        }

        /// <summary>
        /// Finds server-side Uploader control using specified ID.
        /// </summary>
        /// <param name="targetControlID">ID of the server control.</param>
        /// <returns>Returns instance of the Uploader control.</returns>
        private Uploader FindControlHelper(String targetControlID) {
            // The search starts from Parent, so the Uploader must be reachable from the extender's
            // parent's naming container. A missing control, or one that is not an Uploader, throws
            // with the ID in the message. A null ID makes the dictionary lookup throw
            // ArgumentNullException.
            Uploader targetControl;
            if (_targetControls.ContainsKey(targetControlID))
                return _targetControls[targetControlID];
            else {
                targetControl = Parent.FindControl(targetControlID) as Uploader;
                if (targetControl == null) throw new InvalidOperationException(String.Format(
                    CultureInfo.InvariantCulture,
                    Resources.Messages.CanNotLocateUploaderException, targetControlID));

                // Only successful lookups reach the cache, because a failure throws before this
                // line.
                _targetControls.Add(targetControlID, targetControl);
                return targetControl;
            }
        }

        /// <summary>
        /// Returns a new array on each call, so a caller's changes never affect others. Names
        /// containing [ItemIndex] or [ConverterIndex] are templates with placeholders, such as
        /// SourceWidth_[ItemIndex]. PredefinedMetaProperty compares against these exact strings.
        /// </summary>
        internal static string[] GetStandardPOSTFields() {
            return new string[] {
                "PackageIndex",
                "PackageCount",
                "PackageGuid",
                "PackageFileCount",
                "SourceName_[ItemIndex]",
                "SourceSize_[ItemIndex]",
                "SourceCreatedDateTime_[ItemIndex]",
                "SourceLastModifiedDateTime_[ItemIndex]",
                "SourceCreatedDateTimeLocal_[ItemIndex]",
                "SourceLastModifiedDateTimeLocal_[ItemIndex]",
                "SourceWidth_[ItemIndex]",
                "SourceHeight_[ItemIndex]",
                "SourceXResolution_[ItemIndex]",
                "SourceYResolution_[ItemIndex]",
                "CropBounds_[ItemIndex]",
                "File[ConverterIndex]Mode_[ItemIndex]",
                "File[ConverterIndex]Name_[ItemIndex]",
                "File[ConverterIndex]Size_[ItemIndex]",
                "File[ConverterIndex]Width_[ItemIndex]",
                "File[ConverterIndex]Height_[ItemIndex]",
                "Angle_[ItemIndex]",
                "Description_[ItemIndex]",
                "Tag_[ItemIndex]"
            };
        }
    }
}
