using System;
using System.Collections.ObjectModel;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents collection of converters.</para>
    /// </summary>
    public class ConverterCollection : Collection<Converter>
    {
        /// <summary>
        /// The internal constructor means only the owning control creates this collection.
        /// </summary>
        internal ConverterCollection() { }
    }
}
