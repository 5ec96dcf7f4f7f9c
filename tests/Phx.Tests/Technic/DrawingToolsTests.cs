using System.Collections.Generic;
using System.Linq;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Xunit;

namespace Phx.Tests.Technic
{
    // The needle bar area tools (039): the start grasper opens a needle range, the move grasper
    // spans it (inclusive columns, either direction) and a reset closes it again. The control data
    // area tools do the same over rows; their end grasper gives the cloud of points. The Drawing2
    // tools hold WPF rectangles, which this test host cannot load, so only the needle bar and
    // control data area tools run here.
    public class DrawingToolsTests
    {
        static PositionOfNdBarArea At(int x) => new PositionOfNdBarArea { X = x, Y = RasterImageColumnDataKind.NeedleData };

        [Fact]
        public void NdBarArea_MoveSpansTheRangeFromTheStart_ResetClearsIt()
        {
            var bar = new Drawing2NdBarAreaClickMove();
            var kinds = new List<Drawing2PropertyKind>();
            bar.DrawingPropertyChanged += (s, k) => kinds.Add(k);

            bar.SetMoveGrasper(At(4));
            Assert.Empty(bar.Graspers);
            Assert.Empty(kinds);

            bar.SetStartGrasper(At(7));
            bar.SetMoveGrasper(At(3));
            Assert.Equal(new[] { 7, 3 }, new[] { bar.Graspers[0].X, bar.Graspers[1].X });
            Assert.Equal((3, 7, 5), (bar.BoundingLeft, bar.BoundingRight, bar.BoundingWidth));
            Assert.Contains(Drawing2PropertyKind.DrawingNdBarArea_BoundingLeft, kinds);

            bar.ResetAllGraspers();
            Assert.Empty(bar.Graspers);
            Assert.Equal(0, bar.BoundingWidth);
            Assert.Empty(bar.CloudOfPoints);
        }

        [Fact]
        public void CdArea_EndGrasperGivesEveryRowBetweenTheGraspersOnTheStartKind()
        {
            var area = new Drawing2CdAreaClickClick();
            var changes = 0;
            area.CloudOfPointsChanged += (s, e) => changes++;

            area.SetStartGrasper(new PositionOfCdArea { X = RasterImageControlDataKind.Stroke, Y = 9 });
            area.SetEndGrasper(new PositionOfCdArea { X = RasterImageControlDataKind.JacquardNumber, Y = 6 });
            area.SetMoveGrasper(new PositionOfCdArea { X = RasterImageControlDataKind.Stroke, Y = 1 });

            Assert.Equal((6, 9, 4), (area.BoundingBottom, area.BoundingTop, area.BoundingHeight));
            Assert.Equal(new[] { 6, 7, 8, 9 }, area.CloudOfPoints.Select(p => p.Y));
            Assert.All(area.CloudOfPoints, p => Assert.Equal(RasterImageControlDataKind.Stroke, p.X));
            Assert.Equal(1, changes);
        }
    }
}
