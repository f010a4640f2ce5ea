/*
 * Collection editor for FileSettings.Meta. It lets the designer add either a CustomMetaProperty or
 * a PredefinedMetaProperty, one item at a time.
 */
using System;
using System.ComponentModel.Design;

namespace Dalrivex.ImageUploader.AmazonS3.Design {
    class MetaPropertyListEditor : CollectionEditor {
        public MetaPropertyListEditor(Type type)
            : base(type) {

        }

        protected override bool CanSelectMultipleInstances() {
            return false;
        }

        protected override Type[] CreateNewItemTypes() {
            return new Type[] { typeof(CustomMetaProperty), typeof(PredefinedMetaProperty) };
        }
    }
}
