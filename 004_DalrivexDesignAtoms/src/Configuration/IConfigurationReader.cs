using System.Collections.Generic;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;

namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Interface for an configuration reader, which parses a config element(s)
    /// and returns DesignAtom configuration element.
    /// </summary>
    public interface IConfigurationReader
    {
        /// <summary>
        /// Returns the raw string value of a named parameter.
        /// </summary>
        string GetParameter(string name); 
        /// <summary>
        /// Converter entries listed in configuration.
        /// </summary>
        IEnumerable<ConverterElement> GetConvertersConfiguration();
    }
}
