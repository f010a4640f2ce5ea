using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;

namespace Dalrivex.DesignAtoms.Tests
{
    /// <summary>
    /// The container DefaultInjectorFactory builds, with the core's settings pointed into a temp
    /// folder: fonts and the file cache.
    /// </summary>
    public sealed class CoreContainer : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        private IContainer _container;

        public CoreContainer()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Fonts"));
            Settings["FontDirectory"] = Path.Combine(Root, "Fonts");
            Settings["RootPath"] = Path.Combine(Root, "FileCache");
        }

        public IContainer Container
        {
            get
            {
                if (_container != null)
                    return _container;
                var reader = new Reader(Settings);
                var bindings = new TypeRegistrationOrderedDict
                {
                    { typeof(IConfiguration), b => b.Register(c => new Configuration.Configuration(new DefaultApplicationEnvironment(), reader)).As<IConfiguration>() },
                    { typeof(IFileCacheConfiguration), b => b.Register(c => new FileCacheConfiguration(new DefaultApplicationEnvironment(), reader)).As<IFileCacheConfiguration>().SingleInstance() },
                };
                return _container = DefaultInjectorFactory.Create(additionalBindings: bindings);
            }
        }

        public T Resolve<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            _container?.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        private class Reader : IConfigurationReader
        {
            private readonly Dictionary<string, string> _settings;

            public Reader(Dictionary<string, string> settings) { _settings = settings; }

            public string GetParameter(string name) => _settings.TryGetValue(name, out var value) ? value : null;

            public IEnumerable<ConverterElement> GetConvertersConfiguration() => null;
        }
    }
}
