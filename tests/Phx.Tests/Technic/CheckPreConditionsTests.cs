using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The precondition checks report the needles they find as spans per row: a needle next to the
    // previous one widens its span, a gap starts a new one, a needle found twice counts once. (A
    // check itself needs a pattern state, whose thumbnails are WPF images, so none runs here; the
    // checker is not constructed: its constructor asks DI for the shared methods, whose repository
    // provider reads the Windows registry.)
    public class CheckPreConditionsTests
    {
        [Fact]
        public void FoundNeedles_AreMergedIntoSpansPerRow()
        {
            var found = new List<(int y, int x)> { (2, 9), (2, 5), (2, 4), (2, 6), (2, 5), (0, 1) };

            var spans = (List<(int row, PhxSpan<int> columnSpan)>)typeof(CheckPreConditions)
                .GetMethod("MakePinPositionsToSpans", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(RuntimeHelpers.GetUninitializedObject(typeof(CheckPreConditions)), new object[] { found })!;

            Assert.Equal(new[] { (2, 4, 3), (2, 9, 1), (0, 1, 1) }, spans.Select(s => (s.row, s.columnSpan.Start, s.columnSpan.Count)));
        }
    }
}
