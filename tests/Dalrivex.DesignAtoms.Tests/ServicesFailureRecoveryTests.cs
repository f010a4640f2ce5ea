using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesFailureRecoveryTests
    {
        private class UnreadableProfileStorage : IColorProfileStorage
        {
            public event EventHandler<ColorProfileEventArgs> ColorProfileChanged { add { } remove { } }
            public Task<IEnumerable<string>> ListColorProfilesAsync() => Task.FromException<IEnumerable<string>>(new IOException("disk"));
            public Task<Stream> LoadColorProfileAsync(string filename) => throw new NotSupportedException();
            public Task SaveColorProfileAsync(string filename, Stream content) => throw new NotSupportedException();
        }

        [Fact]
        public void AFailedProfileLoadIsReportedOnceThenLookupsAnswer()
        {
            var manager = new ColorProfileManager(new UnreadableProfileStorage());

            Assert.Throws<IOException>(() => manager.ContainsColorProfileAsync("sRGB").GetAwaiter().GetResult());
            Assert.False(manager.ContainsColorProfileAsync("sRGB").GetAwaiter().GetResult());
        }

        [Fact]
        public void AKeyIsFreeAgainAfterItsTaskFailedToStart()
        {
            var tasks = new TaskManager<int>();

            Assert.Throws<InvalidOperationException>(() => tasks.GetOrAddTask("a", () => throw new InvalidOperationException()).GetAwaiter().GetResult());
            // The failed entry is removed by a continuation, so the retry may need a moment.
            Assert.True(SpinWait.SpinUntil(() => tasks.GetOrAddTask("a", () => Task.FromResult(7)).ContinueWith(t => t.Status == TaskStatus.RanToCompletion).Result, 5000));
        }

        [Fact]
        public void ARetryRunsTheWorkAgain()
        {
            var calls = 0;
            Func<Task<int>> work = () => ++calls == 1 ? Task.FromException<int>(new IOException("busy")) : Task.FromResult(7);

            Assert.Equal(7, work.Retry(2).GetAwaiter().GetResult());
            Assert.Equal(2, calls);
        }
    }
}
