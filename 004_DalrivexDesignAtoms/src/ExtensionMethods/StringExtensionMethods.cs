using System;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static partial class StringExtensionMethods
    {
        /// <summary>
        /// This method is just a safer alternative for the <see cref="string.Substring(System.Int32,System.Int32)"/>
        /// </summary>
        /// <param name="index">The zero-based starting character position of a substring in this instance.</param>
        /// <param name="length">The number of characters in the substring.</param>
        public static string SafeSubstring(this string source, int index, int length)
        {
            // Returns null instead of throwing when the range runs past the end. A negative index
            // or length still throws.
            if (index + length > source.Length) return null;
            return source.Substring(index, length);
        }
    }
}
