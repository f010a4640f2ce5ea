/*
 * Keeps a process-wide registry of XMP namespace URI and prefix pairs in a static list guarded by
 * one mutex. The public static methods take the mutex and hand off to underscore-prefixed internal
 * versions, which scan the list without locking, so internal callers must already hold the mutex.
 * Adding a namespace reuses any entry with the same URI and renames a clashing prefix by appending
 * an underscore and a counter. The static constructor fills the list before any of these methods
 * can run.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    using Dalrivex.GraphicsMill.Codecs;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Threading;

    public sealed partial class XmpNamespace : IDisposable
    {
        /// <summary>
        /// Entries in insertion order; the index accepted by GetNamespaceByIndex is a position in
        /// this list.
        /// </summary>
        private static ArrayList s_pNamespaces;
        /// <summary>
        /// A Mutex can be reacquired by the thread that owns it, which _AddNamespace relies on when
        /// it calls the locking GetNamespaceByUri while AddNamespace already holds this lock.
        /// </summary>
        private static Mutex s_pNamespaceMutex;
        private string _uri;
        private string _prefix;

        static XmpNamespace()
        {
            _ = StaticInitializer.CheckInit;
            s_pNamespaceMutex = new Mutex();
            s_pNamespaces = new ArrayList();
            // The list is filled under the same lock that the public accessors take.
            s_pNamespaceMutex.WaitOne();
            try
            {
                GetRegisteredNamespaces();
            }
            finally
            {
                s_pNamespaceMutex.ReleaseMutex();
            }
        }

        private XmpNamespace(string uri, string prefix)
        {
            this._uri = uri;
            this._prefix = prefix;
        }

        public static XmpNamespace GetNamespaceByUri(string uri)
        {
            XmpNamespace namespace2 = null;
            // Taking the mutex keeps a concurrent AddNamespace from changing the list during the
            // scan.
            s_pNamespaceMutex.WaitOne();
            try
            {
                namespace2 = _GetNamespaceByUri(uri);
            }
            finally
            {
                s_pNamespaceMutex.ReleaseMutex();
            }
            return namespace2;
        }

        public static XmpNamespace GetNamespaceByPrefix(string prefix)
        {
            XmpNamespace namespace2 = null;
            s_pNamespaceMutex.WaitOne();
            try
            {
                namespace2 = _GetNamespaceByPrefix(prefix);
            }
            finally
            {
                s_pNamespaceMutex.ReleaseMutex();
            }
            return namespace2;
        }

        public static XmpNamespace GetNamespaceByIndex(int index)
        {
            XmpNamespace namespace2 = null;
            s_pNamespaceMutex.WaitOne();
            try
            {
                namespace2 = _GetNamespaceByIndex(index);
            }
            finally
            {
                s_pNamespaceMutex.ReleaseMutex();
            }
            return namespace2;
        }

        public static XmpNamespace AddNamespace(string uri, string prefix)
        {
            XmpNamespace namespace2 = null;
            s_pNamespaceMutex.WaitOne();
            try
            {
                namespace2 = _AddNamespace(uri, prefix);
            }
            finally
            {
                s_pNamespaceMutex.ReleaseMutex();
            }
            return namespace2;
        }

        public static int NamespaceCount
        {
            get
            {
                s_pNamespaceMutex.WaitOne();
                try
                {
                    return _NamespaceCount;
                }
                finally
                {
                    s_pNamespaceMutex.ReleaseMutex();
                }
            }
        }

        public string Uri
        {
            get
            {
                return this._uri;
            }
        }

        public string Prefix
        {
            get
            {
                return this._prefix;
            }
        }

        /// <summary>
        /// Builds a free prefix from a taken one by dropping its last character and appending "_N:"
        /// with the smallest free N. For example, "dc:" becomes "dc_0:", or "dc_1:" if "dc_0:" is
        /// also registered. An empty pPrefix makes Substring throw.
        /// </summary>
        internal static string GetUniquePrefix(string pPrefix)
        {
            string baseName = pPrefix.Substring(0, pPrefix.Length - 1);
            int counter = 0;
            string candidate = string.Concat(baseName, "_", counter.ToString(), ":");
            while (ExistsNamespaceWithPrefix(candidate))
            {
                counter++;
                candidate = string.Concat(baseName, "_", counter.ToString(), ":");
            }
            return candidate;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ExistsNamespaceWithPrefix(string pPrefix)
        {
            for (int i = 0; i < s_pNamespaces.Count; i++)
            {
                string existing = ((XmpNamespace)s_pNamespaces[i])._prefix;
                if (pPrefix.Equals(existing))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry whose URI equals uri, or null when none matches.
        /// </summary>
        internal static XmpNamespace _GetNamespaceByUri(string uri)
        {
            for (int i = 0; i < s_pNamespaces.Count; i++)
            {
                XmpNamespace item = (XmpNamespace)s_pNamespaces[i];
                if (item._uri.Equals(uri))
                {
                    return item;
                }
            }
            return null;
        }

        internal static XmpNamespace _GetNamespaceByPrefix(string prefix)
        {
            for (int i = 0; i < s_pNamespaces.Count; i++)
            {
                XmpNamespace item = (XmpNamespace)s_pNamespaces[i];
                if (item._prefix.Equals(prefix))
                {
                    return item;
                }
            }
            return null;
        }

        internal static XmpNamespace _GetNamespaceByIndex(int index)
        {
            // ArrayList throws ArgumentOutOfRangeException for an index below zero or not less
            // than _NamespaceCount.
            return (XmpNamespace)s_pNamespaces[index];
        }

        internal static XmpNamespace _AddNamespace(string uri, string prefix)
        {
            // An entry with the same URI is returned as it is, and the requested prefix is then
            // ignored.
            XmpNamespace existing = GetNamespaceByUri(uri);
            if (existing != null)
            {
                return existing;
            }
            string uniquePrefix = prefix;
            // The prefix changes only on a clash, so the stored prefix can differ from the one
            // passed in.
            if (ExistsNamespaceWithPrefix(prefix))
            {
                uniquePrefix = GetUniquePrefix(prefix);
            }
            XmpNamespace namespace2 = new XmpNamespace(uri, uniquePrefix);
            s_pNamespaces.Add(namespace2);
            return namespace2;
        }

        internal static int _NamespaceCount
        {
            get
            {
                return s_pNamespaces.Count;
            }
        }

        private void ReleaseResources()
        {
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            // Disposing affects only this instance; the entry stays in s_pNamespaces and lookups
            // still return it.
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
