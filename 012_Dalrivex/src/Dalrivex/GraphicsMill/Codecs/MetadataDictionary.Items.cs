using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    public abstract partial class MetadataDictionary
    {
        private readonly Hashtable _items = new Hashtable();

        protected MetadataDictionary()
        {
            _pInternalMetaData = new NativeHandle();
        }

        /// <summary>Creates a dictionary over a metadata block of the engine.</summary>
        private protected unsafe MetadataDictionary(ImagingFramework.NativeMetadata* metadata)
            : this()
        {
            _pInternalMetaData.reset(metadata);
        }

        public virtual int Count
        {
            get { return _items.Count; }
        }

        public virtual ICollection Keys
        {
            get { return _items.Keys; }
        }

        public virtual object this[object key]
        {
            get
            {
                if (key == null)
                    throw new ArgumentNullException("key");
                if (!_items.ContainsKey(key))
                    throw new ArgumentException(ExceptionMessages.DICTIONARY_ITEM_NOT_EXISTS, "key");
                return _items[key];
            }
            set
            {
                if (key == null)
                    throw new ArgumentNullException("key");
                _items[key] = value;
            }
        }

        /// <summary>Adds an item; a key already present throws.</summary>
        public virtual void Add(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (_items.ContainsKey(key))
                throw new ArgumentException(ExceptionMessages.DICTIONARY_ITEM_EXISTS, "key");
            _items.Add(key, value);
        }

        /// <summary>Adds an item of several values.</summary>
        public virtual void Add(object key, object[] values)
        {
            if (values == null)
                throw new ArgumentNullException("values");
            Add(key, (object)values);
        }

        public virtual void Clear()
        {
            _items.Clear();
        }

        /// <summary>Gets the values of an item: the values it was added with, or its one value as an array of one.</summary>
        public virtual object[] GetItemArray(object key)
        {
            object value = this[key];
            object[] values = value as object[];
            return values ?? new object[] { value };
        }

        public virtual bool Contains(object key)
        {
            return key != null && _items.ContainsKey(key);
        }

        public virtual void Remove(object key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            _items.Remove(key);
        }
    }
}
