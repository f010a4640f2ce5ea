using System;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Represents a collection of qualifiers with a specific XMP property.
	/// </summary>
	/// <remarks>
	/// <para>
	/// XMP value node combines a value of an XMP property and a value node, thus only one XMP value node can be attached to an XMP property. 
	/// </para>
	/// <para>
	/// Value nodes can neither be put in an XmpArrayNode. 
	/// This is made to prevent loops in the tree being created.
	/// </para>
	/// </remarks>
	public sealed partial class XmpValueNode: XmpDictionaryNode
	{
		/// <summary>
		/// Gets or sets the value of the node.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> containing the value of the node.
		/// </value>
		public string Value
		{
			get
			{
				string retVal;
				Lock();
				try
				{
					retVal = _Value;
				}
				finally
				{
					Unlock();
				}
				return retVal;
			}
			set
			{
				Lock();
				try
				{
					// Stored as given; no validation is done and null is accepted.
					_Value = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Gets a <see cref="String"/> representation of this <see cref="XmpValueNode"/>.
		/// </summary>
		/// <returns>
		/// A <c>String</c> representation of the value.
		/// </returns>
		public sealed override string ToString()
		{
			return Value;
		}

		internal string _Value
		{
			get
			{
				return m_pValue;
			}
			set
			{
				m_pValue = value;
			}
		}

		/// <summary>
		/// A value node's dictionary holds only qualifier nodes, each keyed by its own name. Unlike
		/// a structure, no namespace is required here.
		/// </summary>
		private protected sealed override void CheckKeyAndValue(object key, object value)
		{
			XmpNode node;
			string valueName=null;
			node=null;
			
			if (key == null)
				throw new ArgumentNullException("key");
			
			if (value == null)
				throw new ArgumentNullException("value");
			
			try
			{
				valueName = (string)key;
			}
			catch(InvalidCastException)
			{
				throw new ArgumentException("Variable should point to an instance of System.String.", "key");
			}
			
			try
			{
				node = (XmpNode)value;
			}
			catch(InvalidCastException)
			{
				throw new ArgumentException("Variable should point to an instance of subclass of XmpNode.", "value");
			}

			// Exact, case-sensitive match; a node with no name never matches a key.
			if (!valueName.Equals(node.Name))
				throw new ArgumentException("Name passed the dictionary key doesn't match that of the node.", "key");
			
			// Only qualifiers are allowed; value, array and structure nodes are refused.
			if (node.NodeType != XmpNodeType.Qualifier)
				throw new ArgumentException("The type of this node should be XmpNodeType.Qualifier.", "node");
		}
	}
}
