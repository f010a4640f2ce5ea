using System;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Represents a collection of XMP nodes of arbitrary type with string index.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Stucture nodes serve as containers of XMP value, array and structure nodes. 
	/// A structure node cannot hold any qualifier node.
	/// The node can contain multiple items with a unique namespace.
	/// </para>
	/// <para>
	/// Structure node can neither be put in an XmpArrayNode nor belong to any XMP node. 
	/// This is made to
	/// prevent loops in the tree being created.
	/// </para>
	/// </remarks>
	public sealed class XmpStructNode: XmpDictionaryNode
	{
		/// <summary>
		/// Order of checks: null key, null value, key type, value type, key equals name, not a
		/// qualifier, name present, namespace present. Reading Namespace may itself throw if the
		/// name's prefix is unknown.
		/// </summary>
		private protected sealed override void CheckKeyAndValue(object key, object value)
		{
			XmpNode node;
			string nodeName=null;
			node=null;
			
			if (key == null)
				throw new ArgumentNullException("key");
			
			if (value == null)
				throw new ArgumentNullException("value");
			
			try
			{
				nodeName = (string)key;
			}
			catch(InvalidCastException)
			{
				throw new ArgumentException("This variable should point to an instance of System.String.", "key");
			}

			try
			{
				node = (XmpNode)value;
			}
			catch(InvalidCastException)
			{
				throw new ArgumentException("This variable should point to an instance of subclass of XmpNode.", "value");
			}
			
			// The key must equal the node's own name exactly. The dictionary key and the node name
			// are therefore never out of sync.
			if (!(nodeName.Equals(node.Name)))
				throw new ArgumentException("Doesn't match node name", "key");
			
			if (node.NodeType == XmpNodeType.Qualifier)
				throw new ArgumentException("Structures cannot directly contain qualifiers.", "node");
			
			if (node.Name == null)
				throw new ArgumentException("Node's name is an undefined value.", "node");

			if (node.Namespace == null)
				throw new ArgumentException("Node's namespace is an undefined value.", "node");
		}
	}
}
