using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// The base class for XMP objects
    /// </summary>
    public abstract class XmpNode : ICollection
    {
        /// <summary>
        /// An object type
        /// </summary>
        protected internal XmpNodeType _nodeType;

        /// <summary>
        /// A node name
        /// </summary>
        private protected string _name;

        /// <summary>
        /// Initializes a new instance of the XmpNode class
        /// </summary>
        protected XmpNode()
        {
        }

        /// <summary>
        /// Gets a node type
        /// </summary>
        public XmpNodeType NodeType
        {
            get
            {
                return _nodeType;
            }
        }

        /// <summary>
        /// Gets a node name without prefix
        /// </summary>
        public virtual string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// The class returns a namespace for this node
        /// </summary>
        public virtual XmpNamespace Namespace
        {
            get
            {
                // The namespace is derived from the name's prefix on every call. A name without a
                // prefix makes this getter throw ArgumentException, and a null Name yields null.
                XmpNamespace ns = GetNamespaceByQualifiedName(this.Name);
                // Keeps this node reachable until the namespace lookup has returned.
                GC.KeepAlive(this);
                return ns;
            }
        }

        /// <summary>
        /// The class returns an enumerator for the container elements.
        /// </summary>
        /// <returns>An Enumerator</returns>
        public virtual IEnumerator GetEnumerator()
        {
            return null;
        }

        /// <summary>
        /// When overridden in a derived class returns a number of elements in the container
        /// </summary>
        public abstract int Count
        {
            get;
        }

        /// <summary>
        /// An ICollection object synchronization flag
        /// </summary>
        public abstract bool IsSynchronized
        {
            get;
        }

        /// <summary>
        /// When overridden in a derived class this property retrieves an object for ICollection synchronization
        /// </summary>
        public abstract object SyncRoot
        {
            get;
        }

        /// <summary>
        /// When overridden in a derived class copies the elements of a container into a specified array
        /// </summary>
        /// <param name="array">A destination array</param>
        /// <param name="index">A destination array index</param>
        public abstract void CopyTo(Array array, int index);

        /// <summary>
        /// Determines whether the specified XmpNode is equal to the current XmpNode.
        /// </summary>
        /// <returns>Returns true if the specified XmpNode is equal to the current XmpNode; otherwise false</returns>
        public override bool Equals(Object other)
        {
            // Identity equality: two nodes are equal only when they are the same instance.
            return object.ReferenceEquals(this, other);
        }

        /// <summary>
        /// Serves as a hash function for a particular type
        /// </summary>
        /// <returns>A hash code for the current XmpNode.</returns>
        public override int GetHashCode()
        {
            // Kept consistent with the identity-based Equals, so nodes act as hashtable keys by
            // reference.
            return base.GetHashCode();
        }

        /// <summary>
        /// Retrieves namespace by prefix of name.
        /// </summary>
        /// <param name="name">A Name</param>
        /// <returns>XmpNamespace or null, if name is null</returns>
        protected static XmpNamespace GetNamespaceByQualifiedName(string name)
        {
            // we return null because this is not serious exception. This is could node without namespace
            if (name == null) return null;

            // Only the first colon counts, and the prefix passed on keeps the colon: "dc:title"
            // gives i = 2 and looks up "dc:".
            int i = name.IndexOf(':');

            // A name without a colon, or one starting with a colon such as ":title", has no prefix
            // and is rejected.
            if (i != -1 && i != 0)
            {
                XmpNamespace ns = XmpNamespace.GetNamespaceByPrefix(name.Substring(0, i + 1));

                // A well-formed prefix that is not registered is an error, whereas a null name is
                // not.
                if (ns == null)
                {
                    string parameter_name = "name";
                    throw new ArgumentException(ExceptionMessages.CANNOT_FIND_NAMESPACE, parameter_name);
                }

                return ns;
            }
            else
            {
                string parameterName = "name";
                throw new ArgumentException(ExceptionMessages.WRONG_QUALIFIED_NAME, parameterName);
            }
        }

        /// <summary>
        /// Combine namespace and tagname
        /// </summary>
        /// <param name="ns">XmpNamespace</param>
        /// <param name="name">Simple tag name</param>
        protected static string GetQualifiedName(XmpNamespace ns, string name)
        {
            // ns.Prefix is expected to end with the colon, so "dc:" plus "title" gives "dc:title".
            // If either argument is null, this returns null instead of throwing.
            if (ns != null && name != null)
            {
                int i = name.IndexOf(':');

                // Rejects a leading or trailing colon (":title", "title:") and the empty string,
                // where i = -1 equals Length - 1.
                if (i != 0 && i != (name.Length - 1))
                {
                    if (i == -1)
                    {
                        return ns.Prefix + name;
                    }
                    else
                    {
                        // An already prefixed name is returned unchanged only if its prefix is
                        // this namespace's: "dc:title" passes, "xmp:title" throws.
                        if (name.Substring(0, i + 1).Equals(ns.Prefix))
                        {
                            return name;
                        }
                        else
                        {
                            throw new UnexpectedException(ExceptionMessages.WRONG_NAME_PREFIX);
                        }
                    }
                }
                else
                {
                    throw new UnexpectedException(ExceptionMessages.EMPTY_PREFIX_OR_TAGNAME);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
