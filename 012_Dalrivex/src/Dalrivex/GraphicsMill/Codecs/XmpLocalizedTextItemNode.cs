/*
 * Represents an XMP leaf node that holds only a single string value. It has no children and no
 * namespace: Count is zero, enumeration yields nothing, CopyTo writes nothing, and ToString
 * returns the stored value.
 */
using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed class XmpLocalizedTextItemNode : XmpNode
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override XmpNamespace Namespace
        {
            get { return null; }
        }

        public override Int32 Count
        {
            get { return 0; }
        }

        public override bool IsSynchronized
        {
            get { return true; }
        }

        public override object SyncRoot
        {
            get { return null; }
        }

        public sealed override void CopyTo(Array array, Int32 index)
        {
        }

        public sealed override IEnumerator GetEnumerator()
        {
            // Enumerating a new empty array yields no elements, which matches Count of zero.
            return new object[0].GetEnumerator();
        }

        public sealed override string ToString()
        {
            // Returns the raw value, so a node whose Value was never set yields null.
            return _value;
        }
    }
}
