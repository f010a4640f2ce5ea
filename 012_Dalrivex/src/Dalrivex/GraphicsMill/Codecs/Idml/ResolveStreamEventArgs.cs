using System;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    /// <summary>
    /// Lets a ResolveStream handler supply the contents of a linked file by setting Stream. Null
    /// means the link is unresolved.
    /// </summary>
    public class ResolveStreamEventArgs : EventArgs
    {
        String _fileName;

        #region Constructors
        internal ResolveStreamEventArgs(String fileName)
        {
            _fileName = fileName;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets path to the file with images or text
        /// </summary>
        public String FileName
        {
            get
            {
                return _fileName;
            }
        }
        /// <summary>
        /// Copied into native memory after the handler returns; the reader then disposes it.
        /// </summary>
        public Stream Stream;
        #endregion
    }
}
