using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    public abstract partial class MetadataDictionary
    {
        /// <summary>Copies the items of another dictionary without running the Add rules of derived dictionaries.</summary>
        private protected void CopyFrom(MetadataDictionary source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            foreach (DictionaryEntry entry in source._items)
                _items[entry.Key] = entry.Value is ICloneable ? ((ICloneable)entry.Value).Clone() : entry.Value;
        }
    }

    /// <summary>Enumerates the items of a metadata dictionary.</summary>
    internal sealed class MetadataEnumerator : IDictionaryEnumerator
    {
        private readonly IDictionaryEnumerator _inner;

        public MetadataEnumerator(MetadataDictionary dictionary)
        {
            Hashtable snapshot = new Hashtable();
            foreach (object key in dictionary.Keys)
                snapshot[key] = dictionary[key];
            _inner = snapshot.GetEnumerator();
        }

        public DictionaryEntry Entry { get { return _inner.Entry; } }

        public object Key { get { return _inner.Key; } }

        public object Value { get { return _inner.Value; } }

        public object Current { get { return _inner.Current; } }

        public bool MoveNext() { return _inner.MoveNext(); }

        public void Reset() { _inner.Reset(); }
    }

    public sealed partial class ExifDictionary
    {
        public ExifDictionary()
        {
        }

        public ExifDictionary(ExifDictionary source)
        {
            CopyFrom(source);
        }
    }

    public sealed partial class IptcDictionary
    {
        public IptcDictionary()
        {
        }

        private IptcDictionary(IptcDictionary source)
        {
            CopyFrom(source);
        }
    }

    public sealed partial class AdobeResourceDictionary
    {
        public AdobeResourceDictionary()
        {
        }

        private AdobeResourceDictionary(AdobeResourceDictionary source)
        {
            CopyFrom(source);
        }
    }
}
