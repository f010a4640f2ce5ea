/*
 * Meta entry whose value the client fills from one of the standard POST fields. The Field setter
 * accepts only an exact, case-sensitive name from BaseUploaderExtender.GetStandardPOSTFields.
 */
using System;
using System.Text;
using System.Web.UI;
using System.ComponentModel;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3.Design;

namespace Dalrivex.ImageUploader.AmazonS3 {
    public class PredefinedMetaProperty : MetaProperty {
        private string _field;
        /// <summary>
        /// Gets or sets the standard field whose value is sent as meta data.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [TypeConverter(typeof(FieldConverter))]
        [Browsable(true)]
        [ResDescription("PredefinedMetaProperty_Field")]
        public string Field {
            get {
                return _field;
            }
            set {
                // Null or empty throws at assignment time rather than at pre-render.
                if(String.IsNullOrEmpty(value))
                    throw new InvalidOperationException(String.Format(Resources.Messages.MetaPropertyFieldException, ""));

                string[] standardFields = BaseUploaderExtender.GetStandardPOSTFields();
                bool match = false;
                for (int i = 0; i < standardFields.Length; i++) {
                    if (standardFields[i] == value) {
                        match = true;
                        break;
                    }
                }

                // The error message lists every accepted name, separated by commas, for example
                // "PackageIndex, PackageCount, ...".
                if (!match) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < standardFields.Length; i++) {
                        if (i > 0) sb.Append(", ");
                        sb.Append(standardFields[i]);
                    }
                    throw new InvalidOperationException(String.Format(Resources.Messages.MetaPropertyFieldNotDefinedException, value, sb.ToString()));
                }

                // The value is stored only after a match, so a failed assignment leaves the
                // previous value in place.
                _field = value;
            }
        }
    }
}
