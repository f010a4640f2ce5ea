/*
 * Supplies the remote asset source settings both as a raw string and as a typed
 * RemoteSourceConfiguration object.
 */
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;

namespace Dalrivex.DesignEditor.Code
{
    public interface IRemoteSourceConfigurationService
    {
        string Get();

        RemoteSourceConfiguration GetRemoteSourceConfiguration();
    }
}
