/*
 * Re-downloads into the file cache each image whose source origin type is "MemorySource",
 * including images held as placeholder content. It passes the origin data as a string URL source
 * and repoints the image source at the new storage id while keeping its origin. All downloads run
 * concurrently, and the patch completes once every one has finished.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class MemorySourceReloadAll : BaseStatePatchCommand
	{
		public const string Type = "MemorySource";

		public override async Task Patch(SpState state, IFileCache fileCache)
		{
			await Task.WhenAll(state.Product.GetAllItems().Select(i => i as ImageItem ?? (i as PlaceholderItem)?.Content as ImageItem)
									  .Where(i => i?.Source?.Origin?.Type == Type)
									  .Select(async (i) =>
									  {
										  var newStorageId = await DownloadToCache(i.Source.Origin.Data.ToObject<string>(), fileCache);
										  i.Source.SetStorageId(newStorageId, i.Source.Origin);
									  }));
		}
	}
}
