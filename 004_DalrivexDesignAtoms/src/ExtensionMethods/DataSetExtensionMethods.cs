/*
 * Collects image URLs from every surface of a data set, flattening surface items into one lazy
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class DataSetExtensionMethods
    {
        public static IEnumerable<string> GetImageUrls(this DataSet dataSet)
        {
            var surfacesData = dataSet?.SurfacesData;

            // A missing data set or surface list yields null, not an empty sequence, so callers
            // must check before enumerating.
            if (surfacesData == null)
                return null;

            return surfacesData
                .SelectMany(x => x.Data)
                .SelectMany(x => x.GetImageUrls());
        }
    }
}
