/*
 * Applies a DataSet and ItemsData to the state through the injected IVdpService. The work is
 * synchronous, and the returned task is already completed, so the file cache goes unused.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class PatchVdpDataCommand : BaseStatePatchCommand
	{
		private readonly IVdpService _vdpService;

		public DataSet DataSet { get; set; }
		public ItemsData ItemsData { get; set; }

		public PatchVdpDataCommand(IVdpService vdpService)
		{
			_vdpService = vdpService;
		}

		public override Task Patch(SpState state, IFileCache fileCache)
		{
			_vdpService.SetStateVdpData(state, DataSet, ItemsData);
			return Task.CompletedTask;
		}
	}
}
