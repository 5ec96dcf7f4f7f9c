using System.Windows;
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// The mouse position updates of the three raster areas and the drawing state of the global
/// status, which the Kw views override (their Kw versions in DrawingKwPropertiesViewModel add the
/// Kw layer matching to the same steps).
/// </summary>
public abstract partial class DrawingViewViewModelBase
{
    /// <summary>
    /// Updates the current mouse position properties when the mouse is over the NdArea: the virtual
    /// and state cell under the mouse, the hover cell and the tooltip. The hit test reads the
    /// stored viewport mouse coordinates; the parameter is passed to the neighbour search.
    /// </summary>
    public virtual void UpdateCurrentMousePositionPropertiesInNdArea(Point currentMousePositionRelativeToViewport, bool forceUpdate = false)
    {
        if (RasterImage == null)
        {
            return;
        }

        var mousePosition = new Point(MousePosRelativeToViewportNdAreaX, MousePosRelativeToViewportNdAreaY);
        mousePosition.X -= SmoothScrollingOffsetForRasterImageInNdArea.Left;
        mousePosition.Y -= SmoothScrollingOffsetForRasterImageInNdArea.Top;

        // The hit test gets no negative coordinates when the pointer is above or left of the
        // scrolled image.
        if (mousePosition.X < 0)
        {
            mousePosition.X = 0;
        }

        if (mousePosition.Y < 0)
        {
            mousePosition.Y = 0;
        }

        var (cellRect, _, columnIndex, rowIndex) = RasterImage.GetNdAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);
        var (lineNo, columnNo, shapeKey, stateX, stateY) = RasterImage.GetNdAreaStateInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);

        if (cellRect == Rect.Empty)
        {
            CurrentMousePositionRowIndexTop = -10;
            CurrentMousePositionRowIndexBottom = -10;
            ToolTipText = "Invalid NdArea position";
            MouseHoverCellRectNdArea = default(Rect);
            return;
        }

        cellRect.Location = PointExtension.Addition(
            cellRect.Location,
            new Point(SmoothScrollingOffsetForRasterImageInNdArea.Left, SmoothScrollingOffsetForRasterImageInNdArea.Top));

        CurrentMousePositionRowIndexTop = cellRect.Location.Y;
        CurrentMousePositionRowIndexBottom = cellRect.Location.Y + cellRect.Height;
        CurrentMousePositionSingleShapeKey = shapeKey;
        CurrentMousePositionInFormStateCoordinatesX_Validated = stateX;
        CurrentMousePositionInFormStateCoordinatesY_Validated = stateY;
        CurrentMousePositionInVirtualRowColumnIndex_NotValidated = new Position<int>(columnIndex, rowIndex);
        CurrentMousePositionInStateRowColumnIndex_NotValidated = new Position<int>(columnNo, lineNo);

        FindClosestNeighborOfCurrentMousePosition(currentMousePositionRelativeToViewport, cellRect, columnIndex, rowIndex);

        ToolTipText = $">{CurrentMousePositionInStateColumnIndex_NotValidated} ^{CurrentMousePositionInStateRowIndex_Validated}";
        MouseHoverCellRectNdArea = cellRect;
    }

    /// <summary>
    /// Updates the current mouse position properties when the mouse is over the CdArea, where only
    /// the row follows the mouse; the column of the virtual position is kept from the last move.
    /// </summary>
    public virtual void UpdateCurrentMousePositionPropertiesInCdArea(Point currentMousePosition)
    {
        if (RasterImage == null)
        {
            return;
        }

        var mousePosition = currentMousePosition;
        mousePosition.Y -= SmoothScrollingOffsetForRasterImageInNdArea.Top;

        var (cellRect, kind, rowIndex, shapeInfoBase) = RasterImage.GetCdAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);
        var (lineNo, shapeKey, stateY) = RasterImage.GetCdAreaStateInfoAtMousePosition((int)mousePosition.Y);

        if (cellRect == Rect.Empty)
        {
            CurrentMousePositionRowIndexTop = -10;
            CurrentMousePositionRowIndexBottom = -10;
            MouseHoverCellRectCdArea = default(Rect);
            ToolTipText = "Invalid CdArea position";
            return;
        }

        // Back into scrolled view coordinates, with the 1-pixel shift to the left of the Cd cells.
        cellRect.Location = PointExtension.Addition(cellRect.Location, new Point(-1, SmoothScrollingOffsetForRasterImageInNdArea.Top));

        CurrentMousePositionRowIndexTop = cellRect.Location.Y;
        CurrentMousePositionRowIndexBottom = cellRect.Location.Y + cellRect.Height;
        CurrentMousePositionSingleShapeKey = shapeKey;
        CurrentMousePositionInFormStateCoordinatesY_Validated = stateY;
        CurrentMousePositionInVirtualRowColumnIndex_NotValidated = new Position<int>(CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X, rowIndex);
        CurrentMousePositionInStateRowColumnIndex_NotValidated = new Position<int>(CurrentMousePositionInStateRowColumnIndex_NotValidated.X, lineNo);

        // -1 as the column: this bar area has no column.
        FindClosestNeighborOfCurrentMousePosition(currentMousePosition, cellRect, -1, rowIndex);

        CurrentRasterImageControlDataKindUnderMouse = kind;
        CurrentMouseControlDataInfoBase = shapeInfoBase;
        ToolTipText = $">{CurrentMousePositionInStateColumnIndex_NotValidated} ^{CurrentMousePositionInStateRowIndex_Validated}";
        MouseHoverCellRectCdArea = cellRect;
    }

    /// <summary>
    /// Updates the current mouse position properties when the mouse is over the NdBarArea, where
    /// only the column follows the mouse; the row of the virtual position is kept.
    /// </summary>
    public virtual void UpdateCurrentMousePositionPropertiesInNdBarArea(Point currentMousePositionRelativeToViewport)
    {
        if (RasterImage == null)
        {
            return;
        }

        var mousePosition = currentMousePositionRelativeToViewport;
        mousePosition.X -= SmoothScrollingOffsetForRasterImageInNdArea.Left;

        var (cellRect, kind, columnIndex) = RasterImage.GetNdBarAreaInfoAtMousePosition((int)mousePosition.X, (int)mousePosition.Y);
        var lineNo = RasterImage.GetNdBarAreaStateInfoAtMousePosition((int)mousePosition.X);

        if (cellRect == Rect.Empty)
        {
            CurrentMousePositionRowIndexTop = -10;
            CurrentMousePositionRowIndexBottom = -10;
            ToolTipText = "Invalid NdBarArea position";
            return;
        }

        CurrentMouseColumnDataKind = kind;
        cellRect.Location = PointExtension.Addition(cellRect.Location, new Point(SmoothScrollingOffsetForRasterImageInNdArea.Left, 0));

        CurrentMousePositionInVirtualRowColumnIndex_NotValidated = new Position<int>(columnIndex, CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y);

        // No control data kind lies under this bar (the Kw views report a design filter area kind,
        // which the control data kinds of this version do not hold).
        CurrentRasterImageControlDataKindUnderMouse = null;
        CurrentMousePositionInStateRowColumnIndex_NotValidated = new Position<int>(lineNo, CurrentMousePositionInStateRowColumnIndex_NotValidated.Y);

        // -1 as the row: this bar area has no row.
        FindClosestNeighborOfCurrentMousePosition(currentMousePositionRelativeToViewport, cellRect, columnIndex, -1);

        ToolTipText = $">{CurrentMousePositionInStateColumnIndex_NotValidated} ^{CurrentMousePositionInStateRowIndex_Validated}";
        MouseHoverCellRectNdBarArea = cellRect;
    }

    /// <summary>
    /// Hands the view's state and filter to the active Nd, Cd and NdBar area drawings of the global
    /// status. The state comes from the filter, else the raster image, else the drawing working
    /// state. With <paramref name="setFilterOnlyIfStateIsEqual" /> the filter is passed on only
    /// where the areas already show this state with another filter, and the state is left as is.
    /// </summary>
    public virtual void SetGlobalStatusCurrentActiveDrawingStateAndFilter(IStateFilter? stateFilter, bool setFilterOnlyIfStateIsEqual = false)
    {
        IStateDataBase? stateData = stateFilter?.StateData;
        if (stateData == null && RasterImage != null)
        {
            stateData = RasterImage.State;
        }

        stateData ??= DrawingWorkingState;

        if (setFilterOnlyIfStateIsEqual)
        {
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData == stateData &&
                GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter != stateFilter)
            {
                GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter = stateFilter;
                GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentStateFilter = stateFilter;
                GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentStateFilter = stateFilter;
            }

            return;
        }

        GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData = stateData;
        GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentActiveStateData = stateData;
        GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData = stateData;

        GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter = stateFilter;
        GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentStateFilter = stateFilter;
        GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentStateFilter = stateFilter;
    }

    /// <summary>
    /// Renews the properties of the active drawing tool that depend on the view, after a change of
    /// the drawing attributes, the tool or its working mode. The plain raster views have none; the
    /// Kw views add the Kw layer properties of the drawing element.
    /// </summary>
    public virtual void UpdateViewDependentPropertiesOfDrawingTool()
    {
    }

    /// <summary>
    /// Creates the cursor echo of the view once; the Ca, Ma and Kw views create their own kinds.
    /// </summary>
    protected virtual void CreateCursorEchoViewModel()
    {
        if (CursorEchoViewModel == null)
        {
            CursorEchoViewModel = new CursorEchoViewModel(this);
        }
    }

    /// <summary>
    /// Creates the view's management of the external drawing components (the drawing business
    /// view models of the global status) and lets the cursor echo follow them.
    /// </summary>
    protected virtual void CreateDrawingBusinessRespondingViewModel()
    {
        ExternalDrawingComponentsManagementViewModel = new ExternalDrawingComponentsManagementViewModel(this);
        ExternalDrawingComponentsManagementViewModel.Init();
        CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
    }

    /// <summary>
    /// Creates the evidence messages of the view, hosted by the given raster view.
    /// </summary>
    protected virtual void CreateEvidenceMessageViewModel(RasterViewViewModel rasterViewViewModel)
    {
        EvidenceMessagesViewModel = new EvidenceMessagesViewModel(rasterViewViewModel);
    }

    /// <summary>
    /// Whether removing a selection also determines the control data to the design row (need16Up);
    /// only the module view does.
    /// </summary>
    protected virtual bool GetDetermineControlDataToDesignRow()
    {
        return false;
    }

    /// <summary>
    /// The rows the selection commands work on: those of the raster image's filter, else every row
    /// of the state (as the clearing of the selection does).
    /// </summary>
    private IReadOnlyList<IRowData> RowsOfExecutionArea => RasterImage?.Filter?.GetFilteredRows() ?? StateData.Rows;

    /// <summary>Selects every row of the execution area, in the view's transaction group.</summary>
    public void SelectAll()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().SelectAll(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Clears the selection of the execution area.</summary>
    public void DeselectAll()
    {
        ClearStateDataSelectionInExecutionArea();
    }

    /// <summary>Inverts the selection of the execution area.</summary>
    public void InvertSelection()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().InvertSelection(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Extends the selection to whole rows.</summary>
    public void ExtendSelectionToRow()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().ExtendSelectionToRowSelection(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Extends the selection to whole columns.</summary>
    public void ExtendSelectionToColumn()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().ExtendSelectionToColumnSelection(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Selects the whole of every module the selection touches.</summary>
    public void SelectPartlySelectedModules()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().SelectPartlySelectedModules(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Deselects every module the selection touches only in part.</summary>
    public void DeselectPartlySelectedModules()
    {
        DependencyInjectionFactory.GetInstance<IStateSelection>().DeselectPartlySelectedModules(RowsOfExecutionArea, true, TransactionGroupId);
    }

    /// <summary>Protects the selected needles of the state (allowed where CanProtectSelection).</summary>
    public void ProtectSelection()
    {
        DependencyInjectionFactory.GetInstance<IProtectionFlagHandler>().ProtectSelection(StateData);
        UpdateHasStateProtectedRanges();
    }

    /// <summary>Removes the protection of the selected needles.</summary>
    public void RemoveProtectionAtSelection()
    {
        DependencyInjectionFactory.GetInstance<IProtectionFlagHandler>().UnprotectSelection(StateData);
        UpdateHasStateProtectedRanges();
    }

    /// <summary>Removes every protection of the pattern state.</summary>
    public void RemoveProtectionAtPattern()
    {
        DependencyInjectionFactory.GetInstance<IProtectionFlagHandler>().UnprotectAll(StateData);
        UpdateHasStateProtectedRanges();
    }

    /// <summary>
    /// The state position under the mouse (column index and row id) for the views synchronised
    /// with this one; false, with zero outputs, when the mouse is not over the nd area of a state.
    /// </summary>
    public virtual bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
    {
        if (StateData != null && IsMouseOverNdArea)
        {
            var position = CurrentMousePositionInStateRowColumnIndex_Validated;
            var row = StateData.GetRowByIndex(position.Y);
            if (row != null)
            {
                columnIndex = position.X;
                rowId = row.RowId;
                return true;
            }
        }

        columnIndex = 0;
        rowId = 0u;
        return false;
    }
}
