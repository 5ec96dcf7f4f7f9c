/*
 * Tracks where the mouse sits over a raster drawing view and keeps, for the element being drawn,
 * the nearest grid position whose knitting layer matches the element's first cell. Three hit-test
 * handlers (CdArea, NdArea and NdBarArea) turn a pixel position into virtual and state row/column
 * indices on the owning DrawingViewViewModelBase. When the virtual position changes, they call
 * UpdateMatchingKwLayerPositionForCurrentMousePosition. That method scans the state data with
 * GetNextKwLayerMatchingPosition and stores eight bindable matching positions: state or virtual,
 * validated or not, with or without the hotspot offset. The handlers then read those matches back
 * to move the hover rectangle, so the matching update has to run after the virtual mouse position
 * is written and before the rectangle is placed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Globalization;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Downy;
using Phx.Extensions.UI;
using JetBrains.Annotations;
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.KwProperties;

/// <summary>
/// The primary-constructor parameter is the shared view model that all reads and writes of mouse
/// position, raster image, state data and hover rectangles go through; this class holds only the
/// knitting-layer matching results on top of it.
/// </summary>
public class DrawingKwPropertiesViewModel(DrawingViewViewModelBase drawingViewViewModelBase) : ViewModelBase
{
    /// <summary>
    /// Backing field that gates the matching logic: while false, the matching positions are reset
    /// to empty and the hover rectangles are not shifted.
    /// </summary>
    private bool hasKwLayerInfoOfFirstPositionOfDrawingElement;

    private Dimension<int> kwLayerFilterSizeOfDrawingElement;

    /// <summary>
    /// Knitting layer pair recorded for the first cell of the drawing element; X is matched against
    /// column layers and Y against row layers.
    /// </summary>
    private Position<KwLayer> kwLayerInfoOfFirstPositionOfDrawingElement;

    /// <summary>
    /// These eight fields back the matching positions in every combination of state or virtual
    /// index, validated or not, and with or without the hotspot offset; each is written only
    /// through its property so bindings are notified.
    /// </summary>
    private Position<int> matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidatedWithHotSpot;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_ValidatedWithHotSpot;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidatedWithHotSpot;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated;

    private Position<int> matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_ValidatedWithHotSpot;

    public Position<int> DeltaAccumulateForKw { get; set; }

    public Position<int> DrawingToolMatchingKwLayerLastActionedMousePositionRowColumnIndex { get; set; }

    public DrawingViewViewModelBase DrawingViewViewModelBase
    {
        get { return drawingViewViewModelBase; }
    }

    /// <summary>
    /// Like every bindable property here, the setter raises a change notification only when the new
    /// value differs, so repeated identical updates on every mouse move cause no binding churn.
    /// </summary>
    public bool HasKwLayerInfoOfFirstPositionOfDrawingElement
    {
        get { return hasKwLayerInfoOfFirstPositionOfDrawingElement; }

        set
        {
            if (hasKwLayerInfoOfFirstPositionOfDrawingElement != value)
            {
                hasKwLayerInfoOfFirstPositionOfDrawingElement = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Dimension<int> KwLayerFilterSizeOfDrawingElement
    {
        get { return kwLayerFilterSizeOfDrawingElement; }

        set
        {
            if (kwLayerFilterSizeOfDrawingElement != value)
            {
                kwLayerFilterSizeOfDrawingElement = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<KwLayer> KwLayerInfoOfFirstPositionOfDrawingElement
    {
        get { return kwLayerInfoOfFirstPositionOfDrawingElement; }

        set
        {
            if (kwLayerInfoOfFirstPositionOfDrawingElement != value)
            {
                kwLayerInfoOfFirstPositionOfDrawingElement = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated_WithHotSpot
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_ValidatedWithHotSpot; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_ValidatedWithHotSpot != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_ValidatedWithHotSpot = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated_WithHotSpot
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_ValidatedWithHotSpot; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_ValidatedWithHotSpot != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_ValidatedWithHotSpot = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated_WithHotSpot
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidatedWithHotSpot; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidatedWithHotSpot != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidatedWithHotSpot = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot
    {
        get { return matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidatedWithHotSpot; }

        set
        {
            if (matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidatedWithHotSpot != value)
            {
                matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidatedWithHotSpot = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Virtual so a derived view model can match against different state data; by default it is the
    /// owning view's StateData.
    /// </summary>
    public virtual IStateDataBase DrawingState
    {
        get { return DrawingViewViewModelBase.StateData; }
    }

    /// <summary>
    /// Scans toward decreasing column and row indices from the given position; the result is used
    /// as the nearest matching position to the left and bottom of the mouse.
    /// </summary>
    public Position<int> GetMatchingKwLayerPositionToLeftBottom(
        Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement,
        IStateDataBase state,
        Position<int> rowColumnIndexPosition)
    {
        return GetNextKwLayerMatchingPosition(kwLayerInfoOfFirstRowColumnOfDrawingElement, state, rowColumnIndexPosition, true, true);
    }

    /// <summary>
    /// Finds the column and the row separately: each loop starts at the given index and steps by -1
    /// or +1 until it reaches an index with no data or whose knitting layer equals the first cell's
    /// layer. The two results are combined into one position; they are not checked together.
    /// </summary>
    public Position<int> GetNextKwLayerMatchingPosition(
        Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement,
        IStateDataBase state,
        Position<int> rowColumnIndexPosition,
        bool toLeft,
        bool toBottom)
    {
        int leftDelta = toLeft ? -1 : 1;
        int bottomDelta = toBottom ? -1 : 1;

        int x = rowColumnIndexPosition.X;
        int y = rowColumnIndexPosition.Y;

        // allowNull stays true for state data that is not a design filter; for a design filter it
        // is true only when its DesignFilterStateKind is zero, and false makes the row scan stop
        // at the starting row.
        bool allowNull = true;
        bool isPostCarry = false;

        if (state is IDesignFilterStateData designFilterStateData)
        {
            if (false /* designFilterStateData.DesignFilterStateKind.HasFlag(DesignFilterStateKind.All_Shapes_Vert_Shift)
                || designFilterStateData.DesignFilterStateKind.HasFlag(DesignFilterStateKind.All_Shapes_Bound) (other version) */)
            {
                isPostCarry = true;
            }

            allowNull =
                (designFilterStateData.DesignFilterStateKind /* & ~(DesignFilterStateKind.Use_Hard_Stop_Area_For_RMB |
                                                                 DesignFilterStateKind.Use_Soft_Stop_Area_For_RMB) (other version: no such flags here) */) ==
                0;
        }

        // Assigned on every break path below, so it is definitely assigned when the loop ends.
        int stateColumnIndex;

        for (int i = x;; i += leftDelta)
        {
            var columnData = state.GetColumnByIndex(i);

            // Running past the last column with data ends the scan at that missing index, with a
            // parity step for layers L0 and L1 described next.
            if (columnData == null)
            {
                stateColumnIndex = i;

                if (isPostCarry)
                {
                    break;
                }

                // For layer L0 an even missing index is pushed one more step in the scan
                // direction. Example scanning left: the first missing column at -2 gives -3, while
                // a missing column at -1 is kept as -1.
                if (kwLayerInfoOfFirstRowColumnOfDrawingElement.X == KwLayer.L0)
                {
                    if (i % 2 != 0)
                    {
                        break;
                    }

                    stateColumnIndex = i + leftDelta;
                    break;
                }

                // For layer L1 the rule is reversed: an odd missing index is pushed one more step
                // (scanning left, -1 becomes -2), and an even one is kept.
                if (kwLayerInfoOfFirstRowColumnOfDrawingElement.X == KwLayer.L1 && i % 2 != 0)
                {
                    stateColumnIndex = i + leftDelta;
                    break;
                }

                break;
            }

            // GetOrDefault is expected to return an entry for every existing column, since
            // KnittingLayer is read from its result without a null check.
            var kwLayerControlData = columnData.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

            if (false /* kwLayerInfoOfFirstRowColumnOfDrawingElement.X == KwLayer.Undefined (other version) */
                || kwLayerControlData == kwLayerInfoOfFirstRowColumnOfDrawingElement.X
                || false /* kwLayerControlData == KwLayer.Undefined (other version) */
                || isPostCarry)
            {
                stateColumnIndex = i;
                break;
            }
        }

        int stateRowIndex;

        // Row scan in the same style: it stops at the first missing row or the first row whose
        // layer equals the first cell's Y layer. Example scanning down from row 7 where rows 7 and
        // 6 carry other layers and row 5 matches: the result is 5.
        for (int i = y;; i += bottomDelta)
        {
            var rowData = state.GetRowByIndex(i);

            if (rowData == null)
            {
                stateRowIndex = i;
                break;
            }

            var kwLayerControlData = rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

            if (false /* kwLayerInfoOfFirstRowColumnOfDrawingElement.Y == KwLayer.Undefined (other version) */
                || kwLayerControlData == kwLayerInfoOfFirstRowColumnOfDrawingElement.Y
                || false /* kwLayerControlData == KwLayer.Undefined (other version) */
                || !allowNull)
            {
                stateRowIndex = i;
                break;
            }
        }

        return new Position<int>(stateColumnIndex, stateRowIndex);
    }

    /// <summary>
    /// Entry point used by the hit-test handlers after the virtual mouse position moves. Without
    /// first-position info, all eight matching positions are cleared to Position&lt;int&gt;.Empty
    /// so stale matches from a previous element do not keep moving the hover rectangle.
    /// </summary>
    public void UpdateMatchingKwLayerPositionForCurrentMousePosition()
    {
        if (HasKwLayerInfoOfFirstPositionOfDrawingElement)
        {
            UpdateMatchingKwLayerPositionForCurrentMousePosition(
                KwLayerInfoOfFirstPositionOfDrawingElement,
                DrawingState);
        }
        else
        {
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated = Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated = Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated_WithHotSpot =
                Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated_WithHotSpot =
                Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated = Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated = Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated_WithHotSpot =
                Position<int>.Empty;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot =
                Position<int>.Empty;
        }
    }

    /// <summary>
    /// Uses the validated and the not-validated virtual mouse positions, each with and without the
    /// drawing tool's hotspot offset subtracted, as four start points for the left/bottom scan.
    /// Each result is written to both the state and the virtual property of its pair. A pair is
    /// written only when its state property differs, so the two members stay equal as long as only
    /// this method sets them.
    /// </summary>
    public void UpdateMatchingKwLayerPositionForCurrentMousePosition(
        Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement,
        [NotNull] IStateDataBase state)
    {
        var hotspotOffsetInRowColumnIndex = DrawingViewViewModelBase.DrawingToolsControllerViewModel
            .HotspotOffsetInRowColumnIndex;

        var validatedMousePositionInVirtualRowColumnPosition =
            DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;
        // Taking the hotspot offset off the mouse position makes the scan start from the cell the
        // tool's hotspot points at rather than the cell under the cursor.
        var validatedMousePositionInVirtualRowColumnPositionWithHotspot = PositionExtension.Subtract(
            validatedMousePositionInVirtualRowColumnPosition,
            hotspotOffsetInRowColumnIndex);

        var notValidatedMousePositionInVirtualRowColumnPosition =
            DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
        var notValidatedMousePositionInVirtualRowColumnPositionWithHotspot = PositionExtension.Subtract(
            notValidatedMousePositionInVirtualRowColumnPosition,
            hotspotOffsetInRowColumnIndex);

        var matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidated =
            GetMatchingKwLayerPositionToLeftBottom(
                kwLayerInfoOfFirstRowColumnOfDrawingElement,
                state,
                validatedMousePositionInVirtualRowColumnPosition);
        var matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidatedWithHotspot =
            GetMatchingKwLayerPositionToLeftBottom(
                kwLayerInfoOfFirstRowColumnOfDrawingElement,
                state,
                validatedMousePositionInVirtualRowColumnPositionWithHotspot);

        var matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidated =
            GetMatchingKwLayerPositionToLeftBottom(
                kwLayerInfoOfFirstRowColumnOfDrawingElement,
                state,
                notValidatedMousePositionInVirtualRowColumnPosition);
        var matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidatedWithHotspot =
            GetMatchingKwLayerPositionToLeftBottom(
                kwLayerInfoOfFirstRowColumnOfDrawingElement,
                state,
                notValidatedMousePositionInVirtualRowColumnPositionWithHotspot);

        // Not-validated results are written first and validated results last; each assignment
        // raises its own change notification, so listeners see the four pairs update in this
        // order.
        if (MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated
            != matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidated)
        {
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidated;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidated;
        }

        if (MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated_WithHotSpot
            != matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidatedWithHotspot)
        {
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_NotValidated_WithHotSpot =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidatedWithHotspot;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexNotValidatedWithHotspot;
        }

        if (MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated
            != matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidated)
        {
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidated;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidated;
        }

        if (MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated_WithHotSpot
            != matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidatedWithHotspot)
        {
            MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated_WithHotSpot =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidatedWithHotspot;
            MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated_WithHotSpot =
                matchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndexValidatedWithHotspot;
        }
    }

    /// <summary>
    /// Handles the CdArea, which is hit-tested only vertically. It subtracts the vertical
    /// smooth-scroll offset, asks the raster image for the cell and state info under the mouse, and
    /// updates the shared mouse-position properties and hover rectangle. It does nothing when no
    /// raster image exists.
    /// </summary>
    public void UpdateCurrentMousePositionPropertiesInCdAreaForKw(Point currentMousePosition)
    {
        if (DrawingViewViewModelBase.RasterImage == null)
        {
            return;
        }

        // Point is a struct, so changing this copy leaves the caller's position unchanged.
        var mousePosition = currentMousePosition;
        mousePosition.Y -= DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Top;

        var (
            cellRect,
            kind,
            rowIndex,
            shapeInfoBase
        ) = DrawingViewViewModelBase.RasterImage.GetCdAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);

        var (
            lineNo,
            shapeKey,
            stateY
        ) = DrawingViewViewModelBase.RasterImage.GetCdAreaStateInfoAtMousePosition((int)mousePosition.Y);

        // An empty hit rectangle means the mouse is outside any CdArea cell. The row bounds are
        // set to -10 as an off-grid marker, the hover rectangle is cleared and the tooltip reports
        // the invalid position.
        if (cellRect == Rect.Empty)
        {
            DrawingViewViewModelBase.CurrentMousePositionRowIndexTop = -10;
            DrawingViewViewModelBase.CurrentMousePositionRowIndexBottom = -10;
            DrawingViewViewModelBase.MouseHoverCellRectCdArea = default(Rect);
            DrawingViewViewModelBase.ToolTipText = "Invalid CdArea position";
        }
        else
        {
            // Converts the hit rectangle back to viewport coordinates by adding back the scroll
            // offset that was subtracted from the mouse Y, and moves it one pixel left.
            cellRect.Location = PointExtension.Addition(
                cellRect.Location,
                new Point(-1, DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Top));

            DrawingViewViewModelBase.CurrentMousePositionRowIndexTop = cellRect.Location.Y;
            DrawingViewViewModelBase.CurrentMousePositionRowIndexBottom = cellRect.Location.Y + cellRect.Height;
            DrawingViewViewModelBase.CurrentMousePositionSingleShapeKey = shapeKey;
            DrawingViewViewModelBase.CurrentMousePositionInFormStateCoordinatesY_Validated = stateY;

            // Only the row part of the virtual position comes from this area; the column is kept
            // from the last NdArea or NdBarArea hit. The matching positions are recomputed only if
            // this changes the position, and they must be recomputed before the hover shift below
            // reads them.
            var oldVpos = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
            DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated =
                new Position<int>(DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X,
                    rowIndex);
            if (oldVpos != DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated)
            {
                UpdateMatchingKwLayerPositionForCurrentMousePosition();
            }

            DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated =
                new Position<int>(DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated.X,
                    lineNo);

            // Passes -1 as the column because the CdArea gives no column index.
            DrawingViewViewModelBase.FindClosestNeighborOfCurrentMousePosition(
                currentMousePosition,
                cellRect,
                -1,
                rowIndex);

            DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse = kind;

            DrawingViewViewModelBase.CurrentMouseControlDataInfoBase = shapeInfoBase;

            DrawingViewViewModelBase.ToolTipText = $">{DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated} ^{DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated}";

            if (HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                // Shifts the hover rectangle from the mouse cell to the matching cell using the
                // validated state positions. Example: mouse at (12, 5), match at (10, 3), cell 8
                // by 6 pixels gives numberOfCells 2 and numberOfRows 2, so the location moves by
                // (-16, +12): left by X and down by Y, because the row term is negated before
                // subtracting.
                var numberOfCells =
                    DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_Validated.X -
                    MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated.X;
                var numberOfRows =
                    DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_Validated.Y -
                    MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated.Y;

                cellRect.Location = PointExtension.Subtract(
                    cellRect.Location,
                    new Point(numberOfCells * cellRect.Width, -numberOfRows * cellRect.Height));

                DrawingViewViewModelBase.MouseHoverCellRectCdArea = cellRect;
            }
            else
            {
                DrawingViewViewModelBase.MouseHoverCellRectCdArea = cellRect;
            }
        }
    }

    /// <summary>
    /// Handles the main NdArea grid. Hit-testing uses the view model's stored NdArea-relative mouse
    /// coordinates, not the parameter. The parameter is only passed on to the closest-neighbour
    /// search. forceUpdate recomputes the matching positions even when the virtual cell has not
    /// changed.
    /// </summary>
    public void UpdateCurrentMousePositionPropertiesInNdAreaForKw(
        Point currentMousePositionRelativeToViewport,
        bool forceUpdate = false)
    {
        if (DrawingViewViewModelBase.RasterImage == null)
        {
            return;
        }

        // mouse position relative to ndarea
        var mousePosition = new Point(
            DrawingViewViewModelBase.MousePosRelativeToViewportNdAreaX,
            DrawingViewViewModelBase.MousePosRelativeToViewportNdAreaY);

        // Removes the smooth-scroll offset on both axes so the raster image is hit-tested in its
        // own pixel space.
        mousePosition.X -= DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left;
        mousePosition.Y -= DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Top;

        // Coordinates are clamped at zero, so a mouse slightly above or left of the image still
        // hits the first row or column instead of returning no cell.
        if (mousePosition.X < 0)
        {
            mousePosition.X = 0;
        }

        if (mousePosition.Y < 0)
        {
            mousePosition.Y = 0;
        }

        var (
            cellRect,
            kind,
            columnIndex,
            rowIndex
        ) = DrawingViewViewModelBase.RasterImage.GetNdAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);

        var (
            lineNo,
            columnNo,
            shapeKey,
            stateX,
            stateY
        ) = DrawingViewViewModelBase.RasterImage.GetNdAreaStateInfoAtMousePosition(
            (int)mousePosition.X,
            (int)mousePosition.Y);

        // Off-grid case: the same -10 row markers as the other areas, an invalid-position tooltip
        // and a cleared NdArea hover rectangle.
        if (cellRect == Rect.Empty)
        {
            DrawingViewViewModelBase.CurrentMousePositionRowIndexTop = -10;
            DrawingViewViewModelBase.CurrentMousePositionRowIndexBottom = -10;
            DrawingViewViewModelBase.ToolTipText = "Invalid NdArea position";
            DrawingViewViewModelBase.MouseHoverCellRectNdArea = default(Rect);
        }
        else
        {
            cellRect.Location = PointExtension.Addition(
                cellRect.Location,
                new Point(
                    DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left,
                    DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Top));

            DrawingViewViewModelBase.CurrentMousePositionRowIndexTop = cellRect.Location.Y;
            DrawingViewViewModelBase.CurrentMousePositionRowIndexBottom = cellRect.Location.Y + cellRect.Height;
            DrawingViewViewModelBase.CurrentMousePositionSingleShapeKey = shapeKey;
            DrawingViewViewModelBase.CurrentMousePositionInFormStateCoordinatesX_Validated = stateX;
            DrawingViewViewModelBase.CurrentMousePositionInFormStateCoordinatesY_Validated = stateY;

            // Both virtual indices come from this hit test. The change flag is taken before the
            // state position is written, and the matching update runs after both are set so it
            // scans from the new virtual cell.
            var oldVpos = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
            DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated = new Position<int>(
                columnIndex,
                rowIndex);
            var virtualPositionChanged =
                oldVpos != DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

            DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated =
                new Position<int>(columnNo, lineNo);

            if (virtualPositionChanged || forceUpdate)
            {
                UpdateMatchingKwLayerPositionForCurrentMousePosition();
            }

            DrawingViewViewModelBase.FindClosestNeighborOfCurrentMousePosition(
                currentMousePositionRelativeToViewport,
                cellRect,
                columnIndex,
                rowIndex);

            DrawingViewViewModelBase.ToolTipText = $">{DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated} ^{DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated}";

            // The hover rectangle is moved to the not-validated, hotspot-adjusted virtual match,
            // unless the repetition element sizing mode is active and also in hotspot mode; in
            // that case it stays on the mouse cell.
            if (HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                var drawingToolsControllerIsRepetionModeOrSelectionModeWithHotSpot =
                    DrawingViewViewModelBase.DrawingToolsControllerViewModel.RepetitionModeControllerViewModel
                        .IsRepetitionElementSizingModeActive &&
                    DrawingViewViewModelBase.DrawingToolsControllerViewModel.RepetitionModeControllerViewModel
                        .IsRepetitionElementModeWithHotspot;

                if (drawingToolsControllerIsRepetionModeOrSelectionModeWithHotSpot == false)
                {
                    // Same shift arithmetic as in the CdArea, but measured against virtual
                    // indices. Example: mouse at virtual (20, 4), match at (17, 4) and 10-pixel
                    // cells give a move of 30 pixels left and none vertically.
                    var numberOfCells =
                        DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X -
                        MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot
                            .X;
                    var numberOfRows =
                        DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y -
                        MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot
                            .Y;

                    cellRect.Location = PointExtension.Subtract(
                        cellRect.Location,
                        new Point(numberOfCells * cellRect.Width, -numberOfRows * cellRect.Height));
                }
            }

            DrawingViewViewModelBase.MouseHoverCellRectNdArea = cellRect;
        }
    }

    /// <summary>
    /// Handles the NdBarArea strip, which is hit-tested only horizontally. It subtracts just the
    /// horizontal scroll offset, updates the column parts of the virtual and state positions, and
    /// places the bar's hover rectangle. It does nothing when no raster image exists.
    /// </summary>
    public void UpdateCurrentMousePositionPropertiesInNdBarAreaForKw(Point currentMousePositionRelativeToViewport)
    {
        if (DrawingViewViewModelBase.RasterImage == null)
        {
            return;
        }

        var mousePosition = currentMousePositionRelativeToViewport;
        mousePosition.X -= DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left;

        var (
            cellRect,
            kind,
            columnIndex
        ) = DrawingViewViewModelBase.RasterImage.GetNdBarAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);

        var lineNo = DrawingViewViewModelBase.RasterImage.GetNdBarAreaStateInfoAtMousePosition((int)mousePosition.X);

        // Off-grid case: the row markers and tooltip are set as in the other areas, but
        // MouseHoverCellRectNdBarArea keeps its previous value.
        if (cellRect == Rect.Empty)
        {
            DrawingViewViewModelBase.CurrentMousePositionRowIndexTop = -10;
            DrawingViewViewModelBase.CurrentMousePositionRowIndexBottom = -10;
            DrawingViewViewModelBase.ToolTipText = "Invalid NdBarArea position";
        }
        else
        {
            DrawingViewViewModelBase.CurrentMouseColumnDataKind = kind;

            cellRect.Location = PointExtension.Addition(
                cellRect.Location,
                new Point(DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left, 0));

            // Only the column part of the virtual position changes here; the row is kept from the
            // last CdArea or NdArea hit, and the matching update runs only when the column
            // changed.
            var oldVpos = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
            DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated =
                new Position<int>(columnIndex, DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y);
            var virtualPositionChanged =
                oldVpos != DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

            // Everything under this bar is reported as the design filter area, whatever kind the
            // hit test returned.
            // (other version: RasterImageControlDataKind holds no DesignFilterArea)
            // DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse =
            //     RasterImageControlDataKind.DesignFilterArea;

            DrawingViewViewModelBase.ToolTipText = $">{DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated} ^{DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated}";

            if (virtualPositionChanged)
            {
                UpdateMatchingKwLayerPositionForCurrentMousePosition();
            }

            // The state column is taken from the value the raster image returns as lineNo for this
            // bar, while the state row is kept.
            DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated =
                new Position<int>(lineNo, DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated.Y);

            // Passes -1 as the row because the bar gives no row index.
            DrawingViewViewModelBase.FindClosestNeighborOfCurrentMousePosition(
                currentMousePositionRelativeToViewport,
                cellRect,
                columnIndex,
                -1);

            // Written again here because the state position has just been updated, so this text
            // replaces the one set before the update.
            DrawingViewViewModelBase.ToolTipText = $">{DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated} ^{DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated}";

            if (HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                // The shift to the matching cell is applied only when the mouse is over a state
                // column (X >= 0); otherwise the rectangle stays on the hit cell. The row
                // difference is applied as well, even though the bar itself is hit-tested only
                // horizontally.
                if (DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_NotValidated.X >= 0)
                {
                    var numberOfCells =
                        DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_Validated.X -
                        MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated.X;
                    var numberOfRows =
                        DrawingViewViewModelBase.CurrentMousePositionInStateRowColumnIndex_Validated.Y -
                        MatchingKwLayerPositionForCurrentMousePositionInStateRowColumnIndex_Validated.Y;

                    cellRect.Location = PointExtension.Subtract(
                        cellRect.Location,
                        new Point(numberOfCells * cellRect.Width, -numberOfRows * cellRect.Height));
                }

                DrawingViewViewModelBase.MouseHoverCellRectNdBarArea = cellRect;
            }
            else
            {
                DrawingViewViewModelBase.MouseHoverCellRectNdBarArea = cellRect;
            }
        }
    }
}
