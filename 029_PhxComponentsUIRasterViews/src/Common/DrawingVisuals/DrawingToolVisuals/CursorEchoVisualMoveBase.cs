/*
 * Draws the on-screen echo of a move operation over a cell grid. Positions and the moved block's
 * size are kept in row/column units. The geometry methods turn them into pixel rectangles using
 * the host's cell size, counting rows upward from the bottom edge. Changing the destination
 * rebuilds only the destination rectangle and redraws, while changing the start point or size
 * calls Refresh. CreateGeometry builds the source rectangle and then the destination one, and
 * subclasses override the destination geometry and Draw for their own area shapes.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

/// <summary>
/// Holds the positions, rectangles and styling shared by the move echoes; the pens and brushes are
/// built once per instance and used by the subclasses' Draw.
/// </summary>
public abstract class CursorEchoVisualMoveBase : CursorEchoVisualForIDrawingBase
{
    /// <summary>
    /// Pixel rectangle that the subclasses' Draw paints with the separator fill in active mode.
    /// </summary>
    protected Rect destinationInsertSeparatorRect;
    /// <summary>
    /// Destination cell, with X as the column and Y as the row counted from the bottom of the area.
    /// </summary>
    protected Position<int> destinationPointInRowColumns;
    protected Rect destinationRect;
    /// <summary>
    /// Extent of the moved block, Width in columns and Height in rows; both the source and
    /// destination rectangles scale with it.
    /// </summary>
    protected Size movingSizeInRowColumns;
    protected Rect sourceRect;
    protected Position<int> startPointInRowColumns;

    protected CursorEchoVisualMoveBase(VisualHostBase? visualHostBase, double zoomValue, IDrawing2 drawing2) :
        base(visualHostBase, zoomValue, drawing2)
    {
        startPointInRowColumns = new Position<int>();
        destinationPointInRowColumns = new Position<int>();

        SourceIdlePen = new Pen
        {
            Thickness = 1,
            Brush = new SolidColorBrush(Colors.Yellow)
        };
        // BrushConverter parses the #AARRGGBB string into a solid brush, so the fill carries its
        // own alpha.
        SourceIdleFillBrush = (SolidColorBrush?)new BrushConverter().ConvertFrom("#40E9967A");
        SourceActivePen = new Pen
        {
            Thickness = 1,
            Brush = new SolidColorBrush(Colors.Black)
        };
        SourceActiveFillBrush = (SolidColorBrush?)new BrushConverter().ConvertFrom("#FF808080");

        // Uses one dash length with a starting offset of 2; the offset is animated on the next
        // statement so the outline appears to crawl.
        DestinationPenMarchingAnts = new Pen
        {
            Thickness = 1,
            Brush = new SolidColorBrush(Colors.Yellow),
            DashStyle = new DashStyle(new double[] { 4 }, 2)
        };
        // BeginAnimation needs an unfrozen Freezable, which holds here because this DashStyle was
        // just created; the shared Animation drives its Offset.
        DestinationPenMarchingAnts.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);
        DestinationSeparatorRectFillBrush = Brushes.Gray;
        DestinationInsertRectFillBrush = Brushes.Transparent;
    }

    public Position<int> DestinationPointInRowColumns
    {
        get => destinationPointInRowColumns;
        set
        {
            // Equal positions return early, so repeated reports of the same cell cause no rebuild
            // or redraw.
            if (destinationPointInRowColumns == value) return;

            destinationPointInRowColumns = value;
            // Only the destination geometry depends on this point, so the source rectangle is left
            // as it is.
            CreateDestinationPositionGeometry();
            InitiateDrawing();
        }
    }

    public Size MovingSizeInRowColumns
    {
        get => movingSizeInRowColumns;
        set
        {
            if (movingSizeInRowColumns == value) return;

            movingSizeInRowColumns = value;
            // The size feeds both rectangles, so a full Refresh is needed rather than just the
            // destination rebuild.
            Refresh();
        }
    }

    protected SolidColorBrush DestinationInsertRectFillBrush { get; }

    protected Pen DestinationPenMarchingAnts { get; }

    protected SolidColorBrush DestinationSeparatorRectFillBrush { get; }

    protected SolidColorBrush? SourceActiveFillBrush { get; }

    protected Pen SourceActivePen { get; }

    protected SolidColorBrush? SourceIdleFillBrush { get; }

    protected Pen SourceIdlePen { get; }


    /// <summary>
    /// Null when the active drawing is not a move drawing; the geometry and Draw methods check it
    /// before using it.
    /// </summary>
    internal IDrawing2Move? Drawing2Move => CurrentActiveIDrawing2 as IDrawing2Move;

    internal Position<int> StartPointInRowColumns
    {
        get => startPointInRowColumns;
        set
        {
            if (startPointInRowColumns == value) return;

            startPointInRowColumns = value;
            Refresh();
        }
    }

    /// <summary>
    /// Writes the backing fields directly to skip the setters' per-change redraws, then redraws
    /// once. MovingSizeInRowColumns is kept.
    /// </summary>
    public void Reset()
    {
        sourceRect = new Rect();
        startPointInRowColumns = new Position<int>();
        destinationRect = new Rect();
        destinationPointInRowColumns = new Position<int>();
        InitiateDrawing();
    }

    /// <summary>
    /// Without a move model, or while idle, the destination is an empty Rect. Otherwise it is a
    /// block of cells whose top edge lies (Y + rows) cell heights above the bottom of ActualHeight.
    /// Example: ActualHeight 400, cell 20x10, destination (2, 3) and size 3x2 give x = 40, y = 400
    /// - 5*10 = 350 and a size of 60x20, so the bottom edge sits at 370, three rows up.
    /// </summary>
    protected virtual void CreateDestinationPositionGeometry()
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
        var yDest = VisualHostBase.ActualHeight - (DestinationPointInRowColumns.Y + MovingSizeInRowColumns.Height) *
            VisualHostBase.NdAreaCellSize.Height;
        var yLineDest = VisualHostBase.ActualHeight - (DestinationPointInRowColumns.Y + 1) *
            VisualHostBase.NdAreaCellSize.Height;

        destinationRect = new Rect(xDest, yDest,
            movingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width,
            movingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);

        var offset = 2;
        switch (Drawing2Move.MoveMode)
        {
            // case MoveModeKind.Move: (other version)
                // // dest_DecT.Rect rect
                // destinationInsertSeparatorRect = destinationRect;
                // break;
            // case MoveModeKind.InsertUpperNdArea: (other version)
                // // dest_DecDepth.Top separator rect
                // destinationInsertSeparatorRect =
                    // new Rect(new Point(0, yLineDest - offset),
                        // new Size(VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, 2 * offset));
                // break;
            // case MoveModeKind.InsertLowerNdArea: (other version)
                // // dest_DecDepth.bottom separator rect
                // var yLineDest1 = yLineDest + VisualHostBase.NdAreaCellSize.Height;
                // destinationInsertSeparatorRect =
                    // new Rect(new Point(0, yLineDest1 - offset),
                        // new Size(VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, 2 * offset));
                // break;
            // case MoveModeKind.InsertAfterValue: (other version)
                // // An after-insert puts the bar on the right edge of the destination column, one
                // // cell width past xDest.
                // var xLineDest2 = xDest + 1 * VisualHostBase.NdAreaCellSize.Width;
                // destinationInsertSeparatorRect = new Rect(new Point(xLineDest2 - offset, 0),
                    // new Size(2 * offset, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
                // break;
            // case MoveModeKind.InsertBeforeValue: (other version)
                // destinationInsertSeparatorRect = new Rect(new Point(xDest, 0),
                    // new Size(2 * offset, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
                // break;
        }
    }

    /// <summary>
    /// The shape depends on MoveRangeCalculation: ComplexArea gives a full-width band of rows,
    /// NdRangeArea a full-height strip of columns, and any other value a block of cells. The
    /// vertical position is measured from the virtual execution-area height, whereas the
    /// destination uses ActualHeight.
    /// </summary>
    protected virtual void CreateSourcePositionGeometry()
    {
        // Without a move model the source rectangle is left empty, as for the destination.
        if (Drawing2Move == null)
        {
            sourceRect = new Rect();
            return;
        }

        if (Drawing2Move.MoveRangeCalculation == MoveRangeKindCalculation.ComplexArea)
        {
            // Band example: a virtual height of 400, a cell height of 10, start row 3 and 2 rows
            // give y = 400 - 5*10 = 350 and a height of 20 across the whole width.
            sourceRect = new Rect(0,
                VisualHostBase.VirtualPanelSizeOfExecutionArea.Height -
                (StartPointInRowColumns.Y + MovingSizeInRowColumns.Height) *
                VisualHostBase.NdAreaCellSize.Height, VisualHostBase.ActualWidth,
                MovingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);
            return;
        }

        if (Drawing2Move.MoveRangeCalculation == MoveRangeKindCalculation.NdRangeArea)
        {
            // Strip example: start column 2, 3 columns and a cell width of 20 give x = 40 and a
            // width of 60 over the full height.
            sourceRect = new Rect(StartPointInRowColumns.X * VisualHostBase.NdAreaCellSize.Width,
                0,
                MovingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width,
                VisualHostBase.ActualHeight);
            return;
        }

        sourceRect = new Rect(StartPointInRowColumns.X * VisualHostBase.NdAreaCellSize.Width,
            VisualHostBase.VirtualPanelSizeOfExecutionArea.Height -
            (StartPointInRowColumns.Y + MovingSizeInRowColumns.Height) *
            VisualHostBase.NdAreaCellSize.Height,
            MovingSizeInRowColumns.Width * VisualHostBase.NdAreaCellSize.Width,
            MovingSizeInRowColumns.Height * VisualHostBase.NdAreaCellSize.Height);
    }

    internal override void CreateGeometry()
    {
        CreateSourcePositionGeometry();
        CreateDestinationPositionGeometry();
    }


    internal override void CurrentActiveDrawing_2_DrawingPropertyHasChanged(object? sender,
        Drawing2PropertyKind propertyChangedEventArgs)
    {
        // Only a MoveMode change outside Idle rebuilds the destination; this handler ignores every
        // other property change.
        if (propertyChangedEventArgs == Drawing2PropertyKind.Move_MoveMode &&
            Drawing2Move.WorkingMode != WorkingModeKind.Idle)
            RefreshDestinationGeometry();
    }

    /// <summary>
    /// Leaves the fill brush unchanged, so the visual state does not restyle these echoes.
    /// </summary>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush? fillBrush)
    {
    }


    private void RefreshDestinationGeometry()
    {
        CreateDestinationPositionGeometry();
        InitiateDrawing();
    }
}
