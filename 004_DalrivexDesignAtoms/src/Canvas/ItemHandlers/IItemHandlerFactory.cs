/*
 * Produces an ItemHandler for a model Item. The second overload also takes a
 * forceLegacyTextRendering flag.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IItemHandlerFactory
    {
        ItemHandler CreateItemHandler(Item item);

        ItemHandler CreateItemHandler(Item item, bool forceLegacyTextRendering);
    }
}
