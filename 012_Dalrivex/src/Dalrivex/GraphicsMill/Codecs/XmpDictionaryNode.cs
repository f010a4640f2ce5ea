using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Represents a dictionary of XMP nodes.</summary>
	/// <remarks>
	/// <para>
	/// Dictionary nodes can containt XMP value, array, or structure nodes of any sort with exceptions: 
	/// Structure nodes cannot hold qualifiers and whole array cannot hold an arbitrary XMP qualifier node.
	/// </para>
	/// <para>
	/// Dictionary node can neither appear in other array nodes nor be a part of XMP node tree. 
	/// This requirement is neccessary
	/// to preserve integrity of XMP (please refer to the XMP specification for more information).
	/// </para>
	/// </remarks>
	public abstract partial class XmpDictionaryNode: XmpNode, IXmpDictionary
	{
		/// <summary>
		/// Gets the number of items contained in the dictionary.
		/// </summary>
		/// <returns>
		/// The number of items contained in the dictionary.
		/// </returns>
		public override int Count 
		{ 
			get 
			{ 
				// Same pattern as the array node: lock here, then delegate to the unlocked
				// underscore members.
				Lock();
				try
				{
					return _Count;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether node is synchronized (thread safe).
		/// </summary>
		/// <returns>
		/// Always returns <b>true</b>.</returns>
		public override bool IsSynchronized
		{
			get 
			{ 
				return true; 
			}
		}

        /// <summary>
        /// This is faked interface property.
        /// </summary>
        public override object SyncRoot
        {
            get
            {
                return null;
            }
        }

		/// <summary>
		/// Copies the node to an Array, starting at a specified index.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the items copied
		/// from this <see cref="XmpDictionaryNode"/>. The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <exception cref="ArgumentNullException"><i>array</i> is null. </exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is less than zero. </exception>
		/// <exception cref="ArgumentException">
		/// <i>array</i> is multidimensional.
		/// -or-
		/// The number of items exceeds the number of elements that the destination array can contain.
		/// -or-
		/// The type of the source ICollection cannot be cast automatically to the type of the destination array. </exception>
		public override void CopyTo(Array array, int index)
		{
			Lock();
			try
			{
				_CopyTo(array, index);
			}
			finally
			{
				Unlock();
			}
		}

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            Lock();
            try
            {
                // Only creating the enumerator is locked; the iteration that follows runs without
                // the lock.
                return _GetNodeEnumerator();
            }
            finally
            {
                Unlock();
            }
        }

		/// <summary>
		/// Gets a value indicating whether this <see cref="XmpDictionaryNode"/> has a fixed number of items.
		/// </summary>
		/// <value>
		/// Currently will always have a false value.
		/// </value>
		public override bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="XmpDictionaryNode"/> is read-only.
		/// </summary>
		/// <value>
		/// Currently will always have a false value.
		/// </value>
		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Gets or sets the item with the specified key.
        /// </summary>
        /// <param name="key">A zero-based key of an item to get or set.</param>
        /// <remarks>
        /// This method is designed to be used with Count method. 
        /// To iterate all the elements use XmpDictionaryEnumerator.
        /// This method is slow because of underlying hashtable
        /// complex structure and should be used only to
        /// iterate elements when knowing the count of them.</remarks>
        public override object get_Item(object key)
        {
            Lock();
            try
            {
                return this[key];
            }
            finally
            {
                Unlock();
            }
        }

		/// <summary>
		/// Gets or sets the item with the specified key.
		/// </summary>
		/// <param name="key">A zero-based key of an item to get or set.</param>
        /// <param name="value">If the item being added already exists in other node, <b>ArgumentException</b> is thrown.</param>
        /// <exception cref="ArgumentNullException"><i>key</i> is null.</exception>
        /// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
        /// <exception cref="ArgumentException">
        /// <i>key</i> doesn't match the node name.
        /// -OR-
        /// Item being assigned does not implement XmpNode.
        /// -OR-
        /// Item being assigned is a qualifier node.
        /// -OR-
        /// Item being assigned has a name.
        /// -OR-
        /// Item being assigned has a namespace.
        /// -OR-
        /// Assignment of the item would create a cycle in XMP node graph.
        /// </exception>
		public override void set_Item(object key, object value)
		{
			Lock();
			try
			{
				// Goes through the validating indexer, so the key check, type check and cycle
				// check all apply to assignment as well.
				this[key] = value;
			}
			finally
			{
				Unlock();
			}
		}

        /// <summary>
		/// Gets an <see cref="ICollection"/> containing the keys in the dictionary.
		/// </summary>
		/// <value>
		/// An <c>ICollection</c> containing the keys in the dictionary.
		/// </value>
		public override ICollection Keys
        {
            get
			{
				Lock();
				ICollection keys;
				try
				{
					// Only fetching the collection is locked; reading it afterwards happens
					// outside the lock.
					keys=_Keys;
				}
				finally
				{
					Unlock();
				}
				return keys;
			}
        }
        
		/// <summary>
		/// Gets an <see cref="ICollection"/> containing the values in the dictionary.
		/// </summary>
		/// <value>
		/// An <c>ICollection</c> containing the values in the dictionary.
		/// </value>
		public override ICollection Values
        {
            get
			{
				Lock();
				ICollection values;
				try
				{
					values=_Values;
				}
				finally
				{
					Unlock();
				}
				return values;
			}
        }

		/// <summary>
		/// Adds an item to the dictionary.
		/// </summary>
		/// <param name="key">A <see cref="String"/> containing the key for the value.</param>
        /// <param name="value">If the item being added already exists in other node, <b>ArgumentException</b> is thrown.</param>
        /// <exception cref="ArgumentNullException"><i>key</i> is null.</exception>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
		/// <exception cref="ArgumentException">
        /// <i>key</i> doesn't match the node name.
		/// -OR-
        /// Item being added does not implement XmpNode.
		/// -OR-
        /// Item being added is a qualifier node.
		/// -OR-
        /// Item being added has a name.
		/// -OR-
        /// Item being added has a namespace.
		/// -OR-
        /// Addition of the item would create a cycle in XMP node graph.
		/// </exception>
        public override void Add(object key, object value)
		{
			Lock();
			try
			{
				_Add(key, value);
			}
			finally
			{
				Unlock();
			}
		}

        /// <summary>
        /// Removes all items from the dictionary.
        /// </summary>
        public override void Clear()
        {
			Lock();
			try
			{
				_Clear();
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Determines whether the dictionary contains an item with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the <see cref="ICollection"/>.</param>
		/// <returns>
		/// <b>true</b> if <c>Dictionary</c> contains an item with the key; otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><i>key</i> is null.</exception>
        public override bool Contains(object key)
        {
			Lock();
			try
			{
				return _Contains(key);
			}
			finally
			{
				Unlock();
			}

		}

		System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
		{
			Lock();
			try
			{
				return _GetDictionaryEnumerator();
			}
			finally
			{
				Unlock();
			}
		}
		
		/// <summary>
		/// Removes the first occurrence of a specific object from the dictionary.
        /// </summary>
        /// <param name="key">A key of an item to remove from the dictionary.</param>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
        public override void Remove(object key)
        {
            Lock();
            try
			{
				_Remove(key);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Alternative way of calling <b>Add(node.Name, node)</b> by using the node's name.
		/// </summary>
		/// <param name="node">XMP value, array, or structure node.</param>
		/// <exception cref="ArgumentNullException"><i>node</i> is null.</exception>
		/// <exception cref="ArgumentException">
		/// Item being added does not implement XmpNode.
		/// -OR-
		/// Item being added is a qualifier node.
		/// -OR-
		/// Item being added has a name.
		/// -OR-
		/// Item being added has a namespace.
		/// -OR-
		/// Addition of the item would create a cycle in XMP node graph.
		/// </exception>
        public virtual void AddNode(XmpNode node)
        {
            if(node == null)
                throw new ArgumentNullException("node");
            // The key is taken from the node's own name, so the key-equals-name rule holds
            // automatically. A node without a name passes a null key, which the subclass checks
            // reject.
            Add(node.Name, node);
        }

        /// <summary>
		/// Alternative way of calling <b>this[node.Name] = node</b> by using the node's name.
		/// </summary>
		/// <param name="node">XMP value, array, or structure node.</param>
		/// <exception cref="ArgumentNullException"><i>node</i> is null.</exception>
		/// <exception cref="ArgumentException">
		/// Item being added does not implement XmpNode.
		/// -OR-
		/// Item being added is a qualifier node.
		/// -OR-
		/// Item being added has a name.
		/// -OR-
		/// Item being added has a namespace.
		/// -OR-
		/// Addition of the item would create a cycle in XMP node graph.
		/// </exception>
        public virtual void SetNode(XmpNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // Assignment semantics: an existing entry with the same name is replaced instead of
            // causing an error.
            set_Item(node.Name, node);
        }
        
		/// <summary>
		/// Gets array of property namespaces present in the node.
		/// </summary>
		/// <value>
		/// Array containing namespaces that are met in the node.
		/// Empty if there are no nodes with namespaces.
		/// </value>
		public override XmpNamespace[] Namespaces
		{
			get
			{
				Lock();
				try
				{
					return _Namespaces;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Fills the array with items whose namespace matches that of the specified.
		/// </summary>
		/// <param name="ns">Namespace to filter.</param>
		/// <returns>
		/// Array containing items whose namespace matches the specified one.
		/// </returns>
		public override string[] FindKeysByNamespace(XmpNamespace ns)
		{
			Lock();
			try
			{
				return _FindKeysByNamespace(ns);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Renamed so its accessors do not clash with the public get_Item/set_Item methods.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("_Item")]
	    internal object this[object key]
		{
	    	get
	    	{
				return m_pContents[key];
	    	}
			set
			{
                if (Object.ReferenceEquals(value, this))
					throw new ArgumentException("Adding the node would create a cycle in the node graph.", "value");
				// The base check does nothing. Subclass overrides must reject null and non-XmpNode
				// values, because the cast just below depends on it.
				CheckKeyAndValue(key, value);
					
				XmpCycleDetector detector = new XmpCycleDetector();
				// A node from which this dictionary can already be reached would form a cycle, so
				// it is refused before the store.
				if (detector.DetectCycle((XmpNode)value, this))
					throw new ArgumentException("Adding the node would create a cycle in the node graph.", "value");
			
				// Writing through the indexer replaces any entry under the same key.
				m_pContents[key] = value;
			}
		}

		internal ICollection _Keys
        {
            get
			{
				return m_pContents.Keys;
			}
        }
        
		internal ICollection _Values
        {
            get
			{
				return m_pContents.Values;
			}
		}

		internal void _Add(object key, object value)
		{
            if (Object.ReferenceEquals(value, this))
				throw new ArgumentException("Adding the node would create a cycle in the node graph.", "value");
			CheckKeyAndValue(key, value);
					
			XmpCycleDetector detector = new XmpCycleDetector();
			if (detector.DetectCycle((XmpNode)value, this))
				throw new ArgumentException("Adding the node would create a cycle in the node graph.", "value");
			
			// Under the IDictionary contract, Add fails on a key that is already present, unlike
			// indexer assignment.
			m_pContents.Add(key, value);
		}

		internal void _Clear()
		{
			m_pContents.Clear();
		}

		internal bool _Contains(object key)
		{
			return m_pContents.Contains(key);
		}

		internal IDictionaryEnumerator _GetDictionaryEnumerator()
		{
			return m_pContents.GetEnumerator();
		}

		internal void _Remove(object key)
		{
            m_pContents.Remove(key);
        }

		internal int _Count
		{
			get
			{
				return m_pContents.Count;
			}
		}

		internal void _CopyTo(Array array, int index)
		{
			m_pContents.CopyTo(array, index);
		}
		
		internal override System.Collections.IEnumerator _GetNodeEnumerator()
		{
			// Plain IEnumerable enumeration goes through this wrapper, while
			// IDictionary.GetEnumerator hands out the raw dictionary entries.
			return new XmpDictionaryNodeEnumerator(m_pContents.GetEnumerator());
		}
		
		/// <summary>
		/// Skips cycle detection; callers must already know the value cannot reach this dictionary.
		/// </summary>
		internal void _SetItemNoCycle(object key, object value)
		{
			CheckKeyAndValue(key, value);
			m_pContents[key] = value;
		}

		internal XmpNamespace[] _Namespaces
		{
			get
			{
				return XmpDictionaryHelperForHashtable.GetNamespaces(m_pContents);
			}
		}

		internal string[] _FindKeysByNamespace(XmpNamespace ns)
		{
			return XmpDictionaryHelperForHashtable.FindKeysByNamespace(m_pContents, ns);
		}
		
		/// <summary>
		/// Validation rules belong to subclasses. Any override must guarantee that the value is an
		/// XmpNode, since callers cast it right after this call.
		/// </summary>
		private protected virtual void CheckKeyAndValue(object key, object value)
		{
		}
	}
}
