using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public partial class LayoutItem
    {
        /// <summary>
        /// The order of the layout's items is kept as their ids in a tag. The clone's children
        /// may have new ids, so the order is rewritten to them, matching children by position.
        /// Ids without a match are kept as they are.
        /// </summary>
        private void _cloneLayoutItemsOrder(LayoutItem clone)
        {
            if (!Tags.TryGetValue(_layoutItemsOrderKey, out var value) || value == null)
                return;

            var order = value is JArray array ? array.ToObject<string[]>() : value as string[];
            if (order == null)
                return;

            var newIds = Items.Zip(clone.Items, (source, cloned) => new { source.Id, NewId = cloned.Id })
                .GroupBy(pair => pair.Id)
                .ToDictionary(group => group.Key, group => group.First().NewId);

            clone.Tags[_layoutItemsOrderKey] = order.Select(id => id != null && newIds.TryGetValue(id, out var newId) ? newId : id).ToArray();
        }
    }
}
