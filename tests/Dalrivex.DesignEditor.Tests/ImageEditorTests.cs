using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The image editor's controller from the design core's container, with the file cache and
    /// temp files in a temp folder.
    /// </summary>
    public class ImageEditorTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "imageeditor-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public ImageEditorTests()
        {
            var reader = new Reader(new Dictionary<string, string>
            {
                { "RootPath", Path.Combine(_root, "FileCache") },
                { "TempDirectory", _root },
                { "FontDirectory", _root },
            });
            Directory.CreateDirectory(_root);
            _container = DefaultInjectorFactory.Create(
                controllerAssemblies: new[] { typeof(ImageEditorController).Assembly },
                additionalBindings: new TypeRegistrationOrderedDict
                {
                    { typeof(IConfiguration), b => b.Register(c => new Configuration(new DefaultApplicationEnvironment(), reader)).As<IConfiguration>() },
                    { typeof(IFileCacheConfiguration), b => b.Register(c => new FileCacheConfiguration(new DefaultApplicationEnvironment(), reader)).As<IFileCacheConfiguration>().SingleInstance() },
                });
        }

        [Fact]
        public void ProcessImageCropsErasesThePickedColourAndWritesPngForJpeg()
        {
            var fileCache = _container.Resolve<IFileCache>();
            string sourceId;
            using (var bitmap = new System.Drawing.Bitmap(40, 30))
            using (var g = Graphics.FromImage(bitmap))
            using (var jpeg = new MemoryStream())
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 20, 0, 20, 30);
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                jpeg.Position = 0;
                sourceId = fileCache.AddFile("jpg", jpeg, true);
            }
            var data = new ImageEditorController.ImageEditorData();
            data.Effects.Add(new CropEffect { X = 10, Y = 5, AfterCropWidth = 20, AfterCropHeight = 10 });
            var erase = new AutoEraseEffect();
            erase.Points.Add(new AutoErasePoint { PointColor = GraphicsMill.RgbColor.White });
            data.Effects.Add(erase);

            HttpResponseMessage response;
            using (var request = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
                response = request.Resolve<ImageEditorController>().ProcessImage(sourceId, data);

            var result = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal(20, (int)result["width"]);
            Assert.Equal(10, (int)result["height"]);
            using (var stream = fileCache.GetReadStream((string)result["imageId"]))
            using (var image = new System.Drawing.Bitmap(stream))
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                Assert.Equal(new Size(20, 10), image.Size);
                Assert.Equal(0, image.GetPixel(3, 5).A);
                Assert.Equal(255, image.GetPixel(16, 5).A);
            }
        }

        public void Dispose()
        {
            _container.Dispose();
            try { Directory.Delete(_root, true); } catch (IOException) { }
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
