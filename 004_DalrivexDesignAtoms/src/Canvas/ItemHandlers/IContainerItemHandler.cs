/*
 * Exposes nested item handlers to a Func<ItemHandler, bool> callback, returning bool.
 */
using System;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IContainerItemHandler
    {
        bool UpdateNestedItemHandlers(Func<ItemHandler, bool> updateFunc);
    }
}
