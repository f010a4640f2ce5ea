/*
 * Meta entry with a fixed string value. BuildMetaProperties emits it as name and value, and the
 * policy allows it as x-amz-meta-<Name>.
 */
using System.Web.UI;
using System.ComponentModel;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3.Design;

namespace Dalrivex.ImageUploader.AmazonS3 {
    public class CustomMetaProperty : MetaProperty {
        private string _value;
        /// <summary>
        /// Gets or sets custom meta data value.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Browsable(true)]
        [ResDescription("CustomMetaProperty_Value")]
        public string Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }
    }
}
