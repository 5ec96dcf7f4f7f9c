/*
 * Checks the conversions between knitting and mathematical coordinates on each line half, the
 * two-decimal and tolerance position comparisons, and the clockwise test for polygons.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// The shape business turns offsets along a shape line (knitting coordinates, which run outwards
  /// from the middle on each half) into absolute positions (mathematical coordinates) and back.
  /// </summary>
  public class HelpingMethodsTests
  {
    /// <summary>
    /// From start 10 with offset 3, an increasing element moves outwards: to 7 on the left half and
    /// 13 on the right. A decreasing element moves the other way, to 13 on the left and 7 on the
    /// right.
    /// </summary>
    [Theory]
    [InlineData(LineLocation.LeftHalf, true, 7)]
    [InlineData(LineLocation.LeftHalf, false, 13)]
    [InlineData(LineLocation.RightHalf, true, 13)]
    [InlineData(LineLocation.RightHalf, false, 7)]
    public void KnitOffsetX_RunsOutwardsOnEachHalf_AgainstItForADecreasingElement(LineLocation location, bool increasing, int expected)
    {
      Assert.Equal(expected, HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(10.0, 3.0, increasing, location));
      // The int overload must give the same values as the double one. The Y addition ignores the
      // half and just adds: 10 + 3 = 13.
      Assert.Equal(expected, HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(10, 3, increasing, location));
      Assert.Equal(13.0, HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(10.0, 3.0));
    }

    [Theory]
    [InlineData(LineLocation.LeftHalf)]
    [InlineData(LineLocation.RightHalf)]
    public void KnitOffset_IsTheInverseOfTheAdditionForAnIncreasingElement(LineLocation location)
    {
      // The end is 6.5 on the left half and 13.5 on the right; GetOffset… must turn both back into
      // 3.5. The Y offset is end minus start: 3 − 5 = −2.
      double endX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(10.0, 3.5, true, location);

      Assert.Equal(3.5, HelpingMethods.GetOffsetInKnittingCoordinateSystemX(10.0, endX, location));
      Assert.Equal(-2.0, HelpingMethods.GetOffsetInKnittingCoordinateSystemY(5.0, 3.0));
    }

    [Fact]
    public void EqualPosition_WithoutToleranceComparesTwoDecimals_WithToleranceTheDistance()
    {
      // 1.004 and 1.001 both round to 1.00, so they are equal. 1.006 rounds to 1.01 against 1.00,
      // so they differ; this shows rounding, not truncation.
      Assert.True(HelpingMethods.EqualPosition(1.004, 1.001));
      Assert.False(HelpingMethods.EqualPosition(1.006, 1.004));
      // A distance of exactly 0.5 still counts as equal, so the tolerance is inclusive, and
      // swapping the arguments changes nothing; 0.6 is over the tolerance.
      Assert.True(HelpingMethods.EqualPosition(1.0, 1.5, 0.5));
      Assert.True(HelpingMethods.EqualPosition(1.5, 1.0, 0.5));
      Assert.False(HelpingMethods.EqualPosition(1.0, 1.6, 0.5));
      Assert.False(HelpingMethods.EqualPosition(1.6, 1.0, 0.5));
    }

    [Fact]
    public void IsClockwisePolygon_ByTheSignOfTheEdgeSum()
    {
      // With y upwards, the path goes up, right, then down back to the start, which is clockwise.
      // The reversed list must not count as clockwise, and a single point with no edges gives
      // false.
      var clockwise = new List<Position<double>> { new(0, 0), new(0, 1), new(1, 1), new(1, 0), new(0, 0) };
      var counterClockwise = new List<Position<double>>(clockwise);
      counterClockwise.Reverse();

      Assert.True(HelpingMethods.IsClockwisePolygon(clockwise));
      Assert.False(HelpingMethods.IsClockwisePolygon(counterClockwise));
      Assert.False(HelpingMethods.IsClockwisePolygon(new List<Position<double>> { new(0, 0) }));
    }
  }
}
