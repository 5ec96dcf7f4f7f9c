using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // A yarn carrier range knits out at the end its carriage direction leads to: the right end
    // going left to right, the left start going right to left. Cutting or splitting the range keeps
    // the knit-out only with the part that still holds that end.
    public class YcRangeKnitOutTests
    {
        private static YcRangeInfo KnittingOut(CarriageDirection direction)
        {
            // needles 10..29 in one colour, knit-out to needle 40
            var range = new YcRangeInfo(3, 10, 20, 0, 0, -1) { Direction = direction, DoKnitOut = true, KnitOutToPosition = 40, DirectionForKnitOut = direction };
            range.UsedColors.Add(new YcRangeInfo.UsedColorInfo { DesignColor = 5, YcDefinitionColor = 3, Span = new PhxSpan<int> { Start = 10, Count = 20 } });
            return range;
        }

        [Theory]
        [InlineData(CarriageDirection.LeftToRight, 0, 14, true)]
        [InlineData(CarriageDirection.LeftToRight, 25, 40, false)]
        [InlineData(CarriageDirection.RightToLeftYCA, 0, 14, false)]
        [InlineData(CarriageDirection.RightToLeft, 25, 40, true)]
        public void Removing_a_side_drops_the_knit_out_only_at_its_end(CarriageDirection direction, int fromPos, int toPos, bool keepsKnitOut)
        {
            var range = KnittingOut(direction);

            Assert.True(range.RemoveData(fromPos, toPos));

            Assert.Equal(keepsKnitOut, range.DoKnitOut);
            Assert.Equal(keepsKnitOut ? 40 : -1, range.KnitOutToPosition);
        }

        [Fact]
        public void Copying_moves_the_knit_out_only_to_the_part_with_its_end()
        {
            var source = KnittingOut(CarriageDirection.LeftToRight);
            var left = new YcRangeInfo(3, 10, 10, 0, 0, -1);
            var right = new YcRangeInfo(3, 20, 10, 0, 0, -1);
            var otherCarrier = new YcRangeInfo(4, 20, 10, 0, 0, -1);

            Assert.True(source.CopyDataTo(left, 10, 19));
            Assert.True(source.CopyDataTo(right, 20, 29));
            Assert.False(source.CopyDataTo(otherCarrier, 20, 29));

            Assert.Equal(CarriageDirection.LeftToRight, left.Direction);
            Assert.False(left.DoKnitOut);
            Assert.True(right.DoKnitOut);
            Assert.Equal(40, right.KnitOutToPosition);
            Assert.Null(otherCarrier.Direction);
        }
    }
}
