/*
 * Holds the managed containers of an XMP metadata tree. An ordered array node keeps children in an
 * ArrayList, and an abstract dictionary node keeps children in a Hashtable keyed by child name,
 * with value, structure and localized-text subclasses. Insert paths run a type-specific check on
 * key and value and, in most paths, an XmpCycleDetector search so a node cannot end up inside
 * itself. The array node validates inline, while dictionary subclasses override CheckKeyAndValue.
 * Enumerating a dictionary node yields child nodes through XmpDictionaryNodeEnumerator, while
 * GetDictionaryEnumerator yields key/value pairs.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    //
    // Array node
    //

    public sealed class XmpArrayNode : XmpNode, IList, ICollection, IEnumerable, IDisposable
    {
        /// <summary>
        /// Does no work, so Dispose(true) reaches it without freeing anything and the node and its
        /// _contents stay usable after disposal.
        /// </summary>
        private void ReleaseResources() { }
        protected void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) { if (disposing) { ReleaseResources(); } }

        /// <summary>
        /// GC.KeepAlive(this) keeps the instance reachable until the call returns; nearly every
        /// member below ends the same way.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this); }

        /// <summary>
        /// Child nodes in insertion order. Every writer validates through CheckNode, so each stored
        /// element is a non-null, non-qualifier XmpNode with null Name and Namespace, while lookup
        /// and removal accept any object.
        /// </summary>
        private ArrayList _contents = new ArrayList();


        //
        // ICollection members
        //

        public override int Count
        {
            get
            {
                // Counts direct children only, not nodes nested inside them.
                int res = _contents.Count;
                GC.KeepAlive(this);
                return res;
            }
        }

        public override bool IsSynchronized
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        public override object SyncRoot
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Follows ArrayList.CopyTo rules, so a destination with fewer than Count free slots from
        /// index on throws ArgumentException and nothing is partly copied.
        /// </summary>
        public sealed override void CopyTo(Array array, int index)
        {
            _contents.CopyTo(array, index);
            GC.KeepAlive(this);
        }


        //
        // IEnumerable members
        //

        public sealed override IEnumerator GetEnumerator()
        {
            // The enumerator is ArrayList's, so adding or removing children while iterating makes
            // the next MoveNext throw InvalidOperationException.
            IEnumerator res = _contents.GetEnumerator();
            GC.KeepAlive(this);
            return res;
        }


        //
        // IList members
        //

        public bool IsFixedSize
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Always false, because the array grows and shrinks through Add, Insert and
                // Remove.
                return false;
            }
        }

        public bool IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public object this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from ArrayList.
                object res = _contents[index];
                GC.KeepAlive(this);
                return res;
            }
            set
            {
                // Checks run in this order: the direct self-reference test, then CheckNode, which
                // rejects null and non-XmpNode values so the cast for the cycle search cannot
                // fail, then XmpCycleDetector for indirect loops such as storing a node that
                // already contains this array. The slot changes only after all three pass.
                if (ReferenceEquals(value, this))
                    throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
                CheckNode(value);
                if (new XmpCycleDetector().DetectCycle((XmpNode)value, this))
                    throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
                // Replaces an existing element, so the index must already exist; setting at Count
                // throws instead of appending.
                _contents[index] = value;
                GC.KeepAlive(this);
            }
        }

        public int Add(object node)
        {

            // Validation matches the indexer setter, so a rejected node leaves the array
            // unchanged. The result is the new position from ArrayList.Add, for example 2 when the
            // array held two items.
            if (ReferenceEquals(node, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
            CheckNode(node);
            if (new XmpCycleDetector().DetectCycle((XmpNode)node, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
            int res = _contents.Add(node);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// new hides the base Clear, so a call made through an XmpNode reference reaches the base
        /// member instead of this one.
        /// </summary>
        new public void Clear()
        {
            _contents.Clear();
            GC.KeepAlive(this);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(object node)
        {
            // Matches by Equals without validating the argument. Because CheckNode keeps nulls
            // out, a null argument returns false.
            bool res = _contents.Contains(node);
            GC.KeepAlive(this);
            return res;
        }

        public int IndexOf(object value)
        {
            // Returns -1 when the object is absent.
            int res = _contents.IndexOf(value);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// index may equal Count to append; any larger value throws ArgumentOutOfRangeException.
        /// Validation is the same as in Add.
        /// </summary>
        public void Insert(int index, object node)
        {
            if (ReferenceEquals(node, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
            CheckNode(node);
            if (new XmpCycleDetector().DetectCycle((XmpNode)node, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "node");
            _contents.Insert(index, node);
            GC.KeepAlive(this);
        }

        public void Remove(object node)
        {
            // Removes only the first Equals match and does nothing when the node is absent.
            _contents.Remove(node);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hides the base RemoveAt just as Clear does; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        new public void RemoveAt(int index)
        {
            _contents.RemoveAt(index);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Returns the same kind of enumerator as GetEnumerator, for internal callers that do not
        /// go through the override.
        /// </summary>
        internal IEnumerator GetNodeEnumerator()
        {
            IEnumerator res = _contents.GetEnumerator();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Accepts only a non-null XmpNode that is not a qualifier and has both Namespace and Name
        /// null, because array items are positional. For example, a simple property named "a" fails
        /// with ARRAY_ITEMS_SHOULD_BE_UNNAMED, while the same node without a name passes.
        /// </summary>
        static void CheckNode(object node)
        {
            if (node is null)
                throw new ArgumentNullException("node");
            XmpNode xmpNode = null;
            try
            {
                // The cast is wrapped so that a non-XmpNode argument surfaces as ArgumentException
                // rather than InvalidCastException.
                xmpNode = (XmpNode)node;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.XMPNODE_DESCENDANT_REQUIRED, "node");
            }
            // Reads the _nodeType field directly instead of going through a property.
            if (xmpNode._nodeType == XmpNodeType.Qualifier)
                throw new ArgumentException(ExceptionMessages.NODE_CANNOT_BE_A_QUALIFIER, "node");
            if (xmpNode.Namespace != null)
                throw new ArgumentException(ExceptionMessages.ARRAY_ITEMS_SHOULD_BE_UNNAMED, "node");
            if (xmpNode.Name != null)
                throw new ArgumentException(ExceptionMessages.ARRAY_ITEMS_SHOULD_BE_UNNAMED, "node");
        }
    }

    //
    // Dictionary node
    //

    public abstract class XmpDictionaryNode : XmpNode, IXmpDictionary, IEnumerable
    {
        //
        // ICollection members
        //

        public override int Count
        {
            // Counts the entries of the name-keyed table, one per direct child.
            get
            {
                int res = _contents.Count;
                GC.KeepAlive(this);
                return res;
            }
        }

        public override bool IsSynchronized
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        public override object SyncRoot
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Hashtable.CopyTo writes DictionaryEntry key/value pairs, not nodes, so the destination
        /// must accept DictionaryEntry, unlike the node-only sequence from GetEnumerator.
        /// </summary>
        public override void CopyTo(Array array, int index)
        {
            _contents.CopyTo(array, index);
            GC.KeepAlive(this);
        }


        public virtual IEnumerator GetNodeEnumerator()
        {
            // Wraps the Hashtable enumerator so each Current is a child node. The order follows
            // the hash table, not insertion.
            XmpDictionaryNodeEnumerator res = new XmpDictionaryNodeEnumerator(_contents.GetEnumerator());
            GC.KeepAlive(this);
            return res;
        }


        //
        // IDictionary members
        //

        public virtual bool IsFixedSize
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public virtual bool IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public virtual object this[object key]
        {
            get
            {
                // A missing key yields null rather than throwing, and a null key throws
                // ArgumentNullException from Hashtable.
                object res = _contents[key];
                GC.KeepAlive(this);
                return res;
            }
            set
            {
                // Same order as the array node: the self test, then CheckKeyAndValue, then the
                // cycle search. The value and structure subclasses reject null and non-XmpNode
                // values in their checks before the (XmpNode) cast runs, while the base check
                // accepts anything.
                if (ReferenceEquals(value, this))
                    throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
                CheckKeyAndValue(key, value);
                if (new XmpCycleDetector().DetectCycle((XmpNode)value, this))
                    throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
                // Assignment replaces an existing entry with the same key, whereas Add throws on a
                // duplicate.
                _contents[key] = value;
                GC.KeepAlive(this);
            }
        }

        public virtual ICollection Keys
        {
            get
            {
                // Hashtable returns a live view rather than a copy, so later inserts and removals
                // show up in a Keys or Values collection already handed out.
                ICollection res = _contents.Keys;
                GC.KeepAlive(this);
                return res;
            }
        }

        public virtual ICollection Values
        {
            get
            {
                ICollection res = _contents.Values;
                GC.KeepAlive(this);
                return res;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when the key is already present. Adding a second
        /// child named "a" therefore fails, while the indexer setter would overwrite the first one.
        /// </summary>
        public virtual void Add(object key, object value)
        {
            if (ReferenceEquals(value, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
            CheckKeyAndValue(key, value);
            if (new XmpCycleDetector().DetectCycle((XmpNode)value, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
            _contents.Add(key, value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// new hides the base Clear; subclasses here do not override it.
        /// </summary>
        new public virtual void Clear()
        {
            _contents.Clear();
            GC.KeepAlive(this);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool Contains(object key)
        {
            bool res = _contents.Contains(key);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Yields DictionaryEntry pairs. The explicit IDictionary.GetEnumerator below routes here,
        /// so code enumerating the node as an IDictionary sees pairs while foreach on the node
        /// itself sees nodes.
        /// </summary>
        public virtual IDictionaryEnumerator GetDictionaryEnumerator()
        {
            IDictionaryEnumerator res = _contents.GetEnumerator();
            GC.KeepAlive(this);
            return res;
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return GetDictionaryEnumerator();
        }


        public override IEnumerator GetEnumerator()
        {
            XmpDictionaryNodeEnumerator res = new XmpDictionaryNodeEnumerator(_contents.GetEnumerator());
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Stores after CheckKeyAndValue only, skipping both the self-reference test and
        /// XmpCycleDetector, so callers must keep the tree acyclic themselves.
        /// </summary>
        public void SetItemNoCycle(object key, object value)
        {

            CheckKeyAndValue(key, value);
            _contents[key] = value;
            GC.KeepAlive(this);
        }

        public virtual void Remove(object key)
        {
            // Does nothing when the key is absent.
            _contents.Remove(key);
            GC.KeepAlive(this);
        }

        public virtual void AddNode(XmpNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // Keys the child by its own Name, so the subclass key-equals-Name rule passes. A null
            // Name arrives as a null key and is rejected by the subclass check before
            // Hashtable.Add, so a duplicate name is the remaining failure.
            Add(node.Name, node);
            GC.KeepAlive(this);
        }

        public virtual void SetNode(XmpNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // Goes through the indexer, so an existing child with the same Name is replaced and
            // the cycle search still runs.
            this[node.Name] = node;
            GC.KeepAlive(this);
        }

        public virtual XmpNamespace[] Namespaces
        {
            get
            {
                // Passes the whole table to XmpDictionaryHelperForHashtable. The localized-text
                // subclass overrides this property and does not call the helper.
                XmpNamespace[] res = XmpDictionaryHelperForHashtable.GetNamespaces(_contents);
                GC.KeepAlive(this);
                return res;
            }
        }


        public virtual string[] FindKeysByNamespace(XmpNamespace ns)
        {
            // Delegates the name lookup to the same helper with the table and the requested
            // namespace.
            string[] res = XmpDictionaryHelperForHashtable.FindKeysByNamespace(_contents, ns);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Validation hook called before each write through the indexer, Add and SetItemNoCycle.
        /// The base accepts any pair, and each sealed subclass here overrides it with its own
        /// rules.
        /// </summary>
        internal virtual void CheckKeyAndValue(object key, object value) { }

        /// <summary>
        /// Children keyed by name. Being private protected lets subclasses in this assembly write
        /// entries directly, as the localized-text node does to avoid the cycle search.
        /// </summary>
        private protected System.Collections.Hashtable _contents = new System.Collections.Hashtable();
    }

    internal class XmpDictionaryNodeEnumerator : IEnumerator
    {
        public XmpDictionaryNodeEnumerator(IDictionaryEnumerator pEnum)
        {
            // Keeps the table's own enumerator, so its position, Reset and invalidation rules all
            // carry over.
            _enum = pEnum;
        }


        public virtual object Current
        {
            get
            {
                // Returns only the entry's Value, which is what lets foreach over a dictionary
                // node produce child nodes instead of DictionaryEntry. Before the first MoveNext,
                // or after it returns false, the Hashtable enumerator throws
                // InvalidOperationException.
                object res = _enum.Value;
                GC.KeepAlive(this);
                return res;
            }
        }


        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            bool res = _enum.MoveNext();
            GC.KeepAlive(this);
            return res;
        }

        public virtual void Reset()
        {
            // Moves back before the first entry, so MoveNext must be called again before Current
            // is read.
            _enum.Reset();
            GC.KeepAlive(this);
        }

        private IDictionaryEnumerator _enum;
    }

    /// <summary>
    /// A simple property: the string Value plus a table of qualifier nodes keyed by their names.
    /// DefaultMember names the indexer Item as the default member for reflection and late-bound
    /// callers.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class XmpValueNode : XmpDictionaryNode, IDisposable
    {
        private void ReleaseResources() { }
        protected void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) { if (disposing) { ReleaseResources(); } }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this);  }

        public string Value
        {
            get
            {
                // Independent of the qualifier table and null until set.
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public sealed override string ToString()
        {
            // Returns Value unchanged, so the result is null for a node whose Value was never
            // assigned.
            return Value;
        }


        /// <summary>
        /// Requires a string key equal to the value node's Name and a value of type Qualifier. For
        /// example, key "a" with a qualifier named "a" passes, key "a" with a qualifier named "b"
        /// throws WRONG_KEY_NAME, and a simple property named "a" throws the qualifier-expected
        /// error.
        /// </summary>
        internal sealed override void CheckKeyAndValue(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");
            XmpNode xmpNode = null;
            string text = null;
            try
            {
                // The cast is wrapped so that a non-string key, such as a boxed int, surfaces as
                // ArgumentException rather than InvalidCastException.
                text = (string)key;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.SYSTEM_STRING_POINTER_REQUIRED, "key");
            }
            try
            {
                xmpNode = (XmpNode)value;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.XMPNODE_DESCENDANT_REQUIRED, "value");
            }
            // String != compares contents ordinally, not references, so equal text built
            // separately still matches.
            if (text != xmpNode.Name)
                throw new ArgumentException(ExceptionMessages.WRONG_KEY_NAME, "key");
            if (xmpNode._nodeType != XmpNodeType.Qualifier)
                throw new ArgumentException(ExceptionMessages.XmpNodeType_Qualifier_TYPE_EXPECTED, "value");
            GC.KeepAlive(this);
        }

        private string _value;
    }

    /// <summary>
    /// Structure fields: a table whose children are named, namespaced, non-qualifier nodes keyed by
    /// name.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class XmpStructNode : XmpDictionaryNode, IDisposable
    {
        private void ReleaseResources() { }
        protected void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) { if (disposing) { ReleaseResources(); } }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this); }


        /// <summary>
        /// Checks run in this order: nulls, types, key-to-name match, node type, then Name and
        /// Namespace. A key mismatch is therefore reported before a missing namespace.
        /// </summary>
        internal sealed override void CheckKeyAndValue(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");
            XmpNode xmpNode = null;
            string text = null;
            try
            {
                text = (string)key;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.SYSTEM_STRING_POINTER_REQUIRED, "key");
            }
            try
            {
                xmpNode = (XmpNode)value;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.XMPNODE_DESCENDANT_REQUIRED, "value");
            }
            if (text != xmpNode.Name)
                throw new ArgumentException(ExceptionMessages.KEY_DOESNOT_MATCH_NODE_NAME, "key");
            if (xmpNode._nodeType == XmpNodeType.Qualifier)
                throw new ArgumentException(ExceptionMessages.STRUCTURES_CONTAINS_QUALIFIERS);
            if (xmpNode.Name == null)
                throw new ArgumentException(ExceptionMessages.UNDEFINED_NODE_NAME);
            if (xmpNode.Namespace == null)
                throw new ArgumentException(ExceptionMessages.UNDEFINED_NODE_NAMESPACE);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Alternative texts keyed by item name. Only XmpLocalizedTextItemNode values are accepted, and
    /// writes through this class skip XmpCycleDetector.
    /// </summary>
    public sealed class XmpLocalizedTextNode : XmpDictionaryNode, IDisposable
    {
        private void ReleaseResources() { }
        protected void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) { if (disposing) { ReleaseResources(); } }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this); }

        public override object this[object key]
        {
            set
            {
                // Runs the self-reference test and CheckKeyAndValue, then writes _contents
                // directly, so the base setter's cycle search never runs for this class.
                if (ReferenceEquals(value, this))
                    throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
                CheckKeyAndValue(key, value);
                _contents[key] = value;
                GC.KeepAlive(this);
            }
            get
            {
                // Reading is unchanged, so a missing key yields null.
                return base[key];
            }
        }

        /// <summary>
        /// Sealed and writes straight to the table; a duplicate key still throws from
        /// Hashtable.Add.
        /// </summary>
        public sealed override void Add(object key, object value)
        {
            if (ReferenceEquals(value, this))
                throw new ArgumentException(ExceptionMessages.NODE_CREATES_GRAPH_CYCLE, "value");
            CheckKeyAndValue(key, value);
            _contents.Add(key, value);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Internal overload that carries the null check. Its parameter type lets the public
        /// override below bind to it without recursing.
        /// </summary>
        internal void AddNode(XmpLocalizedTextItemNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            Add(node.Name, node);
            GC.KeepAlive(this);
        }

        public sealed override void AddNode(XmpNode node)
        {
            // A different node type throws InvalidCastException here, while null passes the cast
            // and then reaches the overload's ArgumentNullException. The call binds to the
            // internal overload because pNode's static type is more specific.
            XmpLocalizedTextItemNode pNode = (XmpLocalizedTextItemNode)node;
            AddNode(pNode);
        }

        internal void SetNode(XmpLocalizedTextItemNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            this[node.Name] = node;
            GC.KeepAlive(this);
        }

        public sealed override void SetNode(XmpNode node)
        {
            // Same cast and binding rules as AddNode, ending in the indexer setter, which replaces
            // any item with the same name.
            XmpLocalizedTextItemNode pNode = (XmpLocalizedTextItemNode)node;
            SetNode(pNode);
        }

        public override XmpNamespace[] Namespaces
        {
            get
            {
                // Reports a single null entry because items carry no namespace, in line with
                // FindKeysByNamespace, which lists names only for a null namespace.
                return new XmpNamespace[] { null };
            }
        }


        /// <summary>
        /// For a null namespace, returns every item's Name in table order; any other namespace
        /// yields an empty array.
        /// </summary>
        public sealed override string[] FindKeysByNamespace(XmpNamespace ns)
        {
            if (ns != null)
                return new string[0]; // Empty array
            // The array is sized from Count before the loop. With three items the loop fills
            // indexes 0, 1 and 2; with none, the first MoveNext fails and the empty array is
            // returned.
            string[] res = new string[_contents.Count];
            IDictionaryEnumerator em = _contents.GetEnumerator();
            int i = 0;
            if (em.MoveNext() == true)
            {
                do
                {
                    // Reads Name from each value rather than the key; CheckKeyAndValue keeps the
                    // two equal.
                    string s = ((XmpLocalizedTextItemNode)(em.Value)).Name;
                    res[i] = s;
                    ++i;
                }
                while (em.MoveNext() == true);
            }
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Requires a string key and an XmpLocalizedTextItemNode value whose Name equals the key.
        /// Unlike the other subclasses, node type and namespace are not checked.
        /// </summary>
        internal sealed override void CheckKeyAndValue(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");
            string text = null;
            XmpLocalizedTextItemNode xmpLocalizedTextItemNode = null;
            try
            {
                text = (string)key;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.SYSTEM_STRING_POINTER_REQUIRED, "key");
            }
            try
            {
                xmpLocalizedTextItemNode = (XmpLocalizedTextItemNode)value;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(ExceptionMessages.XmpLocalizedTextItemNode_POINTER_REQUIRED, "value");
            }
            // Equals is called on the node's Name, so the comparison is ordinal and
            // case-sensitive; key "A" does not match a node named "a".
            if (!xmpLocalizedTextItemNode.Name.Equals(text))
                throw new ArgumentException(ExceptionMessages.KEY_NOT_EQUALS_NODE_NAME);
            GC.KeepAlive(this);
        }
    }
}
