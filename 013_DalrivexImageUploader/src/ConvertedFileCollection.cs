using System;
using System.Collections.Generic;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// A collection of <see cref="Dalrivex.ImageUploader.ConvertedFile"/> instances.
    /// </summary>
    public class ConvertedFileCollection : IEnumerable<ConvertedFile>
    {
        /// <summary>
        /// Both maps hold the same files; they are filled together by Add.
        /// </summary>
        private Dictionary<string, ConvertedFile> nameToFileMap = new Dictionary<string, ConvertedFile>();
        private Dictionary<int, ConvertedFile> indexToFileMap = new Dictionary<int, ConvertedFile>();

        internal ConvertedFileCollection()
        { }

        /// <summary>
        /// A duplicate key or index throws ArgumentException from Dictionary.Add; if only the index
        /// is a duplicate, the name entry has already been added.
        /// </summary>
        internal void Add(int index, string key, ConvertedFile convertedFile)
        {
            nameToFileMap.Add(key, convertedFile);
            indexToFileMap.Add(index, convertedFile);
        }

        /// <summary>
        /// Returns the instance of <see cref="Dalrivex.ImageUploader.ConvertedFile"/> by its' index number, as a zero-based value, in the <see cref="Dalrivex.ImageUploader.ConvertedFileCollection"/>.
        /// </summary>
        /// <param name="index">A zero-based value that represents the index of a item in the <see cref="Dalrivex.ImageUploader.ConvertedFileCollection"/> to get.</param>        
        public ConvertedFile Get(int index)
        {
            // A missing index gives null rather than an exception.
            try
            {
                return indexToFileMap[index];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// A missing name gives null; a null name throws ArgumentNullException from the dictionary.
        /// </summary>
        private ConvertedFile Get(string name)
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
        /// Gets a uploaded file object by its' index.
        /// </summary>
        /// <param name="index">Index of the uploaded file.</param>
        /// <returns>Instance of the uploaded file.</returns>
        public ConvertedFile this[int index]
        {
            get
            {
                return this.Get(index);
            }
        }

        /// <summary>
        /// Gets a uploaded file object by its' name.
        /// </summary>
        /// <param name="name">Name of the uploaded file.</param>
        /// <returns>Instance of the uploaded file.</returns>
        public ConvertedFile this[string name]
        {
            get
            {
                return this.Get(name);
            }
        }

        /// <summary>
        /// Returns an <see cref="IEnumerator&lt;T&gt;"/> interface that iterates through <see cref="Dalrivex.ImageUploader.ConvertedFile"/> objects.
        /// </summary>
        public IEnumerator<ConvertedFile> GetEnumerator()
        {
            // Dictionary enumeration order is not guaranteed to follow the index order.
            return indexToFileMap.Values.GetEnumerator();
        }

        #region IEnumerable Members

        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
