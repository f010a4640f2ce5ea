using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Serialization;
using Dalrivex.DesignEditor.Code.StateManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// A state patch command as the states API reads it from a request body (with the editor's
    /// command converter), applied to a state, with the file cache in a temp folder.
    /// </summary>
    public class StatePatchTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "patch-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public async Task CompositeCommandSetsTheUserTagsAndReplacesListedImagesFromTheirUrls()
        {
            Directory.CreateDirectory(_root);
            var imageFile = Path.Combine(_root, "new.png");
            File.WriteAllBytes(imageFile, new byte[] { 7, 8, 9 });
            var listed = new ImageItem { Name = "photo" };
            listed.Source.SetStorageId("old-1");
            var other = new ImageItem { Name = "logo" };
            other.Source.SetStorageId("old-2");
            var surface = new Surface(100, 100);
            surface.Containers.Add(new SurfaceContainer(new BaseItem[] { listed, other }));
            var state = new SpState(new Product(null, "card", new Collection<Surface> { surface }));
            var fileCache = new FileCache(new FileCacheConfiguration(new DefaultApplicationEnvironment(), new Reader(Path.Combine(_root, "cache"))));
            var json = "{ \"type\": \"CompositeStatePatchCommand\", \"commands\": [ { \"type\": \"PatchProductTags\", \"data\": { \"order\": 12 } }, " +
                       "{ \"type\": \"PatchImageItems\", \"images\": { \"" + listed.Id + "\": \"" + new Uri(imageFile).AbsoluteUri + "\" } } ] }";

            var command = JsonConvert.DeserializeObject<IStatePatchCommand>(json, new StatePatchCommandConvertor());
            await command.Patch(state, fileCache);

            Assert.Equal(12, (int)((JObject)state.Product.Tags[ModelComponent.UserTagKey])["order"]);
            Assert.Equal("old-2", other.Source.StorageId);
            using (var copy = new MemoryStream())
            using (var stream = fileCache.GetReadStream(listed.Source.StorageId))
            {
                stream.CopyTo(copy);
                Assert.Equal(new byte[] { 7, 8, 9 }, copy.ToArray());
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        private class Reader : IConfigurationReader
        {
            private readonly string _rootPath;

            public Reader(string rootPath) { _rootPath = rootPath; }

            public string GetParameter(string name) => name == "RootPath" ? _rootPath : null;

            public IEnumerable<ConverterElement> GetConvertersConfiguration() => null;
        }
    }
}
