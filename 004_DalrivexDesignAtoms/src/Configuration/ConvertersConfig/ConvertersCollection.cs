/*
 * Creates a ConverterElement for each "Converter" child element and keys each one by its Name.
 */
using System.Configuration;

namespace Dalrivex.DesignAtoms.Configuration.ConvertersConfig
{
    [ConfigurationCollection(typeof(ConverterElement), AddItemName = "Converter")]
    public class ConvertersCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ConverterElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ConverterElement)(element)).Name;
        }
    }
}
