/*
 * Implements the non-generic IDictionary surface and disposal over a native metadata pointer held
 * in a NativeHandle. The collection members take a snapshot of Keys and read each value back
 * through the indexer, so Count, Keys and the indexer must agree. Keys go to native code as UInt32
 * through ConvertKeyToUint and come back from ConvertKeyToObject boxed as Int64. Enumeration is
 * handed to MetadataEnumerator, and Dispose releases the native handle.
 */
using System;
using System.Collections;
using ImagingFramework;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Dalrivex.GraphicsMill.Codecs
{
    public abstract partial class MetadataDictionary : IDictionary, IDisposable
    {
        public virtual Boolean IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public virtual Boolean IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual ICollection Values
        {
            get
            {
                // Copies the keys into an array first and then looks up each one, so the result is
                // a detached snapshot in key order; for example, three keys give a three-element
                // array whose slot i holds the value for key i.
                Object[] internalKeys = new Object[this.Count];

                this.Keys.CopyTo(internalKeys, 0);
                Object[] objArray = new Object[internalKeys.Length];

                for (int i = 0; i < internalKeys.Length; i++)
                {
                    Object key = internalKeys[i];

                    objArray[i] = this[key];
                }

                return objArray;
            }
        }

        public virtual IDictionaryEnumerator GetDictionaryEnumerator()
        {
            return new MetadataEnumerator(this);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return GetDictionaryEnumerator();
        }

        public virtual IEnumerator GetEnumerator()
        {
            return new MetadataEnumerator(this);
        }

        public virtual Boolean IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public virtual Object SyncRoot
        {
            get
            {
                return null;
            }
        }

        public virtual void CopyTo(Array array, Int32 index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof (index), ExceptionMessages.NEGATIVE_INDEX);
            }

            if (array.Rank > 1)
            {
                string _arrayExtraDimension = "array";

                throw new ArgumentException(ExceptionMessages.ARRAY_EXTRA_DIMENSION, _arrayExtraDimension);
            }

            if (index >= array.Length)
            {
                const String _indexExceedsArrayLength = "index";

                throw new ArgumentException(ExceptionMessages.INDEX_EXCEEDS_ARRAY_LENGTH, _indexExceedsArrayLength);
            }

            // Checks that there is room for every entry: with an array of length 5 and index 3,
            // only two slots remain, so three entries throw here. The earlier index >= Length
            // check throws even when Count is zero.
            if (array.Length - index < this.Count)
            {
                const String _icollectionExtraElements = "index";

                throw new ArgumentException(ExceptionMessages.ICOLLECTION_EXTRA_ELEMENTS, _icollectionExtraElements);
            }

            Object[] internalKeys = new Object[Keys.Count];

            Keys.CopyTo(internalKeys, 0);

            for (int i = 0; i < this.Count; i++)
            {
                array.SetValue(this[internalKeys[i]], i + index);
            }

            // Keeps this instance reachable until after the loop, so the native-backed data it
            // wraps stays available while the values are read.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Exposes the raw native pointer taken from the handle; the setter replaces what the
        /// handle holds through reset.
        /// </summary>
        internal unsafe NativeMetadata* InternalDictionary
        {
            get
            {
                var result = _pInternalMetaData.GetNativePointer();
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                _pInternalMetaData.reset(value);
                GC.KeepAlive(this);
            }
        }

        protected UInt32 ConvertKeyToUint(Object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // A key that is not IConvertible fails the cast with InvalidCastException. For
            // standard numeric types, a negative or too-large value throws OverflowException; for
            // example, 271 and 271L both give 271u.
            UInt32 convertedKey = ((IConvertible)key).ToUInt32(CultureInfo.InvariantCulture);
            GC.KeepAlive(this);

            return convertedKey;
        }

        protected Object ConvertKeyToObject(UInt32 key)
        {
            // Boxes the key as Int64 so every UInt32 value fits without losing its sign, and the
            // result converts back through ConvertKeyToUint.
            return (Int64)key;
        }

        private readonly NativeHandle _pInternalMetaData;

        public void DoNothing()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // The handle is disposed only on the explicit path; when disposing is false, nothing
            // is released here.
            if (disposing)
            {
                ((IDisposable)this._pInternalMetaData).Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Skips finalization, since the handle was disposed by the call above.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
