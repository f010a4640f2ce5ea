/*
 * Reads string settings from one configuration section, named by a subclass, by treating that
 * section as a flat name/value collection.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Dalrivex.DesignAtoms.Configuration
{
    public abstract class BaseConfiguration
    {
        protected readonly string _sectionName;

        protected BaseConfiguration(string sectionName)
        {
            _sectionName = sectionName;
        }

        /// <summary>
        /// Returns null when the section is missing, is not a NameValueCollection, or lacks the
        /// name.
        /// </summary>
        protected string GetParameter(string name)
        {
            return (ConfigurationManager.GetSection(_sectionName) as NameValueCollection)?[name];
        }
    }
}
