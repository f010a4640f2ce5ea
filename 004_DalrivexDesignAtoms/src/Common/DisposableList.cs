/*
 * A list that owns its items: Dispose calls Dispose on each item in list order without removing
 * them from the list.
 */
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Common
{
    public class DisposableList<T> : List<T>, IDisposable where T : IDisposable
    {
        public DisposableList()
        {
        }

        public DisposableList(IEnumerable<T> items)
            :base(items)
        {
        }

        public void Dispose()
        {
            ForEach(disposableItem => disposableItem.Dispose());
        }
    }
}
