using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Diamond;
using Xunit;

namespace Phx.Tests.Business
{
  public class DiamondTests
  {
    [Theory]
    [InlineData(21, 1, 2, DiamondContourKind.DiamondType1, 40)]          // (21 - 1) / 1 = 20 steps, times step height 2
    [InlineData(22, 1, 2, DiamondContourKind.DiamondType1Asymmetric, 40)] // 21 steps drop to the even 20
    [InlineData(22, 1, 2, DiamondContourKind.DiamondType2, 42)]          // type 2 is one step height taller
    [InlineData(22, 1, 2, DiamondContourKind.Undefined, 0)]              // no contour, no height
    public void GetRepeatHeightInStitches_CountsEvenStepsPerContour(int stitches, int stepWidth, int stepHeight, DiamondContourKind contour, int expected)
    {
      // Not constructed: its fields ask DI for the knitting element insert, localizer and shared
      // methods; the height rule uses none of them.
      var diamond = (Diamond)RuntimeHelpers.GetUninitializedObject(typeof(Diamond));

      Assert.Equal(expected, diamond.GetRepeatHeightInStitches(stitches, stepWidth, stepHeight, contour));
    }
  }
}
