/*
 * Reads the preferred fallback font list from configuration as a semicolon-separated string.
 */
using Dalrivex.DesignAtoms.Configuration;
using System;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class IConfigurationExtensionMethods
    {
        public static string[] GetFallbackFonts(this IConfiguration config)
        {
            if (config == null)
                return null;

            var fallbackFontsDefinition = config.PreferredFallbackFonts;

            if (string.IsNullOrEmpty(fallbackFontsDefinition))
                return null;

            // Empty segments are dropped but spaces are kept, e.g. "Arial;;Tahoma;" gives
            // ["Arial", "Tahoma"], while "Arial; Tahoma" gives "Arial" and " Tahoma".
            return fallbackFontsDefinition.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
