/*
 * String helpers. ReplaceFirst and ReplaceLast find a single occurrence by ordinal search and
 * share ReplaceByIndex for splicing. There is also a culture-aware Contains with compare options,
 * a Guid format check, conversion to a readable stream, and truncation to a maximum length.
 */
using System;
using System.Globalization;
using System.IO;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static partial class StringExtensionMethods
    {
        /// <summary>
        /// A null or empty source or oldValue returns source unchanged. "a-b-c" with "-" replaced
        /// by "+" gives "a+b-c" here and "a-b+c" from ReplaceLast.
        /// </summary>
        public static string ReplaceFirst(this string source, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue))
                return source;

            int index = source.IndexOf(oldValue, StringComparison.Ordinal);
            return ReplaceByIndex(source, oldValue, newValue, index);
        }
        public static string ReplaceLast(this string source, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue))
                return source;

            int index = source.LastIndexOf(oldValue, StringComparison.Ordinal);
            return ReplaceByIndex(source, oldValue, newValue, index);
        }

        /// <summary>
        /// A negative index means no match, and source comes back unchanged. A null newValue
        /// concatenates as empty, which deletes the match.
        /// </summary>
        private static string ReplaceByIndex(string source, string oldValue, string newValue, int index)
        {
            if (index < 0)
                return source;

            return source.Substring(0, index) + newValue + source.Substring(index + oldValue.Length);
        }

        /// <summary>
        /// Compare options such as IgnoreCase are honoured through CompareInfo.IndexOf, and the
        /// culture defaults to invariant when none is given.
        /// </summary>
        public static bool Contains(this string source, string subString, CompareOptions compareOptions, CultureInfo culture = null)
        {
            if (culture == null)
                culture = CultureInfo.InvariantCulture;
            return culture.CompareInfo.IndexOf(source, subString, compareOptions) >= 0;
        }

        /// <summary>
        /// Checks whether string is a systemwide unique identificator
        /// </summary>
        public static bool IsGuid(this string source)
        {
            return Guid.TryParse(source, out _);
        }

        /// <summary>
        /// Converts string to a stream
        /// </summary>
        public static Stream ToStream(this string source)
        {
            // Disposing the writer would also close the stream, so it is left undisposed. Flush
            // pushes buffered text into the stream, and rewinding lets the caller read from the
            // start.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(source);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Truncates string to the given length
        /// </summary>
        public static string Truncate(this string source, int length)
        {
            // Returns the same instance when it is already short enough. Otherwise "abcdef" with
            // length 3 gives "abc".
            if (source.Length <= length)
                return source;

            return source.Substring(0, length);
        }
    }
}
