/*
 * Wraps a MetadataDictionary and forwards every property and method unchanged to it, so callers
 * reach the image metadata through the proxy rather than through the object itself. Every call
 * goes through the private TypedObject property, which casts the instance held by the
 * LockableObjectProxy base back to MetadataDictionary. Members come in two parallel sets, plain
 * names and underscore-prefixed names, each forwarding to the like-named member of the wrapped
 * dictionary. Results are returned as received, and the casts on them only restate the type. The
 * one member that changes a value's form is _InternalMetaData, which turns a native metadata
 * pointer into an IntPtr and back.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Represents a central access point to image's metadata grouped by some key.
	/// </summary>
	public class MetadataDictionaryProxy : LockableObjectProxy
	{
		/// <summary>
		/// The wrapped dictionary is handed to the base; the proxy holds no state of its own.
		/// </summary>
		public MetadataDictionaryProxy(MetadataDictionary @object) : base(@object) { }
   
		public System.Boolean IsFixedSize
		{
			// MarshalAs U1 makes the bool marshal as a single byte when called across an interop
			// boundary; the other bool results carry the same attribute.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Boolean __getValue = TypedObject.IsFixedSize;
				return (System.Boolean)(__getValue);
			}
		}

		public System.Boolean IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Boolean __getValue = TypedObject.IsReadOnly;
				return (System.Boolean)(__getValue);
			}
		}

		public System.Object get_Item(System.Object key)
		{
			Object __getValue = TypedObject.get_Item(key);
			return (System.Object)(__getValue);
		}

		public void set_Item(System.Object key, System.Object value)
		{
			TypedObject.set_Item(key, value);
		}

		public System.Collections.ICollection Keys
		{
			get
			{
				ICollection __getValue = TypedObject.Keys;
				return (System.Collections.ICollection)(__getValue);
			}
		}

		public System.Collections.ICollection Values
		{
			get
			{
				ICollection __getValue = TypedObject.Values;
				return (System.Collections.ICollection)(__getValue);
			}
		}

		/// <summary>
		/// This overload passes an array of values for one key, the next a single value; both
		/// forward unchanged and leave duplicate-key handling to the wrapped dictionary.
		/// </summary>
		public void Add(System.Object key, System.Object[] values)
		{
			TypedObject.Add(key, values);
		}

		public void Add(System.Object key, System.Object value)
		{
			TypedObject.Add(key, value);
		}

		public void Clear()
		{
			TypedObject.Clear();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public System.Boolean Contains(System.Object key)
		{
			Boolean __getValue = TypedObject.Contains(key);
			return (System.Boolean)(__getValue);
		}

		public System.Collections.IDictionaryEnumerator GetEnumerator()
		{
			// The cast to IDictionary routes the call through that interface's GetEnumerator,
			// whose entries carry both key and value.
			IDictionaryEnumerator __getValue = ((IDictionary)TypedObject).GetEnumerator();
			return (System.Collections.IDictionaryEnumerator)(__getValue);
		}

		public void Remove(System.Object key)
		{
			TypedObject.Remove(key);
		}

		public System.Int32 Count
		{
			get
			{
				Int32 __getValue = TypedObject.Count;
				return (System.Int32)(__getValue);
			}
		}

		public System.Boolean IsSynchronized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Boolean __getValue = TypedObject.IsSynchronized;
				return (System.Boolean)(__getValue);
			}
		}

		public System.Object SyncRoot
		{
			get
			{
				Object __getValue = TypedObject.SyncRoot;
				return (System.Object)(__getValue);
			}
		}

		public void CopyTo(System.Array array, System.Int32 index)
		{
			TypedObject.CopyTo(array, index);
		}

		/// <summary>
		/// GetItemArray and SetItemArray read and write one key's values as an object array, beside
		/// the single-object get_Item and set_Item.
		/// </summary>
		public System.Object[] GetItemArray(System.Object key)
		{
			Object[] __getValue = TypedObject.GetItemArray(key);
			return (System.Object[])(__getValue);
		}

		public void SetItemArray(System.Object key, System.Object[] value)
		{
			TypedObject.SetItemArray(key, value);
		}

		public System.String GetKeyDescription(System.Object key)
		{
			 String __getValue = TypedObject.GetKeyDescription(key);
			return (System.String)(__getValue);
		}

		public System.String GetItemString(System.Object key)
		{
			String __getValue = TypedObject.GetItemString(key);
			return (System.String)(__getValue);
		}

		/// <summary>
		/// IndexerName renames the indexer's accessors to get__Item and set__Item; under the
		/// default name Item they would clash with the explicit get_Item and set_Item methods
		/// above.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("_Item")]
		public System.Object this[System.Object key]
		{
			get
			{
				Object __getValue = TypedObject[key];
				return (System.Object)(__getValue);
			}
			set
			{
				TypedObject[key] = value;
			}
		}


		public System.Collections.ICollection _Keys
		{
			get
			{
				ICollection __getValue = TypedObject._Keys;
				return (System.Collections.ICollection)(__getValue);
			}
		}

		public System.Collections.ICollection _Values
		{
			get
			{
				ICollection __getValue = TypedObject._Values;
				return (System.Collections.ICollection)(__getValue);
			}
		}

		public void _Add(System.Object key, System.Object[] values)
		{
			TypedObject._Add(key, values);
		}

		public void _Add(System.Object key, System.Object value)
		{
			TypedObject._Add(key, value);
		}

		public void _Clear()
		{
			TypedObject._Clear();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public System.Boolean _Contains(System.Object key)
		{
			Boolean __getValue = TypedObject._Contains(key);
			return (System.Boolean)(__getValue);
		}

		public void _Remove(System.Object key)
		{
			TypedObject._Remove(key);
		}

		public System.Int32 _Count
		{
			get
			{
				Int32 __getValue = TypedObject._Count;
				return (System.Int32)(__getValue);
			}
		}

		public void _CopyTo(System.Array array, System.Int32 index)
		{
			TypedObject._CopyTo(array, index);
		}

		public System.Object[] _GetItemArray(System.Object key)
		{
			Object[] __getValue = TypedObject._GetItemArray(key);
			return (System.Object[])(__getValue);
		}

		public void _SetItemArray(System.Object key, System.Object[] value)
		{
			TypedObject._SetItemArray(key, value);
		}

		public System.String _GetKeyDescription(System.Object key)
		{
			String __getValue = TypedObject._GetKeyDescription(key);
			return (System.String)(__getValue);
		}

		public System.String _GetItemString(System.Object key)
		{
			String __getValue = TypedObject._GetItemString(key);
			return (System.String)(__getValue);
		}

		/// <summary>
		/// The getter wraps the dictionary's native pointer in a new IntPtr; the setter
		/// reinterprets the given IntPtr as a NativeMetadata pointer and stores it, so the value
		/// must point at such a structure.
		/// </summary>
		public unsafe System.IntPtr _InternalMetaData
		{
			get
			{
				IntPtr __getValue = new IntPtr();
				(__getValue) = new IntPtr(TypedObject._InternalMetaData);
				return (System.IntPtr)(__getValue);
			}
			set
			{
				ImagingFramework.NativeMetadata* __refInternalMetaData = (ImagingFramework.NativeMetadata*)( value.ToPointer() );
				TypedObject._InternalMetaData = __refInternalMetaData;
			}
		}

		/// <summary>
		/// Every member repeats this cast; it throws InvalidCastException if the base instance is
		/// not a MetadataDictionary.
		/// </summary>
		private MetadataDictionary TypedObject
		{
			get { return (MetadataDictionary)m_pInstance; }
		}
	}
}
