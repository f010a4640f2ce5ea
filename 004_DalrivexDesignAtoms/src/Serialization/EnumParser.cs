/*
 * Turns a string into an enum value, falling back to the given default, or else the enum's zero
 * value, when the text is null, empty or fails to parse.
 */
using System;

namespace Dalrivex.DesignAtoms.Serialization
{
    public static class EnumParser
    {
        public static TEnum TryParse<TEnum>(string stringValue, TEnum? defaultValue = null)
            where TEnum : struct, IConvertible
        {
            if (!typeof (TEnum).IsEnum)
                throw new ArgumentException("TEnum must be an enumerated type", "TEnum");

            if (string.IsNullOrEmpty(stringValue))
                return defaultValue ?? default(TEnum);

            // This overload is case-sensitive.
            if (Enum.TryParse(stringValue, out TEnum result))
                return result;

            return defaultValue ?? default(TEnum);
        }
    }
}
