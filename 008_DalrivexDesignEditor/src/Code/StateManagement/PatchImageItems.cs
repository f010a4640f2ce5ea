/*
 * Replaces the images of items listed in Images by downloading each mapped URL into the file cache
 * and setting the new storage id on the image source. Keys are matched against the outer item's
 * id, so a placeholder's own id selects its content image. Downloads run concurrently, and items
 * without a key are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class PatchImageItems : BaseStatePatchCommand
	{
		public Dictionary<string, string> Images { get; set; }

		public override async Task Patch(SpState state, IFileCache fileCache)
		{
			await Task.WhenAll(state.Product.GetAllItems().Select(async item =>
			{
				var imageItem = item as ImageItem ?? (item as Dalrivex.DesignAtoms.Model.Items.PlaceholderItem)?.Content as ImageItem;

				if (imageItem != null && Images.ContainsKey(item.Id) && Images.TryGetValue(item.Id, out var url))
				{
					string newStorageId = await DownloadToCache(url, fileCache);
					imageItem.Source.SetStorageId(newStorageId);
				}
			}));
		}
	}
}
