/*
 * Returns the client configuration as a raw string and looks up a product theme by name.
 */
using Dalrivex.DesignAtoms.Configuration;

namespace Dalrivex.DesignEditor.Code
{
    public interface IClientConfigJsonService
    {
        string Get();

        ProductThemeConfig GetProductTheme(string name);
    }
}
