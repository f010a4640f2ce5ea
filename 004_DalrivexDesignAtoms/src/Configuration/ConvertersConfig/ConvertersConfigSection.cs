/*
 * Exposes the "Converters" child element as a ConvertersCollection.
 */
using System.Configuration;

namespace Dalrivex.DesignAtoms.Configuration.ConvertersConfig
{
    public class ConvertersConfigSection : ConfigurationSection
    {
        [ConfigurationProperty("Converters")]
        public ConvertersCollection Converters
        {
            get { return ((ConvertersCollection)(this["Converters"])); }
        }
    }
}
