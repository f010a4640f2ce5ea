namespace Dalrivex.GraphicsMill.Codecs {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    public class IptcDictionary : MetadataDictionary {
        /// <summary>
        /// Accepts a raw native pointer as an IntPtr and rejects a null one before storing it. The
        /// flag is set only after the store succeeds, so any exception on the way calls cko() in
        /// the finally block before it propagates.
        /// </summary>
        public unsafe IptcDictionary(IntPtr iptc) {
            bool flag = false;
            try {
                // A zero IntPtr must be refused here, because every later read of the stored
                // pointer assumes it addresses live IPTC storage.
                if (iptc.ToPointer() == null) {
                    throw new ArgumentNullException("iptc");
                }
                // The storage is kept under the shared cr* pointer type, so later reads cast it
                // back to IptcDataStorage*.
                this.m_pInternalMetaData = (ImagingFramework.cr*) iptc.ToPointer();
                flag = true;
            }
            finally {
                // The flag stays false only when the try block left early through an exception. A
                // successful construction never reaches cko().
                if (!flag) {
                    this.cko();
                }
            }
        }
        
        /// <summary>
        /// Internal overload for callers that already hold a typed IptcDataStorage pointer. It
        /// follows the same null check and the same cleanup on failure as the IntPtr overload.
        /// </summary>
        internal unsafe IptcDictionary(ImagingFramework.IptcDataStorage* iptc) {
            bool flag = false;
            try {
                if (iptc == null) {
                    throw new ArgumentNullException("iptc");
                }
                // Stored under the shared cr* type. get__InternalMetaData casts it back, so the
                // two pointer types must keep referring to the same storage.
                this.m_pInternalMetaData = (ImagingFramework.cr*) iptc;
                flag = true;
            }
            finally {
                if (!flag) {
                    this.cko();
                }
            }
        }

        /// <summary>
        /// Locked read of the native pointer. Unlock runs in the finally block, so an exception
        /// while reading never leaves the object locked. Only the pointer read is guarded; the
        /// storage it points to can change after Unlock.
        /// </summary>
        internal unsafe ImagingFramework.IptcDataStorage* get_InternalMetaData() {
            checked {
                // Lock must come before the try block. If Lock itself throws, Unlock does not run
                // and never releases a lock this call did not take.
                this.Lock();
                ImagingFramework.IptcDataStorage* storagePtr;
                try {
                    storagePtr = this.get__InternalMetaData();
                }
                finally {
                    this.Unlock();
                }
                return storagePtr;
            }
        }

        /// <summary>
        /// Unlocked variant. Callers must already hold the lock, or must accept a read that is not
        /// synchronized with other users of this object.
        /// </summary>
        internal unsafe ImagingFramework.IptcDataStorage* get__InternalMetaData() {
            checked {
                // Plain reinterpretation of the stored pointer. The cast adds no check that the
                // storage really is IPTC data.
                ImagingFramework.IptcDataStorage* pptr = (ImagingFramework.IptcDataStorage*) this.m_pInternalMetaData;
                return pptr;
            }
        }

        public void cls()
        {
            System.GC.SuppressFinalize(this);
            typeof(object).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
        }

        #region Constants
        /// <summary>
        /// An IPTC metadata key that identifies author of the image.
        /// </summary>
        public static readonly long Byline = 592;

        /// <summary>
        /// An IPTC metadata key that identifies author position of the image.
        /// </summary>
        public static readonly long BylineTitle = 597;

        /// <summary>
        /// An IPTC metadata key that identifies credits of the image.
        /// </summary>
        public static readonly long Credit = 622;

        /// <summary>
        /// An IPTC metadata key that identifies source of the image.
        /// </summary>
        public static readonly long Source = 627;

        /// <summary>
        /// An IPTC metadata key that identifies title of the image.
        /// </summary>
        public static readonly long ObjectName = 517;

        /// <summary>
        /// An IPTC metadata key that identifies capture date of the image.
        /// </summary>
        public static readonly long DateCreated = 567;

        /// <summary>
        /// An IPTC metadata key that identifies city of the image.
        /// </summary>
        public static readonly long City = 602;

        /// <summary>
        /// An IPTC metadata key that identifies state of the image.
        /// </summary>
        public static readonly long State = 607;

        /// <summary>
        /// An IPTC metadata key that identifies country of the image.
        /// </summary>
        public static readonly long Country = 613;

        /// <summary>
        /// An IPTC metadata key that identifies original transmission reference of the image.
        /// </summary>
        public static readonly long OriginalTransmissionReference = 615;

        /// <summary>
        /// An IPTC metadata key that identifies copyright of the image.
        /// </summary>
        public static readonly long CopyrightNotice = 628;

        /// <summary>
        /// An IPTC metadata key that identifies description of the image.
        /// </summary>
        public static readonly long Caption = 632;

        /// <summary>
        /// An IPTC metadata key that identifies description author of the image.
        /// </summary>
        public static readonly long Writer = 634;

        /// <summary>
        /// An IPTC metadata key that identifies headline of the image.
        /// </summary>
        public static readonly long Headline = 617;

        /// <summary>
        /// An IPTC metadata key that identifies special instructions of the image.
        /// </summary>
        public static readonly long SpecialInstructions = 552;

        /// <summary>
        /// An IPTC metadata key that identifies category of the image.
        /// </summary>
        public static readonly long Category = 527;

        /// <summary>
        /// An IPTC metadata key that identifies supplementary categories of the image.
        /// </summary>
        public static readonly long SupplementaryCategory = 532;

        /// <summary>
        /// An IPTC metadata key that identifies keywords of the image.
        /// </summary>
        public static readonly long Keyword = 537;

        /// <summary>
        /// An IPTC metadata key that identifies urgency rating of the image.
        /// </summary>
        public static readonly long Urgency = 522;
        #endregion

    }

    /// <summary>
    /// Callers linking to this proxy must be signed with the matching strong-name public key. Under
    /// the LinkDemand the check runs when the caller is linked, not on each call.
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
    public class MetadataDictionaryProxy : LockableObjectProxy {
            
        public MetadataDictionaryProxy(Codecs.MetadataDictionary @object) : base(@object) {
        }

        public System.Boolean IsFixedSize {
            // U1 marshals the bool as a single byte for native or COM callers, instead of the
            // default four-byte BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                System.Boolean returnValue = this.TypedObject.IsFixedSize;
                return returnValue;
            }
        }

        public System.Boolean IsReadOnly {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                System.Boolean returnValue = this.TypedObject.IsReadOnly;
                return returnValue;
            }
        }

        /// <summary>
        /// Marked SpecialName so the pair can be bound as the accessors of an Item property by
        /// callers that look for that name.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public System.Object get_Item(System.Object key) {
            System.Object returnValue = this.TypedObject.get_Item(key);
            return returnValue;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void set_Item(System.Object key, System.Object value) {
            this.TypedObject.set_Item(key, value);
        }

        public System.Collections.ICollection Keys {
            get {
                System.Collections.ICollection returnValue = this.TypedObject.Keys;
                return returnValue;
            }
        }

        public System.Collections.ICollection Values {
            get {
                System.Collections.ICollection returnValue = this.TypedObject.Values;
                return returnValue;
            }
        }

        /// <summary>
        /// Overload that stores several values under one key. The single-value overload below takes
        /// a plain object, so an array must be passed as object[] to reach this one.
        /// </summary>
        public void Add(System.Object key, System.Object[] values) {
            this.TypedObject.Add(key, values);
        }

        public void Add(System.Object key, System.Object value) {
            this.TypedObject.Add(key, value);
        }

        public void Clear() {
            this.TypedObject.Clear();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public System.Boolean Contains(System.Object key) {
            System.Boolean returnValue = this.TypedObject.Contains(key);
            return returnValue;
        }

        public System.Collections.IDictionaryEnumerator GetEnumerator() {
            // The explicit IDictionary cast selects that interface's enumerator rather than any
            // other GetEnumerator the wrapped type might expose.
            System.Collections.IDictionaryEnumerator returnValue = ((System.Collections.IDictionary)(this.TypedObject)).GetEnumerator();
            return returnValue;
        }

        public void Remove(System.Object key) {
            this.TypedObject.Remove(key);
        }

        public System.Int32 Count {
            get {
                System.Int32 returnValue = this.TypedObject.Count;
                return returnValue;
            }
        }

        public System.Boolean IsSynchronized {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                System.Boolean returnValue = this.TypedObject.IsSynchronized;
                return returnValue;
            }
        }

        public System.Object SyncRoot {
            get {
                System.Object returnValue = this.TypedObject.SyncRoot;
                return returnValue;
            }
        }

        public void CopyTo(System.Array array, System.Int32 index) {
            this.TypedObject.CopyTo(array, index);
        }

        public System.Object[] GetItemArray(System.Object key) {
            System.Object[] returnValue = this.TypedObject.GetItemArray(key);
            return returnValue;
        }

        public void SetItemArray(System.Object key, System.Object[] value) {
            this.TypedObject.SetItemArray(key, value);
        }

        public System.String GetKeyDescription(System.Object key) {
            System.String returnValue = this.TypedObject.GetKeyDescription(key);
            return returnValue;
        }

        public System.String GetItemString(System.Object key) {
            System.String returnValue = this.TypedObject.GetItemString(key);
            return returnValue;
        }

        /// <summary>
        /// The indexer is renamed to _Item so its compiled name does not clash with the get_Item
        /// and set_Item methods declared above.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("_Item")]
        public System.Object this[System.Object key] {
            get {
                return this.TypedObject[key];
            }
            set {
                this.TypedObject[key] = value;
            }
        }
            
        /// <summary>
        /// The underscore members forward to the matching underscore members of the wrapped
        /// dictionary, not to the public names above. Keep each pair pointing at its own
        /// counterpart.
        /// </summary>
        public System.Collections.ICollection _Keys {
            get {
                System.Collections.ICollection returnValue = this.TypedObject._Keys;
                return returnValue;
            }
        }

        public System.Collections.ICollection _Values {
            get {
                System.Collections.ICollection returnValue = this.TypedObject._Values;
                return returnValue;
            }
        }

        public void _Add(System.Object key, System.Object[] values) {
            this.TypedObject._Add(key, values);
        }

        public void _Add(System.Object key, System.Object value) {
            this.TypedObject._Add(key, value);
        }

        public void _Clear() {
            this.TypedObject._Clear();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public System.Boolean _Contains(System.Object key) {
            System.Boolean returnValue = this.TypedObject._Contains(key);
            return returnValue;
        }


        public void _Remove(System.Object key) {
            this.TypedObject._Remove(key);
        }

        public System.Int32 _Count {
            get {
                System.Int32 returnValue = this.TypedObject._Count;
                return returnValue;
            }
        }

        public void _CopyTo(System.Array array, System.Int32 index) {
            this.TypedObject._CopyTo(array, index);
        }

        public System.Object[] _GetItemArray(System.Object key) {
            System.Object[] returnValue = this.TypedObject._GetItemArray(key);
            return returnValue;
        }

        public void _SetItemArray(System.Object key, System.Object[] value) {
            this.TypedObject._SetItemArray(key, value);
        }

        public System.String _GetKeyDescription(System.Object key) {
            System.String returnValue = this.TypedObject._GetKeyDescription(key);
            return returnValue;
        }

        public System.String _GetItemString(System.Object key) {
            System.String returnValue = this.TypedObject._GetItemString(key);
            return returnValue;
        }

        #region InternalMetaData
        /// <summary>
        /// The native metadata pointer crosses this boundary as an IntPtr so that callers need no
        /// unsafe code. The setter replaces the wrapped dictionary's pointer without taking
        /// ownership of the old storage here.
        /// </summary>
        public unsafe System.IntPtr _InternalMetaData {
            get {
                System.IntPtr returnValue = new System.IntPtr(this.TypedObject._InternalMetaData);
                return returnValue;
            }
            set {
                // The value is converted through ToPointer to the shared cr* type. A zero IntPtr
                // is passed on unchanged as a null pointer.
                this.TypedObject._InternalMetaData = (ImagingFramework.cr*)((System.IntPtr)value).ToPointer();
            }
        }
        #endregion        
        
        /// <summary>
        /// A cast on every access. If m_pInstance is not a MetadataDictionary, each forwarded call
        /// throws InvalidCastException.
        /// </summary>
        private Codecs.MetadataDictionary TypedObject {
            get {
                return (Codecs.MetadataDictionary)m_pInstance;
            }
        }
    }
}
