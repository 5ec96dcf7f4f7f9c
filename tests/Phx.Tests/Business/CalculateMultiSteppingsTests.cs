using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Business
{
  public class CalculateMultiSteppingsTests
  {
    [Fact]
    public void LeftSide_SpacesTheStepsEvenly_WithAShorterGapNextToTheMiddle()
    {
      // Middle 100, inside from 60, 5 steps: 40 needles give steps of 8, and the first one
      // (next to the middle) is half a step; a distance counts the needles between two markings.
      var (success, items) = new CalculateMultiSteppings().CalculateLeftSide(100, 60, 5, null);

      Assert.True(success);
      Assert.Equal(new short[] { 3, 7, 7, 7, 7 }, items.Select(i => i.Distance));
      Assert.All(items, i => Assert.Equal((MultiStepSide.Left, ShapeNarrowingLook.Underlying), (i.Side, i.ShapeNarrowingLook)));
      Assert.Equal(new ushort[] { 0, 1, 2, 3, 4 }, items.Select(i => i.Index));
    }

    [Fact]
    public void LeftSide_DropsTheMiddleGapWhenItLeavesNoRoom_AndFailsWhenTheStepsDoNotFit()
    {
      var calculator = new CalculateMultiSteppings();

      // 10 needles for 5 steps: with the middle gap the first step would land on the inside.
      var (success, items) = calculator.CalculateLeftSide(100, 90, 5, null);
      Assert.True(success);
      Assert.Equal(new short[] { 1, 1, 1, 1, 1 }, items.Select(i => i.Distance));

      // 3 needles for 5 steps.
      var (fits, none) = calculator.CalculateLeftSide(100, 97, 5, null);
      Assert.False(fits);
      Assert.Null(none);
    }

    [Fact]
    public void LeftSide_AlternatingLooksStartWithTheirNamedLook()
    {
      var calculator = new CalculateMultiSteppings();
      var overlying = new JagCalculationInfo { JagType = ShapeMultiStepJagType.Default, NarrowingLook = ShapeNarrowingLook.OverlyingAlternating };
      var underlying = new JagCalculationInfo { JagType = ShapeMultiStepJagType.Default, NarrowingLook = ShapeNarrowingLook.UnderlyingAlternating };

      Assert.Equal(new[] { ShapeNarrowingLook.Overlying, ShapeNarrowingLook.Underlying, ShapeNarrowingLook.Overlying },
        calculator.CalculateLeftSide(100, 60, 3, overlying).StepItems.Select(i => i.ShapeNarrowingLook));
      Assert.Equal(new[] { ShapeNarrowingLook.Underlying, ShapeNarrowingLook.Overlying, ShapeNarrowingLook.Underlying },
        calculator.CalculateLeftSide(100, 60, 3, underlying).StepItems.Select(i => i.ShapeNarrowingLook));
    }

    [Fact]
    public void RightSide_FallsBackToCoverWidthOne_WhenThePleatFails_AsTheLeftSideDoes()
    {
      // No narrowing rows, so the pleat cannot be laid out and plain stepping takes over.
      var calculator = new CalculateMultiSteppings();
      var pleat = new JagCalculationInfo { JagType = ShapeMultiStepJagType.Pleat };

      var left = calculator.CalculateLeftSide(100, 60, 6, pleat, 0, 3);
      var right = calculator.CalculateRightSide(100, 140, 6, pleat, 0, 3);

      Assert.True(left.Success);
      Assert.True(right.Success);
      Assert.Equal(left.StepItems.Length, right.StepItems.Length);
      Assert.All(right.StepItems, i => Assert.Equal(ShapeOverlapWidthNarrowing.One, i.ShapeOverlapWidthNarrowing));
    }

    [Fact]
    public void DoublingLeftSide_RefusesASpacingThatDoesNotFitInside_AsTheRightSideDoes()
    {
      // 7 needles between the inside and the middle; 3 steps 3 apart need 9.
      var calculator = new CalculateMultiSteppings();

      Assert.Equal(CalculateMultiSteppingsResult.UserInputDistancesTooLarge, calculator.CalculateDoublingRightSide(100, 107, 3, 1, 0, 3).result);
      Assert.Equal(CalculateMultiSteppingsResult.UserInputDistancesTooLarge, calculator.CalculateDoublingLeftSide(100, 93, 3, 1, 0, 3).result);
    }
  }
}
