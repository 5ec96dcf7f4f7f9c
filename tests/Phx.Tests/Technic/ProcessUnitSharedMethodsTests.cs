using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The yarn carrier ranges of a row (what ComputeYcRangesOfRows stores as "YcColorRanges" for the
    // yarn carrier insertion): the shared methods split a plating carrier into its carriers
    // through the order's plating table (GetSingleColors), so each carrier's range runs over the
    // plated needles; a needle without yarn does not end a range, another carrier does. The state
    // cannot be a proxy here (its contract names WPF types), so the order's plating table is set
    // where the State setter puts it.
    public class ProcessUnitSharedMethodsTests
    {
        [Fact]
        public void ComputeYcRangesOfRowByDataOnly_SplitsPlatingCarriersIntoTheirRanges()
        {
            Key16 a = new(65), b = new(66), plating = new(169);
            var platingItem = Fake<ITableItemRefPlatingYarnCarrier>(("NonZeroYcColorKeys", new[] { a, b }));
            // Uninitialized: its constructor asks DI for the repository provider, which needs the
            // inter-process data of a running application.
            IProcessUnitSharedMethods shared = (ProcessUnitSharedMethods)RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitSharedMethods));
            typeof(ProcessUnitSharedMethods).GetField("tablePlatingYc", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(shared, Fake<ITableRefPlatingYarnCarrier>(("Item", platingItem)));

            var st = NeedleActionId.Stitch;
            var ranges = shared.ComputeYcRangesOfRowByDataOnly(
                new[] { st, st, st, st, NeedleActionId.Not, st },
                new[] { new Key16(1), new Key16(1), new Key16(2), new Key16(3), new Key16(0), new Key16(1) },
                new[] { a, a, plating, b, new Key16(0), a },
                null, null, null, null, null, null, null, null, null, null, false,
                new[] { (new PhxSpan<int>(0, 6), (byte)1, (byte)0) }, 7);

            Assert.Equal(new (ushort, int, int)[] { (65, 0, 3), (66, 2, 2), (65, 5, 1) }, ranges.Select(r => (r.SingleMainYcColor, r.Span.Start, r.Span.Count)));
            Assert.Equal(new ushort[] { 65, 169 }, ranges[0].UsedColors.Select(c => c.YcDefinitionColor));
            Assert.All(ranges, r => Assert.Equal((1, 7), (r.MultiPieceNumber, r.RowIndexMoved)));
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
