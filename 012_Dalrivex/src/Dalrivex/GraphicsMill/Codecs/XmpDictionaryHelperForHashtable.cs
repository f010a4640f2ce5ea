/*
 * Collects facts from a Hashtable whose values are XmpNode objects: the distinct namespaces those
 * nodes use, or the names of nodes in one given namespace. Both static methods walk the table
 * twice. The first pass counts matches to size an exact array, and the second enumerates again to
 * fill it, so the table must not change between passes. Results follow the Hashtable's enumeration
 * order, which is unspecified.
 */
using System;
using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// This class is helper for internal routines
    /// </summary>
    internal class XmpDictionaryHelperForHashtable
    {
        public XmpDictionaryHelperForHashtable()
        {
        }

        /// <summary>
        /// Retrives array of namespaces contained in hashtable.
        /// </summary>
        /// <param name="hash">source hashtable</param>
        /// <returns>resulting array</returns>
        internal static XmpNamespace[] GetNamespaces(Hashtable hash)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            // Find out needed array size
            int count = 0;
            IDictionaryEnumerator idh = hash.GetEnumerator();
            // nsHash serves only as a set of namespaces already seen; its values are unused empty
            // strings, and distinctness follows XmpNamespace's own equality and hash code.
            Hashtable nsHash = new Hashtable();

            if (idh.MoveNext())
            {
                do
                {
                    // Any value that is not an XmpNode throws InvalidCastException here, and the
                    // base Namespace getter can throw ArgumentException when a node's name has no
                    // prefix.
                    XmpNode node = (XmpNode)idh.Value;

                    if (!nsHash.Contains(node.Namespace))
                    {
                        XmpNamespace key = node.Namespace;
                        string value = "";
                        nsHash.Add(key, value);
                        count++;                        
                    }
                }
                while (idh.MoveNext());
            }
            XmpNamespace[] result = new XmpNamespace[count];
            // reset counter
            count = 0;
            // The set is emptied so the second pass repeats the same first-seen test and writes
            // each namespace once, filling exactly count slots.
            nsHash.Clear();

            // Fill resulting array
            idh = hash.GetEnumerator();

            if (idh.MoveNext())
            {
                do
                {
                    XmpNode node = (XmpNode)idh.Value;

                    if (!nsHash.Contains(node.Namespace))
                    {
                        string value = "";
                        XmpNamespace key = node.Namespace;
                        nsHash.Add(key, value);

                        XmpNamespace ns = node.Namespace;
                        result[count] = ns;
                        count++;
                    }
                }
                while (idh.MoveNext());
            }

            // An empty table gives an empty array rather than null.
            return result;            
        }

        /// <summary>
        /// Retrives array of tags which core XmpNamespace belogs to
        /// </summary>
        /// <param name="hash">source hashtable</param>
        /// <param name="ns">XmpNamespace</param>
        internal static string[] FindKeysByNamespace(Hashtable hash, XmpNamespace ns)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            if (ns == null)
            {
                throw new ArgumentNullException("ns");
            }

            // Find out needed array size
            int count = 0;
            IDictionaryEnumerator idh = hash.GetEnumerator();
            if (idh.MoveNext())
            {
                do
                {
                    XmpNode node = (XmpNode)idh.Value;

                    // Matching compares Uri values rather than namespace objects, and nodes with
                    // no namespace are skipped; for example, if two of three nodes share ns.Uri,
                    // the array has length 2.
                    if (node.Namespace != null && ns.Uri.Equals(node.Namespace.Uri))
                    {
                        count++;
                    }
                }
                while (idh.MoveNext());
            }

            string[] result = new string[count];

            // Reset counter
            count = 0;

            // Fill needed array
            idh = hash.GetEnumerator();
            if (idh.MoveNext())
            {
                do
                {
                    XmpNode node = (XmpNode)idh.Value;

                    if (node.Namespace != null && ns.Uri.Equals(node.Namespace.Uri))
                    {
                        // The node's own Name is returned, not the Hashtable key under which it is
                        // stored.
                        string name = node.Name;
                        result[count] = name;
                        count++;
                    }
                }
                while (idh.MoveNext());
            }

            return result;
        }
    }
}
