using System.Reflection;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The needle allocation of a loop delivered onto a needle: an empty side gives the other side
    // unchanged; two loops become a multiple occupancy (with a tuck: tuck on stitch), always in the
    // receiving needle's layer.
    public class NeedleAllocationCalculatorTests
    {
        [Theory]
        [InlineData(NeedleAllocationId.Empty, NeedleAllocationId.TuckL1, NeedleAllocationId.TuckL1)]
        [InlineData(NeedleAllocationId.StitchL1, NeedleAllocationId.Stitch, NeedleAllocationId.MultiOccupancyL1 | NeedleAllocationId.Stitch)]
        [InlineData(NeedleAllocationId.Stitch, NeedleAllocationId.TuckL1, NeedleAllocationId.MultiOccupancy | NeedleAllocationId.TuckOnStitch)]
        [InlineData(NeedleAllocationId.Tuck, NeedleAllocationId.Tuck, NeedleAllocationId.MultiOccupancy | NeedleAllocationId.Tuck)]
        public void DeliveredLoop_MergesIntoTheReceivingNeedle(NeedleAllocationId receiving, NeedleAllocationId delivering, NeedleAllocationId result)
        {
            var merged = typeof(NeedleAllocationCalculator)
                .GetMethod("GetDeliverAllocation", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { receiving, delivering });

            Assert.Equal(result, merged);
        }
    }
}
