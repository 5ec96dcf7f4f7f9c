/*
 * Checks the repeat ranges that the replace start computes from a row's repeat segments and its
 * shape spans, with the segments given by classes of fixed values; each range is read back by
 * reflection as its pattern target, insert count, source position and length, and compared as one
 * comma-joined string. A third test checks that the inverse doubling message carries a message
 * code of its own.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Phx.Components.Business;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Business
{
    // The replace start fills a shape of the first pattern row with the start element's repetition
    // segment: whole repeats from the shape's left end, then the segment's leading part for the rest.
    public class ReplaceStartTests
    {
        /// <summary>
        /// A repetition segment inside the first shape, covering source positions 3 to 6, so four
        /// positions wide, repeated left to right.
        /// </summary>
        private sealed class Segment : IRepeatSegment
        {
            public RepeatSegmentKind RepeatSegmentKind => RepeatSegmentKind.RepetitionSegment;
            public int StartPosition => 3;
            public int EndPosition => 6;
            public int Count => 4;
            public RepeatDirection RepeatDirection => RepeatDirection.LeftToRight;
            public int CntExcessWidth => 0;
            public ShapeStatus ShapeStatus => ShapeStatus.InsideShape;
            public int InsideShapeIndex => 0;
            public int Number => 1;
            /// <summary>
            /// RepeatIndex is the only settable member; the tests never read it.
            /// </summary>
            public int RepeatIndex { get; set; }
        }

        [Fact]
        public void ShapeIsFilledWithRepeatsAndALeadingPartialRepeat()
        {
            var compute = typeof(IReplaceStart).Assembly.GetType("Phx.Components.Business.ReplaceStart")!
                .GetMethod("ComputeRepeatRangesForAlternativeEndSegments", BindingFlags.NonPublic | BindingFlags.Static)!;

            // The shape span starts at 10 and is 10 long, so it ends at 19; two whole repeats of 4
            // fill 10–17, and the two positions left from 18 take the segment's first two source
            // positions, 3 and 4.
            var ranges = ((IEnumerable)compute.Invoke(null, new object?[] { null, new IRepeatSegment[] { new Segment() }, new[] { new PhxSpan<int>(10, 10) }, false })!)
                .Cast<object>()
                .Select(range => string.Join(",", new[] { "ToPosPattern", "CountInsert", "FromPosKe", "Length" }.Select(name => range.GetType().GetProperty(name)!.GetValue(range))))
                .ToArray();

            Assert.Equal(new[] { "10,2,3,4", "18,1,3,2" }, ranges);
        }

        /// <summary>
        /// The same source bounds as the segment above, but a start segment lying outside the
        /// shape, so no repetition segment is offered.
        /// </summary>
        private sealed class StartOutsideShape : IRepeatSegment
        {
            public RepeatSegmentKind RepeatSegmentKind => RepeatSegmentKind.StartSegment;
            public int StartPosition => 3;
            public int EndPosition => 6;
            public int Count => 4;
            public RepeatDirection RepeatDirection => RepeatDirection.LeftToRight;
            public int CntExcessWidth => 0;
            public ShapeStatus ShapeStatus => ShapeStatus.OutsideShape;
            public int InsideShapeIndex => 0;
            public int Number => 1;
            public int RepeatIndex { get; set; }
        }

        [Fact]
        public void GapWithOnlyAStartSegment_GetsTheStartSegmentAtItsLeftEnd()
        {
            // The gap between the shapes runs from needle 20 to 29; without a repetition segment
            // only the start segment is placed there.
            var compute = typeof(IReplaceStart).Assembly.GetType("Phx.Components.Business.ReplaceStart")!
                .GetMethod("ComputeRepeatRangesForAlternativeEndSegments", BindingFlags.NonPublic | BindingFlags.Static)!;

            // The two shapes cover 10–19 and 30–39; the start segment is placed once at 20, the
            // left end of the gap, with its full length of 4.
            var ranges = ((IEnumerable)compute.Invoke(null, new object?[] { null, new IRepeatSegment[] { new StartOutsideShape() }, new[] { new PhxSpan<int>(10, 10), new PhxSpan<int>(30, 10) }, false })!)
                .Cast<object>()
                .Select(range => string.Join(",", new[] { "ToPosPattern", "CountInsert", "FromPosKe", "Length" }.Select(name => range.GetType().GetProperty(name)!.GetValue(range))))
                .ToArray();

            Assert.Equal(new[] { "20,1,3,4" }, ranges);
        }

        [Fact]
        public void InversDoublingWrongTechnique_IsReportedUnderItsOwnKind()
        {
            // The inverse doubling check has a number of its own, which names it and not the doubling check.
            var message = new RST_KeInversDoublingWrongKnittingTechnologyMessage(new Position<uint>(3, 7));

            // The code must differ from the doubling check's and map back to the inverse check's
            // own enum name.
            Assert.NotEqual((int)ReplaceStartMessageKind.RST_KeDoublingWrongKnittingTechnology, message.MessageCode);
            Assert.Equal("RST_KeInversDoublingWrongKnittingTechnology", ((ReplaceStartMessageKind)message.MessageCode).ToString());
        }
    }
}
