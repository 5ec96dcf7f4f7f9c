/*
 * Shows a move echo for strips of columns. Draw acts only when the move range is NdRangeArea. It
 * shows the source strip in the active style during Active mode and in the idle style otherwise.
 * The destination geometry is overridden so the block starts at the top edge, y = 0, rather than
 * being placed upward from the bottom.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class CursorEchoVisualMoveNdBarArea : CursorEchoVisualMoveBase
{
    public CursorEchoVisualMoveNdBarArea(VisualHostBase? visualHostBase, double zoomValue, IDrawing2 drawing2) :
        base(visualHostBase, zoomValue, drawing2)
    {
        Refresh();
    }

    public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
    {
        if (Drawing2Move == null)
            return;

        // Other range kinds draw nothing here.
        if (Drawing2Move.MoveRangeCalculation != MoveRangeKindCalculation.NdRangeArea)
            return;

        // draw source rect
        if (Drawing2Move.WorkingMode == WorkingModeKind.Active)
        {
            drawingContext.DrawRectangle(SourceActiveFillBrush, SourceActivePen, sourceRect);
            if (false /* Drawing2Move.MoveMode == MoveModeKind.Move (other version) */)
            {
                drawingContext.DrawRectangle(DestinationInsertRectFillBrush, DestinationPenMarchingAnts,
                    destinationRect);
            }
            else
            {
                if (false /* Drawing2Move.MoveMode == MoveModeKind.InsertBeforeValue (other version) */ ||
                    false /* Drawing2Move.MoveMode == MoveModeKind.InsertAfterValue (other version) */)
                    drawingContext.DrawRectangle(DestinationSeparatorRectFillBrush, SourceIdlePen,
                        destinationInsertSeparatorRect);
            }
        }
        else
        {
            // Every non-Active mode, Idle included, shows the source strip in the idle style.
            drawingContext.DrawRectangle(SourceIdleFillBrush, SourceIdlePen, sourceRect);
        }
    }

    /// <summary>
    /// Returns an empty Rect without a move model or while idle. Otherwise the block is anchored at
    /// the top: column 2, size 3x2 and cell 20x10 give x = 40, y = 0 and a size of 60x20.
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

        var xDest = DestinationPointInRowColumns.X * VisualHostBase.NdAreaCellSize.Width;
        var yDest = 0;

        destinationRect = new Rect(xDest, yDest,
            movingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width,
            movingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);

        var offset = 2;
        switch (Drawing2Move.MoveMode)
        {
            // case MoveModeKind.InsertAfterValue: (other version)
                // var xLineDest2 = xDest + 1 * VisualHostBase.NdAreaCellSize.Width;
                // destinationInsertSeparatorRect = new Rect(new Point(xLineDest2 - offset, 0),
                    // new Size(2 * offset, VisualHostBase.ActualHeight));
                // break;
            // case MoveModeKind.InsertBeforeValue: (other version)
                // destinationInsertSeparatorRect =
                    // new Rect(new Point(xDest, 0),
                        // new Size(2 * offset, VisualHostBase.ActualHeight));
                // break;
        }
    }
}
