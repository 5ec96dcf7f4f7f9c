using Phx.Components.UI.Views.GA_Processor;
using Xunit;

namespace Phx.Tests.Views
{
  // The fabric view's order grid decides which yarn lines cross (and so which lies over which)
  // from their segments: two grid lines intersect only where both segments meet, not where their
  // lines would.
  public class OrderGridTests
  {
    private static readonly GA_OrderGrid Grid = new GA_OrderGrid(4, 4, 2);

    private static GA_GridLine Line(float x1, float y1, float x2, float y2) =>
      new GA_GridLine(Grid, new GA_GridPoint(Grid, x1, y1, 0, 0), new GA_GridPoint(Grid, x2, y2, 0, 0), null);

    [Fact]
    public void LinesIntersectOnlyWhereBothSegmentsMeet()
    {
      Assert.True(Grid.LinesIntersect(Line(0, 0, 2, 2), Line(0, 2, 2, 0)));
      Assert.False(Grid.LinesIntersect(Line(0, 0, 1, 1), Line(0, 4, 4, 0)));
      Assert.False(Grid.LinesIntersect(Line(0, 0, 2, 0), Line(0, 1, 2, 1)));
    }
  }
}
