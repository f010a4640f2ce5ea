/*
 * Expandable converter that shows a FileSettings entry as a one-line summary in the property grid,
 * while its members stay editable beneath it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader.AmazonS3.Design {
    internal sealed class FileSettingsObjectConverter : ExpandableObjectConverter {
        public FileSettingsObjectConverter() { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // Only string targets are supported. With the defaults, the summary reads "Acl =
            // private; Key = ${filename}; MinFileSize = 0; MaxFileSize = 5368709120; StorageClass
            // = ;".
            if (destinationType != typeof(string))
                throw GetConvertToException(value, destinationType);
            
            FileSettings fs = (FileSettings)value;
            string result = String.Format("Acl = {0}; Key = {1}; MinFileSize = {2}; MaxFileSize = {3}; StorageClass = {4};",
                                           fs.Acl, fs.Key, fs.MinFileSize, fs.MaxFileSize, fs.StorageClass);

            return result;
        }
    }
}
