/*
 * Keeps the open document windows pointing at the same knitting position as the mouse. After each
 * mouse move, GetActiveViewCoordinates finds the needle and row under the mouse in the active
 * view, or in the first other state view that reports one. It caches them in currentStatePosition
 * and, only when they change, clears every crosshair and pushes the new position to all views.
 * ViewPositionSynchronization translates that position into the related design, expanded, technic,
 * recolor-slim, partly expanded, module and color arrangement states, using
 * NeedlePositionStateTransformer and per-needle offset data. CenterViewsToCurrentPosition reuses
 * the cached position, so it does nothing until a mouse move has stored one.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.Service;

/// <summary>
/// Stateful helper for one main window; the only state it keeps between calls is the last
/// synchronized position.
/// </summary>
public class ViewPositionSynchronizationService
{
    /// <summary>
    /// Source of the open document windows, the view manager and the pattern and module collections
    /// that every lookup in this class goes through.
    /// </summary>
    private readonly ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel;

    /// <summary>
    /// Last position pushed to the views: the window it came from, its state data, the needle index
    /// in that state and the row's unique id (not its index); null until the first mouse move
    /// resolves a position.
    /// </summary>
    private (IDocumentWindowStateDataViewModelBase documentWindowViewModel, IStateDataBase stateDataBase, int
        needlePosition, uint rowId)? currentStatePosition;

    public ViewPositionSynchronizationService(ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel)
    {
        this.mainWindowViewModel = mainWindowViewModel;
        this.currentStatePosition = null;
    }

    /// <summary>
    /// Called on every mouse move; redraws crosshairs only when the resolved position differs from
    /// the cached one.
    /// </summary>
    internal void UpdateAfterMouseMove()
    {
        (IDocumentWindowStateDataViewModelBase documentWindowViewModel, IStateDataBase stateDataBase, int
            needlePosition, uint rowId)? activeViewCoordinates = this.GetActiveViewCoordinates();
        
        // No resolvable position removes all crosshairs but leaves currentStatePosition as it was,
        // so CenterViewsToCurrentPosition still centers on the last known position.
        if (activeViewCoordinates == null)
        {
            this.ResetViewsCrossHairCursor();
            return;
        }

        // Nullable tuple comparison is member by member, with the interface members compared by
        // reference, so moving within the same cell of the same view causes no redraw.
        if (activeViewCoordinates != this.currentStatePosition)
        {
            this.currentStatePosition = activeViewCoordinates;
            this.SetStatePositionToAllViews();
        }
    }

    /// <summary>
    /// Centers every view other than the source on the cached position, using the same translation
    /// rules as the crosshair mode.
    /// </summary>
    internal void CenterViewsToCurrentPosition()
    {
        this.ViewPositionSynchronization(ViewPositionSynchronizationMode.CenterViews);
    }

    /// <summary>
    /// Only drawing-view windows carry a sync crosshair; windows without a drawing view model are
    /// skipped through the null-conditional call.
    /// </summary>
    private void ResetViewsCrossHairCursor()
    {
        foreach (ViewModel.DocumentWindowViewModelBase documentWindowViewModel in this.mainWindowViewModel
                     .GetOpenDocumentWindowViewModels())
        {
            if (documentWindowViewModel is DocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModel)
            {
                documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.ResetViewSyncCrossHairCursor();
            }
        }
    }

    /// <summary>
    /// Clearing first ensures that views which receive no new position in this pass, for example
    /// because a translation fails, do not keep a stale crosshair.
    /// </summary>
    private void SetStatePositionToAllViews()
    {
        this.ResetViewsCrossHairCursor();
        if (this.currentStatePosition.HasValue)
        {
            this.ViewPositionSynchronization(ViewPositionSynchronizationMode.CrossHair);
        }
    }

    /// <summary>
    /// Returns null in single-document mode, when the active view is not a state data view, or when
    /// no open state view reports a mouse-over position.
    /// </summary>
    private (IDocumentWindowStateDataViewModelBase documentWindowViewModel, IStateDataBase stateDataBase, int
        needlePosition, uint rowId)? GetActiveViewCoordinates()
    {
        if (this.mainWindowViewModel.IsSingleDocumentApplication)
        {
            // In single-document mode there are no sibling windows to synchronize.
            return null;
        }

        IDocumentWindowStateDataViewModelBase? activeDocumentViewModel =
            this.mainWindowViewModel.ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase;
        if (activeDocumentViewModel != null)
        {
            bool isAtLeastOneDocumentShowingMouseOver = false;
            int needlePosition;
            uint rowId;
            // If the active window does not have the mouse over it, the first other open state
            // window that does becomes the source, and its needle and row are used instead.
            if (!activeDocumentViewModel.GetMouseOverStatePosition(out needlePosition, out rowId))
            {
                foreach (ViewModel.DocumentWindowViewModelBase documentWindowViewModel in this.mainWindowViewModel
                             .GetOpenDocumentWindowViewModels())
                {
                    if (documentWindowViewModel is IDocumentWindowStateDataViewModelBase stateViewModelBase &&
                        stateViewModelBase != activeDocumentViewModel &&
                        stateViewModelBase.GetMouseOverStatePosition(out needlePosition, out rowId))
                    {
                        // Replacing the active view here makes the window under the mouse the
                        // source, so later steps skip it when centering.
                        activeDocumentViewModel = stateViewModelBase;
                        isAtLeastOneDocumentShowingMouseOver = true;
                        break;
                    }
                }
            }
            else
            {
                isAtLeastOneDocumentShowingMouseOver = true;
            }

            if (!isAtLeastOneDocumentShowingMouseOver)
            {
                return null;
            }

            // The remaining steps work on this state unless it is a recolor-slim state, which is
            // mapped back to the design state of its pattern.
            IStateDataBase stateData = activeDocumentViewModel.StateData;

            // Recolor-slim positions are converted to design coordinates so that the switch in
            // ViewPositionSynchronization can handle them as a design source.
            IRecolorSlimStateData? recolorSlimStateData = stateData as IRecolorSlimStateData;
            if (recolorSlimStateData != null &&
                this.mainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                // The mapping is attempted only when the source is a YC view; other views of a
                // recolor-slim state keep their own coordinates.
                if (activeDocumentViewModel is
                    ViewModel.DocumentWindow.DocumentWindowYcViewViewModel documentWindowYcViewViewModel)
                {
                    // This overload yields the row as an index into the recolor-slim state, which
                    // GetRowByIndex needs; the needle index from the earlier call is still used
                    // for the per-needle arrays below.
                    documentWindowYcViewViewModel.GetMouseOverStatePosition(out int needleIndex, out int rowIndex);

                    // The row's RegionOrSinglePatternKey selects which single pattern the
                    // recolor-slim row belongs to.
                    IRowData? recolorSlimStateRowData = recolorSlimStateData.GetRowByIndex(rowIndex);
                    if (recolorSlimStateRowData != null)
                    {
                        ISinglePatternDataViewModel patternViewModel = this.mainWindowViewModel
                            .PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(
                                recolorSlimStateRowData.RegionOrSinglePatternKey);

                        // The per-needle source-row array gives the unique id of the design row
                        // this recolor-slim needle came from.
                        uint recolorSlimDataCaDataSourceRowId = recolorSlimStateRowData
                            .GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow)
                            .GetAt(needlePosition);

                        IRowData? rowData =
                            patternViewModel.DesignState.GetRowByUid(recolorSlimDataCaDataSourceRowId);
                        // When the design row exists, the row id and needle are replaced by their
                        // design values from the source-needle array; otherwise both keep their
                        // recolor-slim values.
                        if (rowData != null)
                        {
                            rowId = rowData.RowId;
                            needlePosition = recolorSlimStateRowData
                                .GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle)
                                .GetAt(needlePosition);
                        }

                        // From here on the position is treated as one in the design state of that
                        // pattern.
                        stateData = patternViewModel.DesignState;
                    }
                }
            }

            // A non-null state yields the tuple; a null state falls through to the final null.
            if (stateData != null)
            {
                return (activeDocumentViewModel, stateData, needlePosition, rowId);
            }
        }

        return null;
    }

    /// <summary>
    /// Translates the cached position into every related state and applies it in the given mode,
    /// finishing with the views of the source state itself.
    /// </summary>
    private void ViewPositionSynchronization(ViewPositionSynchronizationMode viewPositionSynchronizationMode)
    {
        if (this.currentStatePosition != null)
        {
            IDocumentWindowStateDataViewModelBase? sourceView = this.currentStatePosition.Value.documentWindowViewModel;
            IStateDataBase stateDataBase = this.currentStatePosition.Value.stateDataBase;
            int needlePosition = this.currentStatePosition.Value.needlePosition;
            uint rowId = this.currentStatePosition.Value.rowId;

            // Only single-pattern states have sibling states to translate into; any other state
            // reaches only the final call on its own views.
            if (stateDataBase is ISinglePatternStateDataBase stateData)
            {
                // Determine target positions in other pattern states
                switch (stateData.StateKind)
                {
                    // Design source: update the expanded, technic and recolor-slim states, then
                    // module views and partly expanded views.
                    case StateKind.Design:
                    {
                        // TryTransformPosition takes a row id and returns a row index in the
                        // target state, so each success is followed by GetRowByIndex to get the id
                        // that CenterDocumentStatesToPosition expects.
                        if (stateData.SinglePattern.ExpandedState != null && NeedlePositionStateTransformer
                                .TryTransformPosition(
                                    stateData,
                                    rowId,
                                    (ushort)needlePosition,
                                    stateData.SinglePattern.ExpandedState,
                                    out int rowNumber,
                                    out int expandedNeedlePosition))
                        {
                            // A transformed index with no row behind it leaves that target state
                            // unsynchronized.
                            IRowData? rowData = stateData.SinglePattern.ExpandedState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.ExpandedState,
                                    expandedNeedlePosition,
                                    rowData.RowId);
                            }
                        }

                        // The out value here holds the needle position in the technic state.
                        if (stateData.SinglePattern.TechnicState != null && NeedlePositionStateTransformer
                                .TryTransformPosition(
                                    stateData,
                                    rowId,
                                    (ushort)needlePosition,
                                    stateData.SinglePattern.TechnicState,
                                    out rowNumber, out int designNeedlePosition))
                        {
                            IRowData? rowData = stateData.SinglePattern.TechnicState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.TechnicState,
                                    designNeedlePosition,
                                    rowData.RowId);
                            }
                        }

                        // Recolor-slim targets are YC views, which take a row index directly, so
                        // no row id lookup is needed.
                        if (stateData.SinglePattern.Order.RecolorSlimState != null &&
                            NeedlePositionStateTransformer.TryTransformPosition(
                                stateData,
                                rowId,
                                (ushort)needlePosition,
                                stateData.SinglePattern.Order.RecolorSlimState,
                                out rowNumber,
                                out int colorOrderNeedlePosition))
                        {
                            this.CenterYcViewToPosition(
                                viewPositionSynchronizationMode,
                                sourceView,
                                (uint)rowNumber,
                                colorOrderNeedlePosition);
                        }

                        // Module views are matched through the per-needle knitting element key of
                        // the design row.
                        this.SynchronizeKnittingElement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        // Partly expanded views are translated straight from the design position.
                        this.SynchronizePartlyExpandedState(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        break;
                    }

                    // Expanded source: update the design state first, then derive partly expanded
                    // views from the design result.
                    case StateKind.Expanded:
                    {
                        if (NeedlePositionStateTransformer.TryTransformPosition(
                                stateData,
                                rowId,
                                (ushort)needlePosition,
                                stateData.SinglePattern.DesignState,
                                out int rowNumber, out int expandedNeedlePosition))
                        {
                            IRowData? rowData = stateData.SinglePattern.DesignState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.DesignState,
                                    expandedNeedlePosition,
                                    rowData.RowId);

                                // SynchronizePartlyExpandedState transforms from the state it is
                                // given, so passing the design state and design coordinates avoids
                                // needing an expanded-to-partly-expanded mapping.
                                this.SynchronizePartlyExpandedState(viewPositionSynchronizationMode, sourceView,
                                    stateData.SinglePattern.DesignState,
                                    expandedNeedlePosition, rowData.RowId);
                            }
                        }

                        // The out value here holds the needle position in the technic state.
                        if (stateData.SinglePattern.TechnicState != null && NeedlePositionStateTransformer
                                .TryTransformPosition(
                                    stateData,
                                    rowId,
                                    (ushort)needlePosition,
                                    stateData.SinglePattern.TechnicState,
                                    out rowNumber, out int designNeedlePosition))
                        {
                            IRowData? rowData = stateData.SinglePattern.TechnicState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.TechnicState,
                                    designNeedlePosition,
                                    rowData.RowId);
                            }
                        }

                        // Module and color arrangement views are matched from the expanded row
                        // itself.
                        this.SynchronizeKnittingElement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        // Color arrangement views are synchronized only from expanded and technic
                        // sources.
                        this.SynchronizeColorArrangement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        break;
                    }

                    // Technic source: same pattern as the expanded case, with the expanded state
                    // as the second target.
                    case StateKind.Technic:
                    {
                        if (NeedlePositionStateTransformer.TryTransformPosition(
                                stateData,
                                rowId,
                                (ushort)needlePosition,
                                stateData.SinglePattern.DesignState,
                                out int rowNumber, out int designNeedlePosition))
                        {
                            IRowData? rowData = stateData.SinglePattern.DesignState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.DesignState,
                                    designNeedlePosition,
                                    rowData.RowId);

                                // Partly expanded views again take the design coordinates just
                                // computed.
                                this.SynchronizePartlyExpandedState(viewPositionSynchronizationMode, sourceView,
                                    stateData.SinglePattern.DesignState,
                                    designNeedlePosition, rowData.RowId);
                            }
                        }

                        if (stateData.SinglePattern.ExpandedState != null && NeedlePositionStateTransformer
                                .TryTransformPosition(
                                    stateData,
                                    rowId,
                                    (ushort)needlePosition,
                                    stateData.SinglePattern.ExpandedState,
                                    out rowNumber,
                                    out int expandedNeedlePosition))
                        {
                            IRowData? rowData = stateData.SinglePattern.ExpandedState.GetRowByIndex(rowNumber);
                            if (rowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    stateData.SinglePattern.ExpandedState,
                                    expandedNeedlePosition,
                                    rowData.RowId);
                            }
                        }

                        // The technic row's own per-needle data drives module and color
                        // arrangement matching.
                        this.SynchronizeKnittingElement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        this.SynchronizeColorArrangement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                            needlePosition, rowId);

                        break;
                    }
                }

                // Runs after the switch for every single-pattern state kind, so YC views follow
                // design, expanded and technic sources.
                if (stateData.SinglePattern.Order.RecolorSlimState != null && NeedlePositionStateTransformer
                        .TryTransformPosition(
                            stateData,
                            rowId,
                            (ushort)needlePosition,
                            stateData.SinglePattern.Order.RecolorSlimState,
                            out int recolorStateRowNumber, out int recolorStateNeedleNumber))
                {
                    this.CenterYcViewToPosition(
                        viewPositionSynchronizationMode,
                        sourceView,
                        (uint)recolorStateRowNumber,
                        recolorStateNeedleNumber);
                }
            }


            if (false /* other version: stateDataBase.StateKind == StateKind.Region (no such state kind here) */)
            {
                if (stateDataBase is IExpandedStateData expandedStateData)
                {
                    if (expandedStateData.SinglePattern is { } singlePatternData)
                    {
                        IRowData? baseRowData = null;

                        if (NeedlePositionStateTransformer.TryTransformPosition(stateDataBase, rowId,
                                (ushort)needlePosition,
                                singlePatternData.DesignState, out int designRowNumber, out int designNeedlePosition))
                        {
                            baseRowData = singlePatternData.DesignState.GetRowByIndex(designRowNumber);
                            if (baseRowData != null)
                            {
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    singlePatternData.DesignState,
                                    designNeedlePosition,
                                    baseRowData.RowId);
                            }
                        }

                        if (baseRowData != null)
                        {
                            if (singlePatternData.ExpandedState != null && NeedlePositionStateTransformer
                                    .TryTransformPosition(
                                        singlePatternData.DesignState,
                                        baseRowData.RowId,
                                        (ushort)designNeedlePosition,
                                        singlePatternData.ExpandedState,
                                        out int expandedRowNumber,
                                        out int expandedNeedlePosition))
                            {
                                IRowData? rowData = singlePatternData.ExpandedState.GetRowByIndex(expandedRowNumber);
                                if (rowData != null)
                                {
                                    this.CenterDocumentStatesToPosition(
                                        viewPositionSynchronizationMode,
                                        sourceView,
                                        singlePatternData.ExpandedState,
                                        expandedNeedlePosition,
                                        rowData.RowId);
                                }
                            }

                            if (singlePatternData.TechnicState != null && NeedlePositionStateTransformer
                                    .TryTransformPosition(
                                        singlePatternData.DesignState,
                                        baseRowData.RowId,
                                        (ushort)designNeedlePosition,
                                        singlePatternData.TechnicState,
                                        out int technicRowNumber, out int technicNeedlePosition))
                            {
                                IRowData? rowData = singlePatternData.TechnicState.GetRowByIndex(technicRowNumber);
                                if (rowData != null)
                                {
                                    this.CenterDocumentStatesToPosition(
                                        viewPositionSynchronizationMode,
                                        sourceView,
                                        singlePatternData.TechnicState,
                                        technicNeedlePosition,
                                        rowData.RowId);
                                }
                            }

                            if (singlePatternData.Order.RecolorSlimState != null && NeedlePositionStateTransformer
                                    .TryTransformPosition(
                                        singlePatternData.DesignState,
                                        baseRowData.RowId,
                                        (ushort)designNeedlePosition,
                                        singlePatternData.Order.RecolorSlimState,
                                        out int recolorStateRowNumber, out int recolorStateNeedleNumber))
                            {
                                this.CenterYcViewToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    (uint)recolorStateRowNumber,
                                    recolorStateNeedleNumber);
                            }
                        }
                    }

                    this.SynchronizeKnittingElement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                        needlePosition, rowId);

                    this.SynchronizeColorArrangement(viewPositionSynchronizationMode, sourceView, stateDataBase,
                        needlePosition, rowId);
                }
            }

            // Last step: views showing the source state itself, where
            // CenterDocumentStatesToPosition decides whether the source window is included.
            this.CenterDocumentStatesToPosition(
                viewPositionSynchronizationMode,
                sourceView,
                stateDataBase,
                needlePosition,
                rowId);
        }
    }

    /// <summary>
    /// Applies one position to every view the view manager lists for the given state; the position
    /// must already be in that state's coordinates, with the row given as a unique id.
    /// </summary>
    private void CenterDocumentStatesToPosition(ViewPositionSynchronizationMode viewPositionSynchronizationMode,
        IDocumentWindowStateDataViewModelBase? sourceDocument, IStateDataBase stateDataBase, int targetNeedlePosition,
        uint targetRowId)
    {
        foreach (IDocumentWindowStateDataViewModelBase targetView in this.mainWindowViewModel.ViewManagerService
                     .GetAllViews(stateDataBase))
        {
            switch (viewPositionSynchronizationMode)
            {
                case ViewPositionSynchronizationMode.CenterViews:
                {
                    // Centering skips the source window so the view the user is working in does
                    // not scroll under the mouse.
                    if (sourceDocument != targetView)
                    {
                        targetView.CenterView(targetNeedlePosition, targetRowId);
                    }

                    break;
                }
                case ViewPositionSynchronizationMode.CrossHair:
                {
                    // The crosshair is drawn in the source window only if it is a pattern view;
                    // other source windows are skipped.
                    if ((sourceDocument != targetView) || (targetView is IDocumentWindowPatternViewViewModelBase))
                    {
                        targetView.SyncMousePosition(targetNeedlePosition, targetRowId);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds the open module view whose knitting action key matches the knitting element key at
    /// this needle, converts the needle's X/Y offsets into a module row and needle, and syncs the
    /// views of that module state.
    /// </summary>
    private void SynchronizeKnittingElement(ViewPositionSynchronizationMode viewPositionSynchronizationMode,
        IDocumentWindowStateDataViewModelBase? sourceView,
        IStateDataBase stateData, int needlePosition, uint rowId)
    {
        List<DocumentWindowModuleViewViewModel> openModuleViews = this.mainWindowViewModel
            .GetOpenDocumentWindowViewModels()
            .OfType<DocumentWindowModuleViewViewModel>()
            .ToList();

        // Without open module views, no row data is read.
        if (openModuleViews.Any())
        {
            // rowId is a unique row id, so the lookup uses GetRowByUid rather than an index.
            IRowData? stateRowData = stateData.GetRowByUid(rowId);
            if (stateRowData != null)
            {
                INeedleDataKeKey? keKeyData =
                    stateRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                // The needle must fall inside the row's key array before it is used as an index
                // into it and into the offset arrays.
                if (keKeyData.Length > needlePosition)
                {
                    KeKey16 keKey = keKeyData[needlePosition];
                    foreach (DocumentWindowModuleViewViewModel openModuleView in openModuleViews)
                    {
                        // The flagged key may carry extra bits, so the comparison uses
                        // UnFlaggedKey.
                        if (openModuleView.KnittingActionViewModelBase.KeyOrId.Key.Equals(keKey.UnFlaggedKey))
                        {
                            // The X offset becomes the needle position in the module view.
                            ushort targetNeedlePosition =
                                stateRowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)[
                                    needlePosition];
                            // The Y offset is the row offset inside the module region; how it is
                            // applied depends on the source state kind.
                            ushort targetOffsetY =
                                stateRowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)[
                                    needlePosition];

                            IRowData? moduleRowData = null;

                            // For a design source, the row is located inside the open module's own
                            // state: find the region of the key's region kind, take its first row
                            // and add the Y offset to its visual row number.
                            if (stateData.StateKind == StateKind.Design)
                            {
                                // Get Data from Module Region
                                bool showDesignRows =
                                    openModuleView.VmfRasterViewOptionsBaseViewModel?.VmfKnittingElementFilterOptionViewModel
                                        .ShowDesignRows == true;

                                IModuleStateData moduleStateData = openModuleView.StateData;

                                // No region of that kind, or a region without rows, leaves
                                // moduleRowData null.
                                IModuleRegionData? region =
                                    moduleStateData.Regions.FirstOrDefault(d => d.RegionKind == keKey.ModuleRegionKind);
                                IRowData? baseRow = region != null
                                    ? moduleStateData.Rows.FirstOrDefault(d =>
                                        d.RegionOrSinglePatternKey.Key == region.Key.Key)
                                    : null;
                                if (baseRow != null)
                                {
                                    // Example: a region whose first row has visual number 10 and a
                                    // Y offset of 3 targets visual row 13.
                                    int targetVisualRowNumber = (int)baseRow.VisualRowNumber + (ushort)targetOffsetY;
                                    moduleRowData = moduleStateData.Rows.FirstOrDefault(d =>
                                        d.IsDesignRow == showDesignRows &&
                                        d.VisualRowNumber == targetVisualRowNumber);
                                }
                            }
                            else if (stateData.StateKind == StateKind.Expanded
                                     || stateData.StateKind == StateKind.Technic
                                     || false /* other version: stateData.StateKind == StateKind.Region (no such state kind here) */)
                            {
                                // Get Data from module collection
                                IModuleRegionHost? moduleRegionHost =
                                    this.mainWindowViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel
                                        .ModuleCollection
                                        .GetModuleRegionHost(keKey.UnFlaggedKey);
                                // Returning here ends the whole method, so no further module views
                                // are tried when the key has no module region host.
                                if (moduleRegionHost == null)
                                {
                                    return;
                                }

                                // The regionized module of the key's region kind supplies the
                                // state whose rows are indexed by the Y offset.
                                IRegionizedModuleData? regionizedModuleData =
                                    moduleRegionHost.GetRegionizedModule(keKey.ModuleRegionKind);

                                if (regionizedModuleData != null)
                                {
                                    // For expanded and technic sources, the Y offset is used
                                    // directly as a row index into the regionized module state.
                                    moduleRowData = regionizedModuleData?.StateData
                                        .GetRowByIndex((int)targetOffsetY);
                                }
                            }

                            // The first matching view without a resolvable row stops the search;
                            // later views with the same key are not tried.
                            if (moduleRowData == null)
                            {
                                break;
                            }
                            else
                            {
                                // This state is that of the open module view, so every view
                                // showing it is updated, not just this one.
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    openModuleView.StateData,
                                    targetNeedlePosition,
                                    moduleRowData.RowId);

                                // Only the first module view with a resolvable row is
                                // synchronized.
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Syncs partly expanded views of the same single pattern by transforming the given position
    /// into each view's own expanded state.
    /// </summary>
    private void SynchronizePartlyExpandedState(ViewPositionSynchronizationMode viewPositionSynchronizationMode,
        IDocumentWindowStateDataViewModelBase? sourceView, IStateDataBase stateData, int needlePosition, uint rowId)
    {
        ISinglePatternStateDataBase? singlePatternState = stateData as ISinglePatternStateDataBase;
        if (singlePatternState == null)
        {
            // States without a single pattern have no partly expanded views to match.
            return;
        }

        // Views are kept only if their state belongs to the same single pattern as the source
        // state.
        List<DocumentWindowPartlyExpandedViewViewModel> openPartlyExpandedViews = this.mainWindowViewModel
            .GetOpenDocumentWindowViewModels()
            .OfType<DocumentWindowPartlyExpandedViewViewModel>()
            .Where(vm => vm.StateData.SinglePattern == singlePatternState.SinglePattern)
            .ToList();

        if (openPartlyExpandedViews.Any())
        {
            foreach (DocumentWindowPartlyExpandedViewViewModel openPartlyExpandedView in openPartlyExpandedViews)
            {
                IExpandedStateData partlyExpandedStateData = openPartlyExpandedView.StateData;

                // Each partly expanded view has its own state, so the transform runs once per
                // view.
                if (NeedlePositionStateTransformer.TryTransformPosition(
                        stateData,
                        rowId,
                        (ushort)needlePosition,
                        partlyExpandedStateData,
                        out int rowNumber,
                        out int expandedNeedlePosition))
                {
                    // As elsewhere, the returned row index is turned into a row id before
                    // centering.
                    IRowData? rowData = partlyExpandedStateData.GetRowByIndex(rowNumber);
                    if (rowData != null)
                    {
                        this.CenterDocumentStatesToPosition(
                            viewPositionSynchronizationMode,
                            sourceView,
                            partlyExpandedStateData,
                            expandedNeedlePosition,
                            rowData.RowId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Syncs the color arrangement view whose key matches the CA control data of the source row,
    /// placing the position by the needle's CA X/Y offsets.
    /// </summary>
    private void SynchronizeColorArrangement(ViewPositionSynchronizationMode viewPositionSynchronizationMode,
        IDocumentWindowStateDataViewModelBase? sourceView,
        IStateDataBase stateData, int needlePosition, uint rowId)
    {
        List<DocumentWindowCaViewViewModel> openCaViews = this.mainWindowViewModel
            .GetOpenDocumentWindowViewModels()
            .OfType<DocumentWindowCaViewViewModel>()
            .ToList();

        if (openCaViews.Any())
        {
            // The null-conditional chain leaves caData null when the row id is not found, which
            // skips the rest.
            IRowData? stateRowData = stateData.GetRowByUid(rowId);
            IControlDataCA? caData = stateRowData?.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
            if (caData != null)
            {
                // The CA key is nullable; rows without a key cannot be matched to any view.
                if (caData.Key != null)
                {
                    Key16 keKey = caData.Key.Value;
                    foreach (DocumentWindowCaViewViewModel openCaView in openCaViews)
                    {
                        // Unlike module matching, the CA key is compared as stored, with no flag
                        // removal.
                        if (openCaView.KnittingActionViewModelBase.KeyOrId.Key.Equals(keKey))
                        {
                            // The X offset becomes the needle position in the color arrangement
                            // view.
                            ushort targetNeedlePosition =
                                stateRowData.GetOrDefault<INeedleDataCaOffsetX>(NeedleDataKind.CaOffsetX)[needlePosition];
                            ushort targetOffsetY =
                                stateRowData.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY)[needlePosition];

                            IRowData? caRowData = null;

                            // Only expanded and technic sources resolve a CA row; for other kinds
                            // caRowData stays null and the loop stops.
                            if (stateData.StateKind == StateKind.Expanded
                                || stateData.StateKind == StateKind.Technic
                                || false /* other version: stateData.StateKind == StateKind.Region (no such state kind here) */)
                            {
                                // The Y offset is used directly as a row index in the CA view's
                                // state.
                                caRowData = openCaView.StateData.GetRowByIndex((int)targetOffsetY);
                            }

                            // Both offsets are unsigned, so this check is true only for an X
                            // offset of 0, which skips the sync.
                            if (caRowData == null || targetNeedlePosition <= 0)
                            {
                                break;
                            }
                            else
                            {
                                // As with modules, every view of the matched CA state is updated.
                                this.CenterDocumentStatesToPosition(
                                    viewPositionSynchronizationMode,
                                    sourceView,
                                    openCaView.StateData,
                                    targetNeedlePosition,
                                    caRowData.RowId);

                                // Only the first matching CA view is handled.
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// YC views take a recolor-slim row index rather than a row id, so they bypass
    /// CenterDocumentStatesToPosition and are addressed directly.
    /// </summary>
    private void CenterYcViewToPosition(ViewPositionSynchronizationMode viewPositionSynchronizationMode,
        IDocumentWindowStateDataViewModelBase? sourceDocument, uint recolorSlimStateRowIndex,
        int recolorSlimStateNeedleIndex)
    {
        IEnumerable<ViewModel.DocumentWindow.DocumentWindowYcViewViewModel> documentWindowYcViewViewModels = this
            .mainWindowViewModel
            .GetOpenDocumentWindowViewModels()
            .OfType<ViewModel.DocumentWindow.DocumentWindowYcViewViewModel>();

        foreach (ViewModel.DocumentWindow.DocumentWindowYcViewViewModel documentWindowYcViewViewModel in
                 documentWindowYcViewViewModels)
        {
            // Unlike pattern views in CenterDocumentStatesToPosition, a source YC window never
            // receives its own crosshair.
            if (sourceDocument != documentWindowYcViewViewModel)
            {
                switch (viewPositionSynchronizationMode)
                {
                    case ViewPositionSynchronizationMode.CenterViews:
                    {
                        documentWindowYcViewViewModel.CenterView(recolorSlimStateNeedleIndex,
                            recolorSlimStateRowIndex);
                        break;
                    }
                    case ViewPositionSynchronizationMode.CrossHair:
                    {
                        documentWindowYcViewViewModel.SyncMousePosition(recolorSlimStateNeedleIndex,
                            recolorSlimStateRowIndex);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses whether target views are scrolled to the position or only show a crosshair at it.
    /// </summary>
    private enum ViewPositionSynchronizationMode
    {
        CenterViews,
        CrossHair
    }
}
