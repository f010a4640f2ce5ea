using System;
using System.IO;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Services;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesImageSourceTests
    {
        [Fact]
        public void ImageSourcesResolveInsideTheirOwnStoreOnly()
        {
            using (var container = new CoreContainer())
            {
                var publicRoot = Path.Combine(container.Root, "public");
                var userRoot = Path.Combine(container.Root, "users");
                Directory.CreateDirectory(Path.Combine(userRoot, "bob", "images"));
                Directory.CreateDirectory(Path.Combine(userRoot, "alice", "images"));
                Directory.CreateDirectory(publicRoot);
                File.WriteAllText(Path.Combine(publicRoot, "a.png"), "a");
                File.WriteAllText(Path.Combine(userRoot, "bob", "images", "b.png"), "b");
                File.WriteAllText(Path.Combine(userRoot, "alice", "images", "c.png"), "c");
                var metadata = container.Resolve<IMetadataService>();
                var publicImages = new LocalPublicImagesProvider(metadata, publicRoot);
                var userImages = new LocalUserImagesProvider(metadata, new DefaultApplicationEnvironment(), userRoot);

                Assert.True(publicImages.IsExists("public:a.png").Result);
                Assert.True(userImages.IsExists("user:b.png", "bob").Result);
                Assert.False(userImages.IsExists("user:c.png", "bob").Result);
                Assert.Throws<InvalidOperationException>(() => publicImages.IsExists("public:../users/bob/images/b.png").GetAwaiter().GetResult());
                Assert.Throws<InvalidOperationException>(() => userImages.IsExists("user:../../alice/images/c.png", "bob").GetAwaiter().GetResult());
                Assert.Throws<InvalidOperationException>(() => publicImages.IsExists("user:b.png").GetAwaiter().GetResult());
            }
        }
    }
}
