using Phx.Components.Technic;
using Phx.Components.Technic.Structures;
using Xunit;

namespace Phx.Tests.Technic
{
    // The presser foot limits a yarn carrier's state hands to the overrun calculation
    // (ExportData): the outer limits of the weave and knit-in feet that are active, in the
    // carrier's track group; inlay carriers take the inlay ranges.
    public class YarnCarrierStateTests
    {
        private static YarnCarrierState Carrier(bool weave, bool knitIn, bool inlay)
        {
            var state = new YarnCarrierState { TrackGroup = 1, IsWeavePresserFootActive = weave, IsKnitInPresserFootActive = knitIn, IsInlayThread = inlay };
            state.WPresserFootRanges[1].Moving.LeftRangeBeginNic32 = 100;
            state.WPresserFootRanges[1].Moving.RightRangeEndNic32 = 500;
            state.EPresserFootRanges[1].Moving.LeftRangeBeginNic32 = 80;
            state.EPresserFootRanges[1].Moving.RightRangeEndNic32 = 450;
            state.WPresserFootRanges[1].MovingInlay.LeftRangeBeginNic32 = 120;
            state.WPresserFootRanges[1].MovingInlay.RightRangeEndNic32 = 300;
            state.EPresserFootRanges[1].MovingInlay.LeftRangeBeginNic32 = 140;
            state.EPresserFootRanges[1].MovingInlay.RightRangeEndNic32 = 320;
            // the other track group must not count
            state.WPresserFootRanges[0].Moving.LeftRangeBeginNic32 = 0;
            state.WPresserFootRanges[0].Moving.RightRangeEndNic32 = 900;
            return state;
        }

        [Theory]
        [InlineData(true, true, false, 80, 500)]
        [InlineData(true, false, false, 100, 500)]
        [InlineData(false, true, false, 80, 450)]
        [InlineData(true, true, true, 120, 320)]
        [InlineData(false, false, false, int.MaxValue, int.MinValue)]
        public void Export_sends_the_outer_limits_of_the_active_presser_feet(bool weave, bool knitIn, bool inlay, int left, int right)
        {
            Carrier(weave, knitIn, inlay).ExportData(out MovedYcType native);

            Assert.Equal(left, native.LeftPresserFootPosNic32);
            Assert.Equal(right, native.RightPresserFootPosNic32);
        }
    }
}
