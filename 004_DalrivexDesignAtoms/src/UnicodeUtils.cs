namespace Dalrivex.DesignAtoms
{
    /// <summary>
    /// Represents helper methods to working with unicode.
    /// </summary>
    public class UnicodeUtils
    {
        /// <summary>
        /// Determines whether the specified character is a high surrogate.
        /// </summary>
        /// <param name="symbol">Character to determine.</param>
        /// <returns></returns>
        public static bool IsHighSurrogateChar(char symbol)
        {
            // High surrogates run from 0xD800 to 0xDBFF, the first half of a UTF-16 pair; low
            // surrogates 0xDC00 to 0xDFFF give false.
            var int32Symbol = System.Convert.ToInt32(symbol);
            if (int32Symbol >= 0xD800 && int32Symbol <= 0xDBFF)
            {
                return true;
            }
            return false;
        }
    }
}
