using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary> 
	/// Represents an array of XMP nodes.
	/// </summary>
	/// <remarks> 
	/// <para>
	/// Array nodes can containt XMP value, array, or structure nodes of any sort with exceptions: 
	/// Structure nodes cannot hold qualifiers and whole array cannot hold an arbitrary XMP qualifier node.
	/// </para>
	/// <para>
	/// Array node can neither appear in other array nodes nor be a part of XMP node tree. This requirement is neccessary
	/// to preserve integrity of XMP (please refer to the XMP specification for more information).
	/// </para>
	/// </remarks>
	public sealed partial class XmpArrayNode: XmpNode, IList
	{
		/// <summary>
		/// Return the number of items in the array.
		/// </summary>
		/// <returns>
		/// The number of items in the array.
		/// </returns>
		public sealed override int Count 
		{ 
			get 
			{ 
				// Every public member takes the node lock and delegates to an underscore-prefixed
				// internal member. Those members assume the lock is already held and never lock
				// themselves.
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
		/// Always returns <b>true</b>.
		/// </returns>
		public sealed override bool IsSynchronized
		{
			get 
			{ 
				// True because every public member locks the node itself; callers do not need
				// outside locking for single calls.
				return true; 
			}
		}

		/// <summary>
		/// This is faked interface property.
		/// </summary>
		public sealed override object SyncRoot 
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
		/// from this <see cref="XmpArrayNode"/>. The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <exception cref="ArgumentNullException"><i>array</i> is null. </exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is less than zero. </exception>
		/// <exception cref="ArgumentException">
		/// <i>array</i> is multidimensional.
		/// -or-
		/// The number of items exceeds the number of elements that the destination array can contain.
		/// -or-
		/// The type of the source ICollection cannot be cast automatically to the type of the destination array. </exception>
		public sealed override void CopyTo(Array array, int index)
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
				// The lock covers only creating the enumerator. Moving through the items happens
				// after Unlock, outside the lock.
				return _GetNodeEnumerator();
			} 
			finally 
			{ 
				Unlock(); 
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="XmpArrayNode"/> has a fixed number of items.
		/// </summary>
		/// <value>
		/// Currently will always have a false value.
		/// </value>
		public sealed override bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="XmpArrayNode"/> is read-only.
		/// </summary>
		/// <value>
		/// Currently will always have a false value.
		/// </value>
		public sealed override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the item with the specified <i>index</i>.
		/// </summary>
		/// <param name="index">A zero-based index of an item to get or set.</param>
		public sealed override object get_Item(int index)
		{
			Lock();
			try 
			{ 
				return m_pContents[index];
			} 
			finally 
			{ 
				Unlock(); 
			}
		}

		/// <summary>
		/// Gets or sets the item with the specified <i>index</i>.
		/// </summary>
		/// <param name="index">A zero-based index of an item to get or set.</param>
		/// <param name="node">The object to set.</param>
		/// <remarks>
		/// If the item being assigned already exists in other node, <b>ArgumentException</b> is thrown.
		/// </remarks>
		/// <exception cref="ArgumentNullException">value is null.</exception>
		/// <exception cref="ArgumentException">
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
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is less than zero. </exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is equal to or greater than Count</exception>
		public sealed override void set_Item(int index, object node)
		{
			Lock();
			try 
			{ 
				// The internal indexer does no locking of its own; this lock covers its checks and
				// the assignment together.
				this[index] = node;
			} 
			finally 
			{ 
				Unlock(); 
			}
		}
		
		/// <summary>
	    /// Adds an item to the list.
	    /// </summary>
	    /// <param name="node">The object to add to the list</param>
	    /// <remarks>
		/// If the item being added already exists in other node, <b>ArgumentException</b> is thrown.
		/// </remarks>
		/// <returns>
	    /// The position into which the new item was inserted, or -1 to indicate that the item was not inserted into the list.
		/// </returns>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
		/// <exception cref="ArgumentException">
		/// Item being added does not implement <see cref="XmpNode"/>.
		/// -OR-
		/// Item being added is a qualifier node.
		/// -OR-
		/// Item being added has a name.
		/// -OR-
		/// Item being added has a namespace.
		/// -OR-
		/// Addition of the item would create a cycle in XMP node graph.
		/// </exception>
        public sealed override int Add(object node)
        {
			Lock();
			try 
			{ 
				return _Add(node);
			} 
			finally 
			{ 
				Unlock(); 
			}
		} 

		/// <summary>
		/// Removes all items from the list.
		/// </summary>
		public sealed override void Clear()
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
	    /// Determines whether the list contains a specific node.
	    /// </summary>
	    /// <param name="node">The object to locate in the list.</param>
	    /// <returns>
	    /// <b>true</b> if value is found in the list; otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
        public sealed override bool Contains(object node)
        {
			Lock();
			try 
			{ 
				return _Contains(node);
			} 
			finally 
			{ 
				Unlock(); 
			}
		}
		
		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="value">The object to locate in the list.</param>
		/// <returns>
		/// The index of <i>value</i> if found in the list; otherwise, -1.
		/// </returns>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
		public sealed override int IndexOf(object value)
		{
			Lock();
			try 
			{ 
				return _IndexOf(value);
			} 
			finally 
			{ 
				Unlock(); 
			}
        }

        /// <summary>
        /// Inserts an item to the list at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <i>node</i> should be inserted.</param>
        /// <param name="node">The object to insert into the list.</param>
        /// <remarks>
        /// If the item being inserted already exists in other node, <b>ArgumentException</b> is thrown.
        /// </remarks>
        /// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
        /// <exception cref="ArgumentException">
        /// Item being inserted does not implement <see cref="XmpNode"/>.
        /// -OR-
        /// Item being inserted is a qualifier node.
        /// -OR-
        /// Item being inserted has a name.
        /// -OR-
        /// Item being inserted has a namespace.
        /// -OR-
        /// Insertion of the item would create a cycle in XMP node graph.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException"><i>index</i> is less than zero. </exception>
        /// <exception cref="ArgumentOutOfRangeException"><i>index</i> is equal to or greater than Count</exception>
		public sealed override void Insert(int index, object node)
		{
			Lock();
			try 
			{ 
				_Insert(index, node);
			} 
			finally 
			{ 
				Unlock(); 
			}
		}
		
		/// <summary>
		/// Removes the first occurrence of a specific object from the list.
	    /// </summary>
	    /// <param name="node">The object to remove from the list.</param>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
        public sealed override void Remove(object node)
        {
			Lock();
			try 
			{ 
				_Remove(node);
			} 
			finally 
			{ 
				Unlock(); 
			}
        }

		/// <summary>
		/// Removes the list item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is less than zero. </exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> is equal to or greater than Count</exception>
		public sealed override void RemoveAt(int index)
		{
			Lock();
			try 
			{ 
                _RemoveAt(index);
			} 
			finally 
			{ 
				Unlock(); 
			}
		}

		/// <summary>
		/// Renaming the indexer keeps its accessors from being named get_Item/set_Item, which would
		/// collide with the explicitly declared public methods of those names.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("_Item")]
	    internal object this[int index]
		{
	    	get
	    	{
				return m_pContents[index];
	    	}
			set
			{
                // A direct self-reference is rejected before CheckNode and the cycle detector run.
                if (Object.ReferenceEquals(value, this))
				    throw new ArgumentException("Adding the node would create a cycle in the node graph", "value");
				// CheckNode must run before the cast below; it turns null and non-XmpNode values
				// into argument exceptions.
				CheckNode(value);

				// A new detector is used for each call. A node from which this array can already
				// be reached is rejected.
				XmpCycleDetector detector = new XmpCycleDetector();
				if (detector.DetectCycle((XmpNode)value, this))
					throw new ArgumentException("Adding this node would create a cycle in the node graph.", "node");
			
				// The slot is written only after every check has passed, so a rejected node leaves
				// the array unchanged.
				m_pContents[index] = value;
			}
		}

		internal int _Add(object node)
		{
            if (Object.ReferenceEquals(node, this))
				throw new ArgumentException("Adding the node would create a cycle in the node graph", "value");
			CheckNode(node);
					
			XmpCycleDetector detector = new XmpCycleDetector();
			
			if (detector.DetectCycle((XmpNode)node, this))
				throw new ArgumentException("Adding this node would create a cycle in the node graph.", "node");
			
			// Returns the position reported by the underlying list.
			return m_pContents.Add(node);
		}

		internal void _Clear()
		{
			m_pContents.Clear();
		}

		internal bool _Contains(object node)
		{
			return m_pContents.Contains(node);
		}

		internal int _IndexOf(object value)
		{
			return m_pContents.IndexOf(value);
		}

		internal void _Insert(int index, object node)
		{
			// Index bounds are not checked here and are left to the underlying list.
			CheckNode(node);
			
			XmpCycleDetector detector = new XmpCycleDetector();
			if (detector.DetectCycle((XmpNode)node, this))
				throw new ArgumentException("Adding this node would create a cycle in the node graph.", "node");
			
			m_pContents.Insert(index, node);
		}
		
		internal void _Remove(object node)
		{
			m_pContents.Remove(node);
		}

        internal void _RemoveAt(int index)
        {
            m_pContents.RemoveAt(index);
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
		
		internal sealed override System.Collections.IEnumerator _GetNodeEnumerator()
		{
			return m_pContents.GetEnumerator();
		}
		
		/// <summary>
		/// No cycle detection is done here; callers must already know that the node cannot reach
		/// this array.
		/// </summary>
		internal void _SetItemNoCycle(int index, object node)
		{
			CheckNode(node);				
			m_pContents[index] = node;
		}

		/// <summary>
		/// Checks run in this order: null, not an XmpNode, qualifier, namespace, name. Array items
		/// must be unnamed, non-qualifier nodes.
		/// </summary>
		private protected void CheckNode(Object node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			XmpNode xmpNode;
			try
			{
				// A failed cast is turned into an ArgumentException, so callers see only argument
				// exceptions.
				xmpNode = (XmpNode)node;
			}
			catch (InvalidCastException)
			{
				throw new ArgumentException("Variable should point to an instance of subclass of XmpNode.", "object");
			}

			XmpNodeType nodeType = xmpNode.NodeType;
			
			if (nodeType == XmpNodeType.Qualifier)
				throw new ArgumentException("Node is not allowed to be a qualifier.", "object");

			// With the base getter, Namespace is derived from the node's name. A named node
			// therefore usually fails here, or the getter itself throws if the name's prefix is
			// unknown.
			if (xmpNode.Namespace != null)
				throw new ArgumentException("Array items shouldn't have any name or namespace.", "object");

			if (xmpNode.Name != null)
				throw new ArgumentException("Array items shouldn't have any name or namespace.", "object");
		}
	}
}
