using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.ViewModelFactory.Base.State;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.Common.DrawingTools;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// What the visual hosts, the main window and the derived views call on every drawing view: the
/// mouse buttons and moves the hosts pass on (handed to the drawing tools controller), the hot key
/// removal of the selection, cut, the view synchronisation cross-hair, the state dependent needle
/// area bar, the hot key that opens the module under the mouse, the cell under a mouse that stays
/// still while the view scrolls, the warp needle bar's height, going to the selection, the reference
/// mark on a found cell and the control data layout the document window saves.
/// </summary>
public abstract partial class DrawingViewViewModelBase
{
    public virtual void OnMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        DrawingToolsControllerViewModel?.OnMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    public virtual void OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        DrawingToolsControllerViewModel?.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    public virtual void OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        DrawingToolsControllerViewModel?.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    public override void OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
        base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);
        DrawingToolsControllerViewModel?.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);
    }

    public virtual void OnPreviewMouseRightButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        DrawingToolsControllerViewModel?.OnPreviewMouseRightButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    /// <summary>
    /// Removes the selected content (the Kw views remove it their way).
    /// </summary>
    public virtual IReadOnlyList<EvidenceMessage> HandleHotKeyRemoveSelection()
    {
        return OnRemoveSelection();
    }

    /// <summary>
    /// Copies the selection to the clipboard and removes it; nothing is removed when the copy
    /// fails. The read-only views show their message instead.
    /// </summary>
    public virtual void CutSelectionToClipboard()
    {
        if (CopySelectionToClipboard().success)
        {
            HandleHotKeyRemoveSelection();
        }
    }

    /// <summary>
    /// Shows the synchronisation cross-hair on the cell of the given state column and row (the
    /// mouse position of another view); the cell's viewport position is worked out as in
    /// IsNeedlePositionIndexInsideViewport, at the cell's centre. A row or column this view does
    /// not show hides it.
    /// </summary>
    public virtual void SyncMousePosition(int columnIndex, uint rowId)
    {
        var row = StateData?.GetRowByUid(rowId);
        var virtualPosition = row == null || RasterImage == null ? null : RasterImage.GetVirtualPositionByStateIndexes(columnIndex, row.RowIndex);
        if (!virtualPosition.HasValue)
        {
            MouseSyncCrossHairNdAreaCellRect = default(Rect);
            IsMouseSyncCrossHairNdAreaCursorVisible = false;
            return;
        }

        var x = (virtualPosition.Value.X + 0.5) * NdAreaCellSize.Width - HorizontalOffsetNdArea;
        var y = VirtualPanelSizeOfNdExecutionArea.Height - (virtualPosition.Value.Y + 0.5) * NdAreaCellSize.Height - VerticalOffsetNdArea;
        MousePosRelativeToViewportSyncCrossHairNdAreaX = x;
        MousePosRelativeToViewportSyncCrossHairNdAreaY = y;
        SetMouseSyncCrossHairNdAreaCellRect(x, y);
        IsMouseSyncCrossHairNdAreaCursorVisible = true;
    }

    /// <summary>
    /// Hides the synchronisation cross-hair and puts it back to the origin.
    /// </summary>
    public virtual void ResetViewSyncCrossHairCursor()
    {
        MousePosRelativeToViewportSyncCrossHairNdAreaX = 0;
        MousePosRelativeToViewportSyncCrossHairNdAreaY = 0;
        MouseSyncCrossHairNdAreaCellRect = default(Rect);
        IsMouseSyncCrossHairNdAreaCursorVisible = false;
    }

    /// <summary>
    /// Puts the reference mark on the cell of the given state column and row index (a search hit,
    /// the position a view opens at), in place of the last one. The mark keeps the cell's column
    /// and row uids, so UpdateNeedlePinReferenceMarkModel moves it with the stitch; a cell this view
    /// does not show leaves no mark.
    /// </summary>
    public virtual void ShowNeedlePositionReferenceMark(Position<int> needlePosition)
    {
        var column = needlePosition.X >= 0 && needlePosition.X < (StateData?.Columns.Count ?? 0) ? StateData.Columns[needlePosition.X] : null;
        var row = needlePosition.Y >= 0 && needlePosition.Y < (StateData?.Rows.Count ?? 0) ? StateData.Rows[needlePosition.Y] : null;
        Position<int>? virtualPosition = column == null || row == null ? null : RasterImage?.GetVirtualPositionByStateIndexes(column.ColumnIndex, row.RowIndex);
        if (!virtualPosition.HasValue)
        {
            NeedlePinReferenceMarkModel = null;
            return;
        }

        CreateNeedlePinReferenceMarkModel(virtualPosition.ToPoint(), new Position<uint>(column.ColumnId, row.RowId));
    }

    /// <summary>
    /// Writes the control data header layout the view shows into its options, where the view
    /// reads it back when it is created (CdHeaderManagementViewModel.InitLayout).
    /// </summary>
    public void SetOptionViewModelLayout()
    {
        if (VmfRasterViewOptionsBaseViewModel != null && CdHeaderManagementViewModel != null)
        {
            VmfRasterViewOptionsBaseViewModel.ControlDataLayout = CdHeaderManagementViewModel.GetCurrentLayoutString();
        }
    }

    /// <summary>
    /// Sets up the needle area bar for a new state; the drawing views keep what InitRasterImage
    /// set, the pattern element views show no column data.
    /// </summary>
    protected virtual void InitStateDependentRasterImageNeedleAreaBar(IRasterImage rasterImage, IStateDataBase stateDataBase)
    {
    }

    /// <summary>
    /// Scrolls the view to the selection: the lowest row with a selected needle (or a selected
    /// row), at its first selected needle, else at the first selected column.
    /// </summary>
    public void GoToSelection()
    {
        var stateData = StateData;
        if (stateData == null)
        {
            return;
        }

        var selectedColumn = stateData.Columns.ToList().FindIndex(column => column.IsColumnSelected);
        foreach (var row in stateData.Rows)
        {
            var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
            var selectedNeedle = Enumerable.Range(0, stateData.NrOfNeedles)
                .FirstOrDefault(index => (selection[index] & SelectionKind.Selection) == SelectionKind.Selection, -1);
            if (selectedNeedle >= 0 || row.IsRowSelected || selectedColumn >= 0)
            {
                ScrollToNeedlePositionIndex(new Position<int>(selectedNeedle >= 0 ? selectedNeedle : System.Math.Max(selectedColumn, 0), row.RowIndex));
                return;
            }
        }
    }

    /// <summary>
    /// The jacquard table item of the jacquard key at the state position (read as
    /// GetJacquardItemAtPosition reads it), or null when the position holds none.
    /// </summary>
    protected ITableItemJacquardViewModel GetJacquardToSelect(Position<int> positionInStateCoordinates)
    {
        var jacquardItem = StateData == null ? null : GetJacquardItemAtPosition(StateData, positionInStateCoordinates);
        return jacquardItem == null ? null : PatternProjectDataViewModel.TableJacquardViewModel.Items.FirstOrDefault(item => item.Key.Equals(jacquardItem.Key));
    }

    /// <summary>
    /// Shows the warp needle rear bar one row of cells high at the view's zoom.
    /// </summary>
    protected internal void FitWarpRearBarHeight()
    {
        if (RasterImage != null)
        {
            RasterImage.RearBars.WarpRotation.Height = (int)ZoomValue;
        }
    }

    /// <summary>
    /// Works out the cell under the mouse again when the needle area has scrolled under a mouse
    /// that stays still.
    /// </summary>
    protected void SyncLastMousePosition()
    {
        if (IsMouseOverNdArea)
        {
            UpdateCurrentMousePositionPropertiesInNdArea(new Point(MousePosRelativeToViewportNdAreaX, MousePosRelativeToViewportNdAreaY), true);
        }
    }

    /// <summary>
    /// Entering or leaving the needle area updates the cursor echoes as the control data area does
    /// (visibility, the needle area brush, the raster image echo); entering shows the global status
    /// item of the control data header.
    /// </summary>
    protected virtual void UpdateMouseOverNdAreaHasChangedDependentProperties(bool isMouseOverNdArea)
    {
        CursorEchoViewModel?.UpdateCursorEchosVisibility();
        CursorEchoViewModel?.UpdateNdAreaFillBrush();
        CursorEchoViewModel?.UpdateRasterImageCursorEcho();
        if (isMouseOverNdArea)
        {
            CdHeaderManagementViewModel?.SetGlobalStatusItemVisible();
        }
    }

    /// <summary>
    /// The open module hot key: opens the module under the mouse for editing, as the open module
    /// command does for the actioned position; false when there is none or it may not be opened.
    /// </summary>
    protected virtual bool HandleOpenModuleForEditing()
    {
        if (VisualWorkingState == null)
        {
            return false;
        }

        var (keKey, posX, posY) = GetKnittingElementNeedleDataAtPosition(VisualWorkingState, CurrentMousePositionInStateRowColumnIndex_Validated);
        return OpenLocalModuleForEditing(keKey, posY, posX);
    }

    /// <summary>
    /// The colour pick: the front colour key of the needle at the position in a row of the view's
    /// working state (the row the pick service reads from VisualWorkingState).
    /// </summary>
    internal Key16 PickViewDependentColorKeyFront(IRowData row, Position<int> position)
    {
        return row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetAt(position.X);
    }

    /// <summary>
    /// The transaction a drawing tool's apply is recorded under: the view's state data modified id,
    /// which each view sets for its own data (colour and module arrangement, pattern element views)
    /// and nothing else reads; no tool names an id of its own.
    /// </summary>
    internal TransactionId GetTransactionIdForDrawing(DrawingToolBase drawingTool)
    {
        return transactionIdStateDataModified;
    }

    /// <summary>
    /// Zoom and scale changes move what hangs on the active drawings: their graspers and hit point
    /// bounding rectangles (the external drawing components' update of them).
    /// </summary>
    public void UpdateIDrawingDependentElements()
    {
        ExternalDrawingComponentsManagementViewModel?.UpdateIDrawingNdAreaDependentBoundingRectAndGraspers();
    }

    /// <summary>
    /// A pattern element is made from a selection in a design state or a pattern element state
    /// (the pattern element view offers the command too); false without a selection.
    /// </summary>
    private static bool CheckForDesignStateSelectionToAllowPatternElementCreation(IStateBaseViewModel stateBaseViewModel)
    {
        IStateDataBase state = stateBaseViewModel?.State;
        return state != null && state.IsSelected && state.StateKind is StateKind.Design or StateKind.DesignFilter or StateKind.RecolorDesign or StateKind.PatternElement;
    }

    /// <summary>
    /// Asks for the name of a pattern element made from the selection, as the colour and module
    /// arrangement creations ask for theirs; the caller reads the name and the exit state.
    /// </summary>
    private IChangeNameBeforeCreationDialog ChangeNameBeforeCreationDialog(out string newName, out DialogExitState dialogExitState)
    {
        var dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
        dialog.DialogHeader = Translation["CreatePatternElementFromSelectionCommand_Header"].ToString();
        dialog.Topmost = true;
        dialog.DoModal(null, true);
        newName = dialog.NameForCreation;
        dialogExitState = dialog.ExitState;
        return dialog;
    }

    /// <summary>
    /// Writes a module arrangement made from the selection into the MA control data of the rows
    /// that hold the selection and shows the MA column, as a colour arrangement is applied
    /// (ApplyCaToControlColumns); the caller's transaction holds the writes.
    /// </summary>
    private void ApplyKAtoControlColumns(IModuleArrangementData moduleArrangement)
    {
        var rows = RasterImage?.Filter?.GetFilteredRows() ?? StateData.Rows;
        foreach (var row in rows.Where(row => row.IsRowSelected || row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection)).ToList())
        {
            var ma = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA).GetWriteable();
            ma.SetKey(moduleArrangement.Key);
            row.Set(ControlDataKind.MA, ma);
        }

        var maItemViewModel = CdHeaderManagementViewModel.CdHeaderItemViewModels.FirstOrDefault(d => d.RasterImageControlDataKind == RasterImageControlDataKind.MA);
        if (maItemViewModel != null)
        {
            maItemViewModel.IsVisible = true;
        }
    }

    /// <summary>
    /// The external drawing components rebound to a new active needle area drawing: the drawing
    /// tools controller (and its repetition mode) hears of it.
    /// </summary>
    public void GlobalStatusNdAreaDrawing_HasChanged()
    {
        DrawingToolsControllerViewModel?.GlobalStatusNdAreaDrawing_HasChanged();
    }
}
