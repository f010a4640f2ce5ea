using System;
using System.IO;
using System.Web.Hosting;
using Dalrivex.DesignAtoms.Configuration;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    /// <summary>
    /// App-relative paths in an ASP.NET application domain (as the hosted site runs) over a temp
    /// site whose bin holds this assembly and the design core, resolved outside a request, as the
    /// task queue does.
    /// </summary>
    public class AppRelativePathTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "hosted-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        [Fact]
        public void AnAppRelativePathOutsideARequestIsResolvedAgainstTheApplicationRoot()
        {
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            foreach (var assembly in new[] { typeof(HostedPaths).Assembly, typeof(DefaultApplicationEnvironment).Assembly })
                File.Copy(assembly.Location, Path.Combine(_root, "bin", Path.GetFileName(assembly.Location)));
            var host = (HostedPaths)ApplicationHost.CreateApplicationHost(typeof(HostedPaths), "/", _root);

            Assert.Equal(Path.Combine(_root, "App_Data", "UserDataFolder"), host.GetAbsolutePath("~/App_Data/UserDataFolder"));
        }

        public class HostedPaths : MarshalByRefObject
        {
            public string GetAbsolutePath(string path) => new DefaultApplicationEnvironment().GetAbsolutePath(path);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
