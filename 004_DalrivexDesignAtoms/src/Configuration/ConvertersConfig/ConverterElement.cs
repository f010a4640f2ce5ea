/*
 * Maps one converter entry of a .config section onto typed properties, each reading and writing
 * the base ConfigurationElement indexer under its attribute name. The name, format, executable and
 * args attributes are required, and the configuration system reports an error when one is absent.
 * The timeout attribute is optional and defaults to 30. Name is marked as the key that
 * ConvertersCollection uses to identify entries.
 */
using System.Configuration;

namespace Dalrivex.DesignAtoms.Configuration.ConvertersConfig
{
    public class ConverterElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get
            {
                // The string cast works because the attribute is declared with a string property
                // type.
                return ((string)(base["name"]));
            }
            set
            {
                base["name"] = (value);
            }
        }

        [ConfigurationProperty("format", IsKey = false, IsRequired = true)]
        public string Format
        {
            get
            {
                return ((string)(base["format"]));
            }
            set
            {
                base["format"] = (value);
            }
        }

        [ConfigurationProperty("executable", IsKey = false, IsRequired = true)]
        public string Executable
        {
            get
            {
                return ((string)(base["executable"]));
            }
            set
            {
                base["executable"] = (value);
            }
        }

        [ConfigurationProperty("args", IsKey = false, IsRequired = true)]
        public string Arguments
        {
            get
            {
                return ((string)(base["args"]));
            }
            set
            {
                base["args"] = (value);
            }
        }

        [ConfigurationProperty("timeout", IsKey = false, IsRequired = false, DefaultValue = 30)]
        public int TimeOut
        {
            get
            {
                // Unboxes the stored value; when the attribute is omitted, it yields the declared
                // DefaultValue of 30.
                return ((int)(base["timeout"]));
            }
            set
            {
                base["timeout"] = (value);
            }
        }
    }
}
