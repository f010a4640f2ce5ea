/*
 * Gathers image URLs from root items and from each non-null surface's items, for one ItemsData or
 * a sequence of them.
 */
using Dalrivex.DesignAtoms.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class ItemsDataExtensionMethods
    {
        public static IEnumerable<string> GetImageUrls(this ItemsData itemsData)
        {
            // Null ItemsData or RootItems leaves result null.
            IEnumerable<string> result = itemsData?.RootItems?.GetImageUrls();

            if (itemsData?.Surfaces != null)
            {
                // Each surface's URLs are merged with Union, which also drops URLs repeated across
                // root items and surfaces.
                result = itemsData
                    .Surfaces
                    .Where(surface => surface.Value != null)
                    .Aggregate(result, (current, surface) => current.Union(surface.Value?.GetImageUrls()));
            }

            return result;
        }

        public static IEnumerable<string> GetImageUrls(this IEnumerable<ItemsData> itemsDataCollection)
        {
            // Flattens with SelectMany, so URLs shared between different ItemsData entries are not
            // deduplicated here.
            return itemsDataCollection.SelectMany(x => x.GetImageUrls());
        }
    }
}
