/*
 * Design-time converter for PredefinedMetaProperty.Field. It accepts strings only and offers a
 * closed dropdown of the names returned by BaseUploaderExtender.GetStandardPOSTFields.
 */
using System;
using System.ComponentModel;

namespace Dalrivex.ImageUploader.AmazonS3.Design {
    class FieldConverter : TypeConverter {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value) {
            // Null becomes an empty string, which the Field setter rejects if that string is
            // assigned. Other non-string types raise the standard conversion exception.
            if (value == null)
                return String.Empty;
            if (value.GetType() != typeof(string))
                throw GetConvertFromException(value);

            return (string)value;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            return new StandardValuesCollection(BaseUploaderExtender.GetStandardPOSTFields());
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }
    }
}
