using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Threading;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.StateManagement;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The state files kept under the user data folder (states, backups and temp states), found
    /// again by user and state after a restart.
    /// </summary>
    public class StateFilesTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "userdata-" + Guid.NewGuid().ToString("N"));

        public StateFilesTests()
        {
            Directory.CreateDirectory(_root);
        }

        [Fact]
        public async Task BackupsAreReadBackByUserAndStateAndStayInTheirFolder()
        {
            var storage = new BackupStateStorage(new BackupStatePathResolver(TestConfiguration.Create(("UserDataFolderPath", _root))), new LockerProvider());

            await storage.BackupState("u1", "s1", new MemoryStream(new byte[] { 1, 2, 3 }));
            var escape = await Assert.ThrowsAsync<Exception>(() => storage.BackupState("u1", "../s2", new MemoryStream(new byte[1])));

            Assert.Equal(new[] { new KeyValuePair<string, string>("u1", "s1") }, storage.GetStates());
            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)await storage.GetState("u1", "s1")).ToArray());
            Assert.IsType<ArgumentException>(escape.InnerException);
        }

        [Fact]
        public void LeftoverTempStatesKeepTheirFilesProtected()
        {
            var resolver = new TempStateStorage.UserDataTempStatePathResolver(TestConfiguration.Create(("UserDataFolderPath", _root)));
            Directory.CreateDirectory(resolver.GetTempStateFolderPath("u1"));
            File.WriteAllText(resolver.GetTempStatePath("u1", "s1"), "[\"image-1\",\"state-1\"]");
            var storage = new TempStateStorage(null, null, null, null, resolver);

            Assert.Equal(new[] { new KeyValuePair<string, string>("u1", "s1") }, storage.GetDelayedTempStates());
            Assert.True(storage.IsProtected("image-1") && storage.IsProtected("state-1"));
            Assert.Throws<ArgumentException>(() => resolver.GetTempStatePath("u1", "../s1"));
        }

        [Fact]
        public async Task AFailedStateWriteReachesTheCallerAndLeavesTheFormerState()
        {
            var storage = new LocalStateStorage(new LockerProvider(), new UserDataPathResolver(_root, ""), "u1");
            await storage.SaveStateAsync(new MemoryStream(new byte[] { 1 }), "s2", false);

            await Assert.ThrowsAsync<IOException>(() => storage.SaveStateAsync(new BrokenStream(), "s1", false));
            await Assert.ThrowsAsync<IOException>(() => storage.SaveStateAsync(new BrokenStream(), "s2", false));

            Assert.False(storage.StateExists("s1"));
            Assert.Equal(new byte[] { 1 }, ((MemoryStream)storage.GetStateStream("s2", out _)).ToArray());
        }

        [Fact]
        public async Task AnOptimizedSaveOverAPlainStateIsReadBack()
        {
            var storage = new LocalStateStorage(new LockerProvider(), new UserDataPathResolver(_root, ""), "u1");
            await storage.SaveStateAsync(new MemoryStream(new byte[] { 1 }), "s3", false);
            await storage.SaveStateAsync(new MemoryStream(new byte[] { 2 }), "s3", true);

            var stream = (MemoryStream)storage.GetStateStream("s3", out var optimized);

            Assert.Equal(("2", true), (string.Join(",", stream.ToArray()), optimized));
        }

        [Fact]
        public void DeletingAStateRemovesBothItsPlainAndItsOptimizedFile()
        {
            var resolver = new UserDataPathResolver(_root, "");
            var storage = new LocalStateStorage(new LockerProvider(), resolver, "u1");
            Directory.CreateDirectory(resolver.GetStateFolderPath("u1"));
            File.WriteAllBytes(resolver.GetStatePath("u1", "s4", "st"), new byte[] { 1 });
            File.WriteAllBytes(resolver.GetStatePath("u1", "s4", "sto"), new byte[] { 2 });

            Assert.True(storage.DeleteState("s4"));
            Assert.False(storage.StateExists("s4"));
        }

        /// <summary>A stream of ten bytes whose reading fails, as a dropped upload does.</summary>
        private sealed class BrokenStream : MemoryStream
        {
            public BrokenStream() : base(new byte[10]) { }
            public override int Read(byte[] buffer, int offset, int count) => throw new IOException("The upload broke off.");
            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) => throw new IOException("The upload broke off.");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }
}
