/*
 * Defines two patch commands applied to an SpState with a file cache. The composite runs its child
 * commands in list order, awaiting each before the next starts. The other command stores Data in
 * the product's tags under the user tag key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class CompositeStatePatchCommand : IStatePatchCommand
	{
		/// <summary>
		/// Each list element is serialized through StatePatchCommandConvertor, so the concrete
		/// command type survives a round trip.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(ItemConverterType = typeof(Serialization.StatePatchCommandConvertor))]
		public List<IStatePatchCommand> Commands { get; set; }

		public async Task Patch(SpState state, IFileCache fileCache)
		{
			// A null list is a no-op. An empty list is also a no-op.
			if (Commands != null)
			{
				foreach (var c in Commands)
				{
					await c.Patch(state, fileCache);
				}
			}
		}
	}

	public class PatchProductTags : BaseStatePatchCommand
	{
		public object Data { get; set; }

		public override async Task Patch(SpState state, IFileCache fileCache)
		{
			// Assigning through the indexer overwrites any earlier value under that key.
			state.Product.Tags[ModelComponent.UserTagKey] = Data;
		}
	}
}
