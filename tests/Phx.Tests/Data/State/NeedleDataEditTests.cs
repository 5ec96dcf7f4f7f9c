using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row's needle data is cut, shifted and resized in place: removed spans close up, a moved
  /// block takes its place while the needles it passes shift over, and the set of held values
  /// follows every change.
  /// </summary>
  public class NeedleDataEditTests
  {
    private static NeedleDataSourceRow Row(params uint[] values) => new NeedleDataSourceRow(values, 0);

    [Fact]
    public void RemovedSpans_AreTakenAtTheirRackedPositions()
    {
      var row = Row(0, 1, 2, 3, 4, 5, 6, 7, 8, 9);
      // Racked by 1: the spans (3,2) and (8,1) stand on the needles 2..3 and 7.
      row.Remove(new[] { new PhxSpan<int>(3, 2), new PhxSpan<int>(8, 1) }, 1);
      Assert.Equal(new uint[] { 0, 1, 4, 5, 6, 8, 9 }, row.CopyToArray());
    }

    [Fact]
    public void AMovedBlock_ShiftsTheNeedlesItPasses()
    {
      var right = Row(0, 1, 2, 3, 4, 5, 6);
      right.Move(2, 5, 2);
      Assert.Equal(new uint[] { 0, 1, 4, 5, 6, 2, 3 }, right.CopyToArray());

      var left = Row(0, 1, 2, 3, 4, 5, 6);
      left.Move(5, 2, 2);
      Assert.Equal(new uint[] { 0, 1, 5, 6, 2, 3, 4 }, left.CopyToArray());
    }

    [Fact]
    public void AResizedRow_HoldsTheValuesOfItsNewNeedles()
    {
      var row = Row(5, 5);
      Assert.False(row.Contains(0));
      row.Resize(3);
      Assert.True(row.Contains(0));
    }
  }
}
