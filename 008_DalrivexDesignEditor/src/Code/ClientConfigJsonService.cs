/*
 * Reads the client configuration JSON through CachedConfigReader from the path held by
 * ISpConfiguration, and looks up one product theme by name in the deserialized settings.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignEditor.Code.Configuration;

namespace Dalrivex.DesignEditor.Code;

public class ClientConfigJsonService : IClientConfigJsonService
{
    private readonly ISpConfiguration _spConfiguration;

    public ClientConfigJsonService(ISpConfiguration spConfiguration)
    {
        _spConfiguration = spConfiguration;
    }

    public string Get()
    {
        return CachedConfigReader.ReadConfig(_spConfiguration.ClientConfigPath, "clientConfig");
    }

    public ProductThemeConfig GetProductTheme(string name)
    {
        // A null or empty name, missing ProductThemes or an unknown name all give null, and each
        // lookup reads the JSON through Get and deserializes it anew.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        var clientConfigJson = Get();
        var configSettings = PublicApiConfig.Deserialize(clientConfigJson);

        if (configSettings?.ProductThemes != null && configSettings.ProductThemes.ContainsKey(name))
        {
            return configSettings.ProductThemes[name];
        }

        return null;
    }
}
