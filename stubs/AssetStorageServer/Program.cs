// Stand-in for the Asset Storage and Asset Processor services, which are not served here: starts the
// stand-in server on 127.0.0.1 and runs it until a line is entered or, without input, until it is stopped.
using System;
using System.IO;

namespace AssetStorageServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: port, data folder, API key. Defaults: 5055, ./asset-storage-data, "local-key".
        /// </summary>
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5055;
            var dataFolder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "asset-storage-data");
            var apiKey = args.Length > 2 ? args[2] : "local-key";

            using (var server = new AssetStorageServer($"http://127.0.0.1:{port}/", dataFolder, apiKey))
            {
                server.Start();
                Console.WriteLine($"Asset storage stand-in listening on {server.Url}, data in {dataFolder}");
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
