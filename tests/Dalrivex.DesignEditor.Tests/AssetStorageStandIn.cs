using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Autofac;
using StorageConfiguration = Dalrivex.DesignAtoms.StorageServices.Configuration.IConfiguration;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The asset-storage stand-in on a free loopback port over a temp folder, and the storage
    /// address that the site reads from Web.config, pointed at it.
    /// </summary>
    internal sealed class AssetStorageStandIn : IDisposable
    {
        public const string ApiKey = "test-key";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "editorstorage-" + Guid.NewGuid().ToString("N"));

        public AssetStorageStandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new AssetStorageServer.AssetStorageServer($"http://127.0.0.1:{port}/", _folder, ApiKey);
            Server.Start();
        }

        public AssetStorageServer.AssetStorageServer Server { get; }

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterInstance(new Storage(Server.Url)).As<StorageConfiguration>();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(_folder, true);
        }

        private sealed class Storage : StorageConfiguration
        {
            public Storage(string url) => AssetStorageEndpoint = AssetProcessorEndpoint = url;
            public int RetryCount => 0;
            public string AssetStorageEndpoint { get; }
            public string AssetStorageApiKey => ApiKey;
            public string AssetProcessorEndpoint { get; }
            public string AssetProcessorApiKey => ApiKey;
        }
    }
}
