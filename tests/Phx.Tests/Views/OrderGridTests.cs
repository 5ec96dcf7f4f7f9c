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

    [Fact]
    public void IntersectionGivesEachSegmentItsOwnParameter()
    {
      // They meet at (1,0): a quarter along the first segment, halfway along the second.
      Assert.True(GA_OrderGrid.CalculateIntersection(Line(0, 0, 4, 0), Line(1, -1, 1, 1), out float u, out float v));
      Assert.Equal(0.25f, u);
      Assert.Equal(0.5f, v);
    }

    [Fact]
    public void PointQueriesFindAStaticPointOfTheGrid()
    {
      GA_OrderGrid grid = new GA_OrderGrid(4, 4, 2);
      GA_GridPoint point = new GA_GridPoint(grid, 1, 1, 0, 0);
      grid.AddPoint(point);

      Assert.Equal(new[] { point }, grid.StaticPointsInRect(0, 10, 0, 10));
      Assert.Equal(new[] { point }, grid.PointsInRect(0, 2, 0, 2));
    }
  }
}
