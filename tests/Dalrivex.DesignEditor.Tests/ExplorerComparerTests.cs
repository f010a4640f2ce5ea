using System.Linq;
using Dalrivex.DesignEditor.Code;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class ExplorerComparerTests
    {
        [Fact]
        public void NumbersInNamesAreOrderedByValue()
        {
            var names = new[] { "Page10", "page2", "Page1", "cover" };

            var ordered = names.OrderBy(n => n, ExplorerComparer.Instance).ToArray();

            Assert.Equal(new[] { "cover", "Page1", "page2", "Page10" }, ordered);
        }
    }
}
