using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Represents a generic class from which all XMP nodes are derived.
	/// </summary>
	public abstract partial class XmpNode: LockableObject, ICollection
	{
		/// <summary>Gets value indicating type of a node.</summary>
		/// <value>One of the values from an enumeration <see cref="XmpNodeType"/></value>
		public XmpNodeType NodeType
		{
			get
			{
				return m_enNodeType;
			}
		}
		
		/// <summary>
		/// Gets name of a node. Is be undefined if the node has no name.
		/// </summary>
		/// <remarks>
		/// Should a dictionary node contain another node as its item, the 
		/// containg node's key defines name of the contained (child) node.
		/// 
		/// When a node is contained in an array node, its <see cref="Name"/> is undefined.
		/// </remarks>
		/// <value>Node name.</value>
		public virtual string Name
		{
			get
			{
				string name = null;
				
				Lock();
				try
				{
					name = _Name;
				}
				finally
				{
					Unlock();
				}

				return name;
			}
		}

		/// <summary>Gets namespace of a node. Is undefined if the node has no namespace.</summary>
		/// <value>Node namespace.</value>
		public virtual XmpNamespace Namespace
		{
			get
			{
				XmpNamespace ns = null;
				
				Lock();
				try
				{
					ns = _Namespace;
				}
				finally
				{
					Unlock();
				}

				return ns;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			IEnumerator enumerator = null;
			return enumerator;
		}

		/// <summary>
		/// Checks if the passed object and the XmpNode refer to the same XmpNode.
		/// </summary>
		/// <param name="other">The object to compare with the current one.</param>
		/// <returns>
		/// <c>true</c> if both XmpNode objects refer to the same node; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object other)
		{
			// Identity comparison: two distinct nodes with the same name and content are unequal.
			// Lookups such as IndexOf and Contains therefore find only the exact instance.
			return Object.ReferenceEquals(this, other);
		}

		internal virtual XmpNamespace _Namespace
		{
			get
			{
				// Derived from the name on every read. A name without a valid, registered prefix
				// makes this getter throw instead of returning null.
				return GetNamespaceByQualifiedName(_Name);
			}
		}

		internal virtual string _Name
		{
			get
			{
				return m_pName;
			}
		}

		/// <summary>
		/// Container nodes override this; it is reached from their public enumeration members while
		/// the lock is held.
		/// </summary>
		internal virtual IEnumerator _GetNodeEnumerator()
		{
			IEnumerator enumerator = null;
			return enumerator;
		}
		
		// ATTENTION: Name should be qualified.
		private protected static XmpNamespace GetNamespaceByQualifiedName(string name)
		{
			int index;
			XmpNamespace ns = null, result;
			string prefix = null;
			
			// A missing name means no namespace, not an error.
			if (name == null)
				result = null;
			else
			{
				index = name.IndexOf(':');
				// A qualified name needs a non-empty prefix before the first colon.
				if (index == -1 || index == 0)
					throw new ArgumentException("'name' is not a valid qualified name.", "name");
				
				// The prefix keeps its colon: "x:tag" is looked up as "x:".
				prefix = name.Substring(0, index + 1);
				
				ns = XmpNamespace.GetNamespaceByPrefix(prefix);
				if (ns == null)
					throw new ArgumentException("Couldn't find a namespace whose prefix would match that in name.", "name");
				
                result = ns;
			}
			
			return result;
		}

		private protected static string GetQualifiedName(XmpNamespace ns, string name)
		{
			int index;
			string prefix = null;
			
			string result;
            string qualifiedName = null;

			// A missing namespace or name yields null, not an exception.
			if (ns == null || name == null)
				result = null;
			else
			{
				index = name.IndexOf(':');
				// A colon at the start or at the end leaves either the prefix or the tag empty.
				if (index == 0 || index == name.Length - 1)
					throw new UnexpectedException("'name' is not a valid qualified name. Prefix or tag name is empty");
				
				// If there is no colon in the name, then attach the namespace's prefix by ourselves.
				if (index == -1)
					qualifiedName = ns.Prefix + name;
				else
				{
					prefix = name.Substring(0, index + 1);
					// An explicit prefix must equal the namespace's prefix exactly, colon
					// included. Example: "x:tag" passes only with prefix "x:".
					if (!prefix.Equals(ns.Prefix))
						throw new UnexpectedException("Prefix in 'name' does not match that of ns.");
                    qualifiedName = name;
				}
				result = qualifiedName;
			}
			
			return result;
		}
	}
}
