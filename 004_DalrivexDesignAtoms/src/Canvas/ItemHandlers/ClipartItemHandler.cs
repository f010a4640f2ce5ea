/*
 * Handles a clipart item by passing its services and the item to the group item handler unchanged,
 * adding nothing beyond the constructor.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class ClipartItemHandler : GroupItemHandler
    {
		public ClipartItemHandler(IConfiguration configuration
			, IFileCache fileCache, IColorManagement colorManagement
			, Services.Logger.ILogger ccLogger
			, IGmColorConverter gmColorConverter, ClipartItem item) : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
		{
		}
	}
}
