/*
 * Abstract base for S3 meta entries. Name becomes the x-amz-meta-<Name> suffix in the upload
 * policy, and pre-render validation requires it to be non-empty and unique within one file.
 */
using System.Web.UI;
using System.ComponentModel;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3.Design;
using System.ComponentModel.Design.Serialization;

namespace Dalrivex.ImageUploader.AmazonS3 {
    public abstract class MetaProperty {
        protected MetaProperty() { }
        private string _name;
        /// <summary>
        /// Gets or sets the property id.
        /// <remarks>
        /// Use any string.
        /// </remarks>
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        [ResDescription("MetaProperty_Name")]
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        /// <summary>
        /// Collection editor lists show the concrete type name, such as CustomMetaProperty, rather
        /// than Name.
        /// </summary>
        public override string ToString() {
            return GetType().Name;
        }
    }
}
