/*
 * Checks items data against the product's items, grouped by name. For each item whose name matches
 * a data key, it creates a per-item validator from the factory, lets the item accept it, and
 * collects the results. After all items are visited it throws ItemsDataValidationException if any
 * result is an error. ValidateAndLog is a separate static check that only writes warnings.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Validators
{
    public class ItemsDataValidator : IItemsDataValidator
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly ItemDataValidator.Factory _itemDataValidatorFactory;
        public ItemsDataValidator(ItemDataValidator.Factory itemDataValidatorFactory)
        {
            _itemDataValidatorFactory = itemDataValidatorFactory;
        }

        /// <summary>
        /// Looks only at root items; it warns when a plain Text value parses as XML and no
        /// FormattedText is set, and it never throws.
        /// </summary>
        public static void ValidateAndLog(ItemsData itemsData, ILogger logger)
        {
            foreach (var pair in itemsData.RootItems)
            {
                var itemName = pair.Key;
                var itemData = pair.Value;

                if (itemData.FormattedText == null && itemData.Text != null && Model.Utils.TextUtils.IsValidXml(itemData.Text))
                {
                    logger.Warn("ItemData validation warning for layer " + itemName + ". ItemData.Text cannot contain unescaped xml.");
                }
            }
        }

        public async Task Validate(IEnumerable<BaseItem> items, DataSet dataSet)
        {
            // A null data set, or a null list, is treated as empty; each items data is checked in
            // turn, so the first one with an error throws and stops the rest.
            foreach (var surfaceData in dataSet?.SurfacesData ?? new List<SurfaceData>())
            {
                foreach (var itemsData in surfaceData.Data ?? new List<ItemsData>())
                {
                    await Validate(items, itemsData.RootItems).ConfigureAwait(false);
                }
            }
        }

		public async Task Validate(IEnumerable<BaseItem> items, ItemsData itemsData)
		{
			await Validate(items, itemsData.RootItems);
		}

		/// <summary>
		/// Names are grouped case-insensitively, so items named "Logo" and "logo" both receive data
		/// keyed "LOGO"; data keys with no matching item are skipped.
		/// </summary>
		public async Task Validate(IEnumerable<BaseItem> items, ItemDataCollection itemsData)
        {
            var itemsDictionary = new Dictionary<string, List<BaseItem>>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var item in items)
            {
                if (!itemsDictionary.ContainsKey(item.Name))
                {
                    itemsDictionary.Add(item.Name, new List<BaseItem>());
                }
                itemsDictionary[item.Name].Add(item);
            }

            var validationResults = new List<ValidationResult>(0);

            foreach (var itemData in itemsData)
            {
                if (itemsDictionary.ContainsKey(itemData.Key))
                {
                    foreach (var item in itemsDictionary[itemData.Key])
                    {
                        // A new validator is created for each item, even when several items share
                        // one data entry.
                        var itemDataValidator = _itemDataValidatorFactory(itemData.Value);                        
                        validationResults.AddRange(await item.Accept(itemDataValidator).ConfigureAwait(false));
                    }
                }
            }

            // All results are collected before this check, so the exception lists every problem
            // found in this collection, not only the first.
            if (validationResults.Any(result => result.Error))
            {
                throw new ItemsDataValidationException(validationResults.ToArray());
            }
        }
    }
}
