using System;
using System.IO;
using System.Linq;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The public gallery's categories, read from the gallery folder as the gallery service reads them.
    /// </summary>
    public class PublicGalleryCategoriesTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N"));

        private void AddFile(string relativePath)
        {
            var path = Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 1 });
        }

        [Fact]
        public void FoldersWithFilesAreCategoriesAndASubfolderListsItselfWithItsChildren()
        {
            AddFile("top.png");
            AddFile("Animals/cat.png");
            AddFile("Animals/Wild/lion.png");
            AddFile("[hidden]Secret/key.png");
            Directory.CreateDirectory(Path.Combine(_root, "Empty"));
            var manager = new CategoriesManager("ignored", null, TestConfiguration.Create(
                ("PublicGalleryFolderPath", _root), ("RootCategoryName", "All")));

            var all = manager.GetCategories().Select(c => c.ParentDirAlias).OrderBy(a => a).ToArray();
            var animals = manager.GetCategories(Path.Combine(_root, "Animals")).Select(c => c.ParentDirAlias).OrderBy(a => a).ToArray();

            Assert.Equal(new[] { "All", "Animals", "Animals/Wild" }, all);
            Assert.Equal(new[] { "Animals", "Animals/Wild" }, animals);
            Assert.Equal(new[] { "cat.png" }, manager.GetCategories(Path.Combine(_root, "Animals") + "/").Single(c => c.ParentDirAlias == "Animals").Files.ToArray());
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }
}
