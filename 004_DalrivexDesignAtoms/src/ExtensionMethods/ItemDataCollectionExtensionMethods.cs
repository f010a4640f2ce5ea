/*
 * Picks the image values of item data that look like web addresses, returning them as a lazy
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class ItemDataCollectionExtensionMethods
    {
        public static IEnumerable<string> GetImageUrls(this ItemDataCollection itemsData)
        {
            // The "http" prefix test also admits "https" values; empty images and anything else,
            // such as relative paths, are skipped.
            return itemsData
                .Where(item => !string.IsNullOrEmpty(item.Value.Image) && item.Value.Image.StartsWith("http"))
                .Select(item => item.Value.Image);
        }
    }
}
