/*
 * Get returns the shortcuts configuration read through CachedConfigReader under the
 * "templateConfigShortcuts" key, and GetBytes returns Md5Utils' file id for the same path; both
 * read the path from configuration on each call.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignEditor.Code.Configuration;

namespace Dalrivex.DesignEditor.Code
{
	public class TemplateConfigShortcutsService : ITemplateConfigShortcutsService
	{
		private readonly ISpConfiguration _spConfiguration;

		public TemplateConfigShortcutsService(ISpConfiguration spConfiguration)
		{
			_spConfiguration = spConfiguration;
		}

		public string Get()
		{
			return CachedConfigReader.ReadConfig(_spConfiguration.TemplateConfigShortcutsPath, "templateConfigShortcuts");
		}

		public byte[] GetBytes()
		{
			return Md5Utils.ComputeFileId(_spConfiguration.TemplateConfigShortcutsPath);
		}
	}
}
