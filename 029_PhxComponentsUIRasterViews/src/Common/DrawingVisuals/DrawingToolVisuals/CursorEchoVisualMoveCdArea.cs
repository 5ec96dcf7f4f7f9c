/*
 * Shows a move echo for whole bands of rows. The destination is rebuilt as a full-width band
 * instead of the base cell block, and Draw acts only when the move range is a ComplexArea. Draw
 * paints the source with the brush and pen passed in. In Active mode it adds the destination,
 * outlined with the animated dashed pen, plus the separator rectangle.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class CursorEchoVisualMoveCdArea : CursorEchoVisualMoveBase
{
    public CursorEchoVisualMoveCdArea(VisualHostBase? visualHostBase, double zoomValue, IDrawing2 drawing2) :
        base(visualHostBase, zoomValue, drawing2)
    {
        // Runs after the base constructor has created the pens and brushes, so the first refresh
        // finds them in place.
        Refresh();
    }

    /// <summary>
    /// Returns an empty Rect without a move model or while idle. Otherwise x is 0 and the width is
    /// ActualWidth, with the rows placed as in the base class: ActualHeight 400, cell height 10,
    /// row 3 and 2 rows give y = 350 and a height of 20.
    /// </summary>
    protected override void CreateDestinationPositionGeometry()
    {
        if (Drawing2Move == null)
        {
            destinationRect = new Rect();
            return;
        }

        if (Drawing2Move.WorkingMode == WorkingModeKind.Idle)
        {
            destinationRect = new Rect();
            return;
        }

        destinationRect = new Rect(0, VisualHostBase.ActualHeight -
                                      (DestinationPointInRowColumns.Y + MovingSizeInRowColumns.Height) *
                                      VisualHostBase.NdAreaCellSize.Height, VisualHostBase.ActualWidth,
            movingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);
        var yLineDest = VisualHostBase.ActualHeight -
                        (DestinationPointInRowColumns.Y + 1) * VisualHostBase.NdAreaCellSize.Height;

        var offset = 2;
        switch (Drawing2Move.MoveMode)
        {
            // case MoveModeKind.Move: (other version)
                // // dest_DecT.Rect rect
                // destinationInsertSeparatorRect = destinationRect;
                // break;
            // case MoveModeKind.InsertUpperNdArea: (other version)
                // // dest_DecDepth.Top separator rect
                // destinationInsertSeparatorRect = new Rect(new Point(0, yLineDest - offset),
                    // new Size(VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, 2 * offset));
                // break;
            // case MoveModeKind.InsertLowerNdArea: (other version)
                // // dest_DecDepth.bottom separator rect
                // var yLineDest1 = yLineDest + VisualHostBase.NdAreaCellSize.Height;
                // destinationInsertSeparatorRect = new Rect(new Point(0, yLineDest1 - offset),
                    // new Size(VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, 2 * offset));
                // break;
        }
    }

    public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
    {
        if (Drawing2Move == null)
            return;

        // Any range kind other than ComplexArea draws nothing here.
        if (Drawing2Move.MoveRangeCalculation != MoveRangeKindCalculation.ComplexArea)
            return;

        // draw source rect
        drawingContext.DrawRectangle(fillBrush, pen, sourceRect);

        if (Drawing2Move.WorkingMode == WorkingModeKind.Active)
        {
            if (false /* Drawing2Move.MoveMode == MoveModeKind.Move (other version) */)
            {
                drawingContext.DrawRectangle(Brushes.Transparent, pen, destinationRect);
                drawingContext.DrawRectangle(fillBrush, DestinationPenMarchingAnts, destinationRect);
            }
            else
            {
                // The transparent fill keeps the cells under the destination visible while the
                // dashed outline marks it.
                drawingContext.DrawRectangle(DestinationInsertRectFillBrush, DestinationPenMarchingAnts, destinationRect);
                drawingContext.DrawRectangle(DestinationSeparatorRectFillBrush, pen, destinationInsertSeparatorRect);
            }
        }
    }
}
