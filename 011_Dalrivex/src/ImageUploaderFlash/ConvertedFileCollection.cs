/*
 * Holds converted files under both an integer index and a string name, filling two dictionaries in
 * step through Add; lookups by either key return null when absent, and enumeration walks the index
 * dictionary's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a collection of converted files.</para>
    /// </summary>
    public class ConvertedFileCollection : IEnumerable<ConvertedFile>
    {
        internal ConvertedFileCollection() { }

        private Dictionary<String, ConvertedFile> nameToFileMap = new Dictionary<string, ConvertedFile>();
        private Dictionary<Int32, ConvertedFile> indexToFileMap = new Dictionary<Int32, ConvertedFile>();

        /// <summary>
        /// Both maps are written with Dictionary.Add, so an index or name already present throws
        /// ArgumentException.
        /// </summary>
        internal void Add(Int32 index, String key, ConvertedFile convertedFile)
        {
            nameToFileMap.Add(key, convertedFile);
            indexToFileMap.Add(index, convertedFile);
        }

        /// <summary>
        /// <para>Gets the object with the given index.</para>
        /// </summary>
        public ConvertedFile Get(Int32 index)
        {
            try
            {
                // A missing index is turned into null instead of an exception, so callers test the
                // result for null.
                return indexToFileMap[index];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        private ConvertedFile Get(String name)
        {
            try
            {
                return nameToFileMap[name];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// <para>Gets the converted file.</para>
        /// </summary>
        public ConvertedFile this[Int32 index]
        {
            get { return Get(index); }
        }

        /// <summary>
        /// <para>Gets the converted file..</para>
        /// </summary>
        public ConvertedFile this[String name]
        {
            get { return Get(name); }
        }

        #region IEnumerable<ConvertedFile> Members

        /// <summary>
        /// Each file appears once here even though it is also reachable by name, since only the
        /// index map is enumerated.
        /// </summary>
        public IEnumerator<ConvertedFile> GetEnumerator()
        {
            return indexToFileMap.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
