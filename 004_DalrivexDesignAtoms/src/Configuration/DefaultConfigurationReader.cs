/*
 * Reads settings from the application configuration file: name/value parameters from a section
 * named at construction, and converter elements from a fixed converters section.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;

namespace Dalrivex.DesignAtoms.Configuration
{
	public class DefaultConfigurationReader : IConfigurationReader
	{
		readonly string _sectionName;
		readonly string _convertersSectionName = "Dalrivex.DesignAtoms.Converters";


		public DefaultConfigurationReader(string sectionName)
		{
			_sectionName = sectionName;
		}

		public string GetParameter(string name)
		{
			// Returns null when the section is absent, is not a name/value collection, or lacks
			// the key.
			return (ConfigurationManager.GetSection(_sectionName) as NameValueCollection)?[name];
		}

		public IEnumerable<ConverterElement> GetConvertersConfiguration()
		{
			var convertersConfigurationSection = ConfigurationManager.GetSection(_convertersSectionName) as ConvertersConfigSection;
			// Yields null, not an empty sequence, when the converters section is missing, and the
			// cast runs only as the caller enumerates.
			return convertersConfigurationSection?.Converters.Cast<ConverterElement>();
		}
	}
}
