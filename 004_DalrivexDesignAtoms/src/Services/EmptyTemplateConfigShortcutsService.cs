/*
 * Supplies an empty shortcuts configuration: the text of an empty JSON object, and a zero-length
 * byte array.
 */
using Dalrivex.DesignAtoms.Configuration;

namespace Dalrivex.DesignAtoms.Services
{
    public class EmptyTemplateConfigShortcutsService : ITemplateConfigShortcutsService
    {
        public string Get()
        {
            return "{}";
        }

        public byte[] GetBytes()
        {
            return new byte[0];
        }
    }
}
