using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3.Design;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using Dalrivex.ImageUploader.AmazonS3;

namespace Dalrivex.ImageUploader.AmazonS3 {
    /// <summary>
    /// A collection of the file settings.
    /// </summary>
    public class FileSettingsCollection : Collection<FileSettings> {
        /// <summary>
        /// Internal so that only the extender creates the collection; pages fill it through markup.
        /// </summary>
        internal FileSettingsCollection() {
        }
    }

    /// <summary>
    /// Settings for one S3 converter. Inner markup elements populate Meta.
    /// </summary>
    [ParseChildren(true, "Meta")]
    [TypeConverter(typeof(FileSettingsObjectConverter))]
    public class FileSettings {
        private string _acl = "private";
        /// <summary>
        /// The Access Control for the uploaded object or file. For Amazon S3, valid values are:
        /// 1) private - Owner gets FULL_CONTROL. No one else has access rights. This is the default setting.
        /// 2) public-read - The AllUsers group gets READ access.
        /// 3) public-read-write - The AllUsers group gets READ and WRITE access. Granting this on a bucket is generally not recommended.
        /// 4) authenticated-read - The AuthenticatedUsers group gets READ access.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("private")]
        [Browsable(true)]
        [TypeConverter(typeof(AclConverter))]
        public string Acl {
            get {
                return _acl;
            }
            // Rejects any value not found in AmazonS3Extender.AclValues, using a case-sensitive
            // exact match.
            set {
                ValidateAclValue(value);
                _acl = value;
            }
        }
        ///<summary>Validates Acl property value</summary>
        ///<param name="value">A value to be validated.</param>
        private void ValidateAclValue(string value) {
            foreach (string format in AmazonS3Extender.AclValues) {
                if (format == value) return;
            }
            throw new ArgumentException(Resources.Messages.IncorrectAclValueException);
        }

        private string _contentType = "";
        /// <summary>
        /// The Content-Type header for the uploaded object.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ContentType {
            get {
                return _contentType;
            }
            set {
                _contentType = value;
            }
        }

        private string _key = "${filename}";
        /// <summary>
        /// The key (also known as either an object or file name) under which the object should be stored.
        /// Only the part of the key before the first '$' character is enforced by the upload policy.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("${filename}")]
        [Browsable(true)]
        public string Key {
            get {
                return _key;
            }
            // Null or empty is rejected, because ConstructPolicy searches the key for '$'.
            set {
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentException(Resources.Messages.IncorrectKeyValueException);

                _key = value;
            }
        }

        private long _minFileSize;
        /// <summary>
        /// Gets or sets the minimum allowed file size in bytes to be uploaded to Amazon S3.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [Browsable(true)]
        public long MinFileSize {
            get {
                return _minFileSize;
            }
            set {
                _minFileSize = value;
            }
        }

        /// <summary>
        /// The default is the S3 limit, which together with MinFileSize 0 means no
        /// content-length-range condition is added.
        /// </summary>
        private long _maxFileSize = AmazonS3Extender.AmazonS3MaxFileSize;
        /// <summary>
        /// Gets or sets the maximum allowed file size in bytes to be uploaded to Amazon S3.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(AmazonS3Extender.AmazonS3MaxFileSize)]
        [Browsable(true)]
        public long MaxFileSize {
            get {
                return _maxFileSize;
            }
            set {
                _maxFileSize = value;
            }
        }

        private string _storageClass = "";
        /// <summary>
        /// The type of storage to use for the object(Amazon S3). Valid values are:
        /// 1) STANDARD - standard storage for frequently accessed data.
        /// 2) STANDARD_IA - Standard Infrequent Access for long-lived, but less frequently accessed data
        /// 3) REDUCED_REDUNDANCY - (not recommended) Reduced Redundancy Storage for noncritical, reproducible data that can be stored with less redundancy than the STANDARD storage class
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        public string StorageClass {
            get {
                return _storageClass;
            }
            set {
                _storageClass = value;
            }
        }

        private string _cacheControl = "";
        /// <summary>
        /// Gets or sets the property used to specify caching behavior for web page requests.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        public string CacheControl {
            get {
                return _cacheControl;
            }
            set {
                _cacheControl = value;
            }
        }

        private string _expires = "";
        /// <summary>
        /// Gets or sets the property used to specify expiration date for file request.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        public string Expires {
            get {
                return _expires;
            }
            set {
                _expires = value;
            }
        }

        /// <summary>
        /// Read-only reference; items are added through markup or the collection editor.
        /// </summary>
        private List<MetaProperty> _meta = new List<MetaProperty>();
        /// <summary>
        /// Collection of the metaproperties.
        /// </summary>
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [Editor(typeof(MetaPropertyListEditor), typeof(UITypeEditor))]
        public List<MetaProperty> Meta {
            get {
                return _meta;
            }
        }

    }
}
