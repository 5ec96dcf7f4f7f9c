namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Windows;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using RasterViews.Common.VisualHosts;

/// <summary>
/// Represents a cursor echo visual for moving the NDArea with the settings
/// of a search-area.
/// </summary>
public sealed class CursorEchoVisualMoveNdSearchArea : CursorEchoVisualMoveBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CursorEchoVisualMoveNdSearchArea"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawing2">The drawing2.</param>
    public CursorEchoVisualMoveNdSearchArea(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
        : base(visualHostBase, zoomValue, drawing2)
    {
        // Builds the geometry once at construction so the first Draw call already has source and
        // destination rectangles.
        Refresh();
    }

    /// <summary>
    /// Draws the object.
    /// </summary>
    /// <param name="drawingContext">The drawing contexts of this visual element.</param>
    /// <param name="fillBrush">The fill brush.</param>
    /// <param name="pen">The pen with the applied theme.</param>
    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // draw
        if (Drawing2Move is null)
        {
            // Without a move model there is nothing to preview, so nothing is drawn.
            return;
        }

        // Only in InsertNotOverwrite mode are the active source and a destination shown; in any
        // other mode only the idle source frame is drawn.
        if (Drawing2Move.WorkingMode == WorkingModeKind.InsertNotOverwrite)
        {
            // draw source rect
            drawingContext.DrawRectangle(SourceActiveFillBrush, SourceActivePen, sourceRect);

            // draw destination rect
            if (Drawing2Move.MoveRangeCalculation == MoveRangeKindCalculation.ViewModel)
            {
                // Overwrite marks the full destination block with marching ants; every other move
                // mode shows only the thin insert separator bar.
                if (Drawing2Move.MoveMode == MoveModeKind.Overwrite)
                {
                    drawingContext.DrawRectangle(DestinationInsertRectFillBrush, DestinationPenMarchingAnts, destinationRect);
                }
                else
                {
                    // The separator rectangle stays default for InsertBefore and InsertAfter
                    // alone, so this draws an empty rectangle in those modes.
                    drawingContext.DrawRectangle(DestinationSeparatorRectFillBrush, SourceIdlePen, destinationInsertSeparatorRect);
                }
            }
        }
        else
        {
            // draw source rect
            drawingContext.DrawRectangle(SourceIdleFillBrush, SourceIdlePen, sourceRect);
        }
    }

    /// <inheritdoc/>
    protected override void CreateDestinationPositionGeometry()
    {
        // ExecuteOverwrite clears the destination so a later Draw does not show a rectangle left
        // over from an earlier drag.
        if (Drawing2Move is null ||
            Drawing2Move.WorkingMode == WorkingModeKind.ExecuteOverwrite)
        {
            // A default Rect is zero-sized at the origin, so drawing it produces no visible area.
            destinationRect = default;
            return;
        }

        // create destination rectangle
        double xLocation = DestinationPointInRowColumns.X * VisualHostBase.NdAreaCellSize.Width;
        // Y is measured from the bottom, so row 0 sits at the bottom edge. For example, with a
        // host height of 400, a destination row of 2, a moving height of 3 and a cell height of
        // 20: 400 - (2 + 3) * 20 = 300.
        double yLocation = VisualHostBase.ActualHeight - ((DestinationPointInRowColumns.Y + MovingSizeInRowColumns.Height) * VisualHostBase.NdAreaCellSize.Height);

        // The width and height are the moving block size in cells times the cell size, so the
        // destination matches the source block in size.
        destinationRect = new Rect(xLocation, yLocation, movingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width, movingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);

        // The separator bar is 2 * halfThickness = 4 units wide and is centred on its x position.
        int halfThickness = 2;

        // MoveMode is matched by exact value, so a flag combination needs its own case; any
        // unlisted value leaves the previous separator rectangle in place.
        switch (Drawing2Move.MoveMode)
        {
            // Moves placed before the target show no separator.
            // case MoveModeKind.InsertBefore: (other version)
            // {
                // destinationInsertSeparatorRect = default;
                // break;
            // }

            // Moves placed after the target show no separator either.
            // case MoveModeKind.InsertAfter: (other version)
            // {
                // destinationInsertSeparatorRect = default;
                // break;
            // }

            // When both insert flags are set, the bar is drawn one cell to the right of the
            // destination x, covering x - 2 to x + 2, and spans the full execution-area height.
            // case MoveModeKind.InsertBefore | MoveModeKind.InsertAfter: (other version)
            // {
                // // create separators hight lined rectangle
                // double platePosition = xLocation + (1 * VisualHostBase.NdAreaCellSize.Width);
                // // With a cell width of 20 and an xLocation of 40, the bar covers x from 58 to 62.
                // destinationInsertSeparatorRect = new Rect(new Point(platePosition - halfThickness, 0), new Size(2 * halfThickness, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
                // break;
            // }

            // InsertAt places the bar at the destination's left edge, starting there rather than
            // centred on it.
            // case MoveModeKind.InsertAt: (other version)
            // {
                // // create separators wide lined rectangle
                // destinationInsertSeparatorRect = new Rect(new Point(xLocation, 0), new Size(2 * halfThickness, VisualHostBase.Height));
                // // This bar uses the host's Height, unlike the other case, which uses the
                // // execution-area height.
                // break;
            // }
        }
    }

    /// <inheritdoc/>
    protected override void CreateSourcePositionGeometry()
    {
        // The source always spans the full host height, because whole columns are moved. Any other
        // calculation mode leaves sourceRect at default so nothing visible is drawn.
        if (Drawing2Move is not null &&
            Drawing2Move.MoveRangeCalculation == MoveRangeKindCalculation.ViewModel)
        {
            // create source rectangle
            sourceRect = new Rect(
                StartPointInRowColumns.X * VisualHostBase.NdAreaCellSize.Width,
                0,
                MovingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width,
                VisualHostBase.ActualHeight);
        }
        else
        {
            // create invalid rectangle
            sourceRect = default;
        }
    }
}
