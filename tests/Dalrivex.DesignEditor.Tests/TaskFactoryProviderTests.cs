using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Services;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class TaskFactoryProviderTests
    {
        [Fact]
        public async Task ANamedFactoryRunsAtMostItsLimitAtOnce()
        {
            var factory = new TaskFactoryProvider().GetTaskFactory("rendering", 2);
            var running = 0;
            var most = 0;

            var tasks = Enumerable.Range(0, 8).Select(_ => factory.StartNew(() =>
            {
                var now = Interlocked.Increment(ref running);
                InterlockedMax(ref most, now);
                Thread.Sleep(30);
                Interlocked.Decrement(ref running);
            })).ToArray();
            await Task.WhenAll(tasks);

            Assert.Equal(2, most);
        }

        [Fact]
        public async Task AQueuedTaskStaysPendingWhenAnEarlierOneUnderItsIdFinishes()
        {
            var queue = new TaskQueue("save", 2, new TaskFactoryProvider());
            var firstGate = new TaskCompletionSource<bool>();
            var secondGate = new TaskCompletionSource<bool>();
            var first = queue.AddTask("u1_s1.st", () => firstGate.Task);
            var second = queue.AddTask("u1_s1.st", () => secondGate.Task);

            firstGate.SetResult(true);
            await first;

            Assert.False(SpinWait.SpinUntil(() => queue.IsCompleted("u1_s1.st"), 300));
            secondGate.SetResult(true);
            await second;
        }

        private static void InterlockedMax(ref int target, int value)
        {
            int current;
            while ((current = Volatile.Read(ref target)) < value && Interlocked.CompareExchange(ref target, value, current) != current)
            {
            }
        }
    }
}
