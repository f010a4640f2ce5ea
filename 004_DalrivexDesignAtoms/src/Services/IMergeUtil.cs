/*
 * Combines several objects of one reference type into a single object of that type, taken from an
 * array or from any enumerable.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using System.Collections.Generic;

    public interface IMergeUtil
    {
        T Merge<T>(params T[] objects) where T : class;

        T Merge<T>(IEnumerable<T> objects) where T : class;
    }
}
