using Dalrivex.DesignAtoms.Common.Threading;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesReaderWriterLockTests
    {
        [Fact]
        public void WriterWaitsForReadersAndBlocksNewReaders()
        {
            var locker = new ReaderWriterLocker();
            var read = locker.AcquireReadLock("state");

            var write = locker.AcquireWriteLockAsync("state");
            Assert.False(write.IsCompleted);
            var laterRead = locker.AcquireReadLockAsync("state");

            read.Dispose();
            Assert.True(write.Wait(5000));
            Assert.False(laterRead.IsCompleted);

            write.Result.Dispose();
            Assert.True(laterRead.Wait(5000));
            Assert.True(locker.AcquireReadLockAsync("other").IsCompleted);
        }
    }
}
