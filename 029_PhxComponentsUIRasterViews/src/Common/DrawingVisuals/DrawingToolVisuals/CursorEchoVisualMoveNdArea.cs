/*
 * Shows a move echo for a block of cells and uses the base destination geometry unchanged. Draw
 * ignores the brush and pen passed in and picks the idle or active style by WorkingMode. In Active
 * mode a SimpleSequenceRange move also gets the destination block and a dashed line joining the
 * bottom-left corners of the source and destination.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class CursorEchoVisualMoveNdArea : CursorEchoVisualMoveBase
{
    public CursorEchoVisualMoveNdArea(VisualHostBase? visualHostBase, double zoomValue, IDrawing2 drawing2) :
        base(visualHostBase, zoomValue, drawing2)
    {
        Refresh();
    }

    public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
    {
        if (Drawing2Move == null)
            return;

        // draw source rect
        if (Drawing2Move.WorkingMode == WorkingModeKind.Active)
        {
            drawingContext.DrawRectangle(SourceActiveFillBrush, SourceActivePen, sourceRect);
            if (false /* Drawing2Move.MoveMode == MoveModeKind.Move (other version) */)
            {
                drawingContext.DrawRectangle(DestinationInsertRectFillBrush, DestinationPenMarchingAnts,
                    destinationRect);
                // source and destination connection line
                drawingContext.DrawLine(DestinationPenMarchingAnts, sourceRect.BottomLeft, destinationRect.BottomLeft);
            }
            else
            {
                // BottomLeft is the lowest screen edge, which in this bottom-up layout is the
                // start of each block's first row.
                if (Drawing2Move.MoveRangeCalculation == MoveRangeKindCalculation.SimpleSequenceRange)
                {
                    drawingContext.DrawRectangle(DestinationInsertRectFillBrush, DestinationPenMarchingAnts,
                        destinationRect);
                    // source and destination connection line
                    drawingContext.DrawLine(DestinationPenMarchingAnts, sourceRect.BottomLeft, destinationRect.BottomLeft);
                }

                drawingContext.DrawRectangle(DestinationSeparatorRectFillBrush, SourceIdlePen,
                    destinationInsertSeparatorRect);
            }
        }
        else
        {
            // Any mode other than Active, Idle included, shows only the source in the idle style.
            drawingContext.DrawRectangle(SourceIdleFillBrush, SourceIdlePen, sourceRect);
        }
    }
}
