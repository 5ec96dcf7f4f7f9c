/*
 * Checks how a repetition unit places its target ranges: each second repeat is one repetition
 * offset further than the last, the end follows the last repeat, a move shifts every target by the
 * same amount, and a negative factor or an empty repeat range makes the calculation return false.
 */
using System.Drawing;
using Phx.Components.Business;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// A repetition unit of the pattern element repetition: the start range, two repeat ranges and
  /// the end range of the source, from which it places the repeats and the end in the target.
  /// </summary>
  public class RepetitionUnitTests
  {
    /// <summary>
    /// The ranges lie side by side on one row: start 0–3, first repeat 4–9, second repeat 10–15 and
    /// end 16–18, so the offset between the repeat ranges is purely horizontal.
    /// </summary>
    private static RepetitionUnit HorizontalUnit()
      => new RepetitionUnit(new Rectangle(0, 0, 4, 2), new Rectangle(4, 0, 6, 2), new Rectangle(10, 0, 6, 2), new Rectangle(16, 0, 3, 2));

    [Fact]
    public void Repeats_StepByTheOffsetOfTheTwoRepeatRanges_AndTheEndFollowsTheLastRepeat()
    {
      var unit = HorizontalUnit();

      // The offset is the second repeat range's X less the first's, 10 - 4 = 6; with factor 3 the
      // second repeats land at 10, 16 and 22, and the end at 22 + 6 = 28.
      Assert.Equal(new Dimension<int>(6, 0), unit.RepetitionOffset);
      Assert.True(unit.CalculateTargetPositions(3));
      Assert.Equal(new Position<int>(0, 0), unit.TargetStartPosition);
      Assert.Equal(new Position<int>(4, 0), unit.TargetRepeat1Position);
      Assert.Equal(new[] { new Position<int>(10, 0), new Position<int>(16, 0), new Position<int>(22, 0) }, unit.TargetRepeat2Positions);
      Assert.Equal(new Position<int>(28, 0), unit.TargetEndPosition);

      // A move shifts every target, the repeats too.
      unit.MoveTargetPositions(2, 5);
      Assert.Equal(new Position<int>(2, 5), unit.TargetStartPosition);
      Assert.Equal(new Position<int>(24, 5), unit.TargetRepeat2Positions[2]);
      Assert.Equal(new Position<int>(30, 5), unit.TargetEndPosition);
    }

    [Fact]
    public void Calculation_IsRefusedForANegativeFactorOrAMissingRepeatRange()
    {
      Assert.False(HorizontalUnit().CalculateTargetPositions(-1));

      var withoutSecondRepeat = new RepetitionUnit(Rectangle.Empty, new Rectangle(4, 0, 6, 2), Rectangle.Empty, Rectangle.Empty);
      Assert.False(withoutSecondRepeat.CalculateTargetPositions(2));
      Assert.Empty(withoutSecondRepeat.TargetRepeat2Positions);
    }

    [Fact]
    public void UnitOfTheTwoRepeatRanges_PlacesTheRepeatsFromTheFirstRepeatRange()
    {
      var unit = new RepetitionUnit(new Rectangle(4, 0, 6, 2), new Rectangle(10, 0, 6, 2));

      Assert.True(unit.CalculateTargetPositions(2));
      Assert.Equal(new Position<int>(4, 0), unit.TargetRepeat1Position);
      Assert.Equal(new[] { new Position<int>(10, 0), new Position<int>(16, 0) }, unit.TargetRepeat2Positions);
    }
  }
}
