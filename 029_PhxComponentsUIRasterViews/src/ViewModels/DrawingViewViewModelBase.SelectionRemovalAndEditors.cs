/*
 * Deletes the selected rows and columns of the drawing state, opens editors for color
 * arrangements, modules, module arrangements and pattern elements, and keeps the cursor echo,
 * tooltips, status visualizer and transaction subscriptions in step with the current state. Both
 * removal commands gather the filtered or full rows and columns and test for a selection. If one
 * is found, they pass the work to an IStateSelection taken from dependency injection and return
 * its error messages as evidence. If GetSelectionInfos reports a row or column selection but no
 * entry is selected, they open the selection delete dialog instead. A state switch runs a preview
 * step, which clears evidence and unsubscribes from transaction events, and then a change step,
 * which rebuilds the state-dependent view models and subscribes again. The position helpers at the
 * end read per-needle data at a row and column index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Structure;
using Phx.Components.Data.PatternData.Structure.Shapes;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.BindingGroup;
using Phx.Components.Native.Events;
using Phx.Components.Native.PropertyChanges.NativeArgument;
using Phx.Components.Shared;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.ZoomCanvas;
using Phx.Components.UI.Common.Diagnostics;
using Phx.Components.UI.Common.Metadata;
using Phx.Components.UI.Common.Metadata.Rasterform;
using Phx.Components.UI.Common.UIEventHandling;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement.BindingMethods;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement.State;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.UI.UserControls.GlobalStatusVisualizer;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.DataBinding;
using Phx.Components.ViewModelFactory.IdMap;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Extensions.UI;
using Phx.Shared.PatternOperation.Common.Sum48;
using Phx.Shared.PropertyChanges.Writers;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// ViewModel class DrawingViewViewModelBase
    /// </summary>
    public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
    {
        #region Explicitly provided called methods, events and/or eventhandler

        /// <remarks>
        /// XAML usage.
        /// </remarks>
        [ViewModelCommandMethod]
        protected IReadOnlyList<EvidenceMessage> OnRemoveSelection()
        {
            // Evidence starts as an empty list, so every early return gives the caller an empty
            // list and never null.
            var evidence = new List<EvidenceMessage>();
            var rasterImage = RasterImage;
            if (rasterImage == null) {
                return evidence;
            }

            // Expanded state data is handled as read-only: the user gets a translated error
            // message and nothing is removed.
            if (StateData is IExpandedStateData) {
                var localTranslation = TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"];
                ErrorMessage = localTranslation.ToString();
                return evidence;           
            }
            // With a filter, only the filtered rows and columns are checked. Without one, all rows
            // and columns of StateData are copied into arrays.
            var par = RasterImage?.Filter?.GetFilteredRowsAndColumns();
            var (rows, columns) = par ?? (StateData.Rows.ToArray(), StateData.Columns.ToArray());

            // GetSelectionInfos supplies the hooked rows and a per-column flag list. Together with
            // the rows' and columns' own selection flags, these give the four checks that decide
            // whether there is content to remove.
            var (hasRowSelection, hasColumnSelection, selectedHookedRows, selectedColumns) = GetSelectionInfos(rows, columns);
            var isForwardSelectedInRow = rows.Any(d => d.IsRowSelected);
            var isForwardSelectedInCol = columns.Any(d => d.IsColumnSelected);
            var isHookedSelectedInRow = selectedHookedRows.Any();
            var isHookedSelectedInCol = selectedColumns.Any(d => d);

            // The racking display setting and the 16-up control data flag are read once, so both
            // removal branches below get the same values.
            var showRacking = GetShowRacking();
            var need16Up = GetDetermineControlDataToDesignRow();
            if (isForwardSelectedInRow || isForwardSelectedInCol || isHookedSelectedInRow || isHookedSelectedInCol)
            {
                bool removeIsSuccessfully;
                var stateSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();
                // When a filter is active, the filter itself goes to the removal call. Otherwise
                // the row array is passed with two positional flags whose meaning is set by
                // IStateSelection.
                if (rasterImage.Filter != null)
                {
                    removeIsSuccessfully = stateSelection.RemoveSelectedContent(rasterImage.Filter, true, TransactionGroupId,
                         rangeKind: RemoveSelectionRangeKind.All,
                        considerRacking: showRacking, doDetermineControlDataToDesignRow: need16Up);
                }
                else
                {
                    removeIsSuccessfully = stateSelection.RemoveSelectedContent(rows, true, TransactionGroupId,
                        false, true, considerRacking: showRacking,
                        rangeKind: RemoveSelectionRangeKind.All, doDetermineControlDataToDesignRow: need16Up);
                }

                // A false result is reported with the racking-region error message, and the
                // evidence from the selection service is still collected afterwards.
                if (!removeIsSuccessfully)
                {
                    var localTranslation = TranslationManager.Translation["SymbolView_ErrorPopupMessage_TextRemovingNeedlesInRackingRegion"];
                    ErrorMessage = localTranslation.ToString();
                }
                // The empty list is replaced by a list built from the selection service's error
                // messages.
                evidence = stateSelection.ErrorMessages.ToList();
            }
            else if (hasRowSelection || hasColumnSelection)
            {
                // Reached only when all four checks above are false but GetSelectionInfos still
                // reports a row or column selection, so the dialog handles the deletion instead.
                var selectionDeleteDialogService = this.ApplicationService.DialogContainerService.SelectionDeleteDialogService;                
                selectionDeleteDialogService.OpenDialog();
            }
            return evidence;
        }

        /// <remarks>
        /// XAML usage.
        /// </remarks>
        [ViewModelCommandMethod]
        protected IReadOnlyList<EvidenceMessage> OnRemoveSelectionKw()
        {
            var evidence = new List<EvidenceMessage>();
            var rasterImage = RasterImage;
            if (rasterImage == null) {
                return evidence;
            }

            // The Kw variant refuses when the state size cannot change; the message key names the
            // folded-in and collapsed cases.
            if (!CanChangeStateSizeKw())
            {
                var localTranslation = Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"];
                ErrorMessage = localTranslation.ToString();
                return evidence;
            }

            var par = RasterImage?.Filter?.GetFilteredRowsAndColumns();
            var (rows, columns) = par ?? (StateData.Rows.ToArray(), StateData.Columns.ToArray());

            var (hasRowSelection, hasColumnSelection, selectedHookedRows, selectedColumns) =
                GetSelectionInfos(rows, columns);
            var isForwardSelectedInRow = rows.Any(d => d.IsRowSelected);
            var isForwardSelectedInCol = columns.Any(d => d.IsColumnSelected);
            var isHookedSelectedInRow = selectedHookedRows.Any();
            var isHookedSelectedInCol = selectedColumns.Any(d => d);

            if (isForwardSelectedInRow || isForwardSelectedInCol || isHookedSelectedInRow || isHookedSelectedInCol) {

                // Column selections must cover complete Kw needle pairs. If they don't, the
                // selection is extended where possible and the user is told whether it was. The
                // method then returns without removing anything, so a second call is needed to
                // delete the now complete pairs.
                if (isForwardSelectedInCol) {
                    if (!StateDataBusinessHelper.CheckSelectionForCompleteKwNeedlePairs(this)) {

                        if (StateDataBusinessHelper.ExtendColumnSelectionsForKwNeedlePairs(this)) {
                            var localTranslation = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"];
                            ErrorMessage = localTranslation.ToString();
                        } else {
                            var localTranslation = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_CannotExtendSelection"];
                            ErrorMessage = localTranslation.ToString();
                        }
                        return evidence;
                    }

                    // On that second call, only the "selection was extended" message left by the
                    // first call is cleared; any other error message stays.
                    if (ErrorMessage.Equals(Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString())) {
                        ClearErrorMessage();
                    }
                }
                // Here racking and 16-up determination are always off, and the boolean result is
                // not read, so only the collected evidence reports problems.
                var stateSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();
                if (rasterImage.Filter != null) {
                    stateSelection.RemoveSelectedContent(rasterImage.Filter, true, TransactionGroupId,
                        rangeKind: RemoveSelectionRangeKind.All,
                        considerRacking: false, doDetermineControlDataToDesignRow: false);
                } else {
                    stateSelection.RemoveSelectedContent(rows, true, TransactionGroupId,
                        false, true, considerRacking: false, rangeKind: RemoveSelectionRangeKind.All, doDetermineControlDataToDesignRow: false);
                }

                evidence = stateSelection.ErrorMessages.ToList();
            }
            else if (hasRowSelection || hasColumnSelection) {
                var selectionDeleteDialogService = this.ApplicationService.DialogContainerService.SelectionDeleteDialogService;
                selectionDeleteDialogService.OpenDialog();
            }

            return evidence;
        }


        protected void OpenCaEditor(IColorArrangementData colorArrangementData)
        {
            // A null arrangement does nothing.
            if (colorArrangementData == null)
            {
                return;
            }

            // The view for the arrangement key is opened first and its tool window shown
            // afterwards. The two OpenKeEditor overloads follow the same pattern.
            ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(this.PatternProjectData, colorArrangementData.Key);
            ApplicationService.ToolWindowManagerService.ToolWindowCaViewModel.Show();
        }

        protected void OpenKeEditor(IModuleData moduleData)
        {
            // Modules are opened by their unflagged key and take the current zoom value.
            ApplicationService.ModuleService.OpenViewForModule(this.PatternProjectData, moduleData.Key.UnFlaggedKey, ZoomValue);
            ApplicationService.ToolWindowManagerService.ToolWindowKnittingElementViewModel.Show();
        }

        protected void OpenKeEditor(IModuleArrangementData moduleArrangementData)
        {
            ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(this.PatternProjectData, moduleArrangementData.Key);
            ApplicationService.ToolWindowManagerService.ToolWindowMaViewModel.Show();
        }

        protected void OpenPatternElement(IPatternElementData patternElement)
        {
            // If there is no local view model for the element, or the copy below cannot be
            // created, the method returns without opening anything.
            var patternElementLocalViewModel = this.PatternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementLocalViewModel(patternElement);
            if (patternElementLocalViewModel == null) {
                return;
            }

            // The view works on a copy taken from the edit-mode collection, and the copy's change
            // tracking is reset, so the view starts with no pending changes on that state.
            var patternElementCopy = this.PatternProjectData.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(patternElement);
            if (patternElementCopy == null) {
                return;
            }

            patternElementCopy.StateData.ResetChanges();
            OpenViewParameterBase openViewParameter;
            if (false /* patternElementLocalViewModel.MetaDataViewModel.Source == PatternElementSource.IsOnCaImportTab (other version) */) {
                openViewParameter = new OpenRasterViewPatternElementRasterformParameter {
                    StateData = patternElementCopy.StateData, 
                    PatternElementLocalViewModel = patternElementLocalViewModel,
                    OpenFloating = true
                    };
            } else {
                // The parameter opens the copy's state in a floating raster view tied to the
                // element's local view model.
                openViewParameter = new OpenRasterViewPatternElementParameter {
                    StateData = patternElementCopy.StateData, 
                    PatternElementLocalViewModel = patternElementLocalViewModel,
                    OpenFloating = true
                    };
            }
            ApplicationService.ViewManagerService.OpenView(openViewParameter);
            // After the view opens, the global status is reset and the pattern element tool window
            // is shown if one exists.
            GlobalStatus.Reset();
            this.ApplicationService.ToolWindowManagerService.ToolWindowPatternElementViewModel?.Show();
        }

        #endregion

        protected override void RecalculateVirtualPanelSizeOfCdExecutionArea()
        {
            // The base call recomputes the virtual panel size first, so the cursor echo is
            // notified only after the new size is in place.
            base.RecalculateVirtualPanelSizeOfCdExecutionArea();
            CursorEchoViewModel?.VirtualPanelSizeHasChanged();
        }

        protected virtual void SetCursorEchoHotspotToMousePositionInSelectedArea()
        {
            // Only acts while the mouse is over the Nd area.
            if (IsMouseOverNdArea) {
                // The offset stays empty unless the mouse is inside the selection's bounding
                // rectangle. Example: with the rectangle at X=10, Y=4 and the mouse at (13, 6),
                // the offset is (3, 2).
                var hotspotOffsetInRowColumnIndex = Position<int>.Empty;
                System.Drawing.Rectangle selectionBoundingRectInVirtualSpace =
                    SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(VisualWorkingState,null,null);
                if (selectionBoundingRectInVirtualSpace.Contains(CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X, CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y)) {
                    hotspotOffsetInRowColumnIndex =
                        CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Subtract(
                            new Position<int>(selectionBoundingRectInVirtualSpace.X, selectionBoundingRectInVirtualSpace.Y));
                }
                // The offset is stored on the tools controller before the mouse position
                // properties are refreshed and the echo rectangles are recalculated.
                DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex = hotspotOffsetInRowColumnIndex;
                UpdateCurrentMousePositionPropertiesInNdArea(new Point(MousePosRelativeToViewportNdAreaX, MousePosRelativeToViewportNdAreaY),true);
                CursorEchoViewModel.RecalculateAllCursorEchoRects();
            }
        }

        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            // Both working states point to the new StateData before the cursor echo view model is
            // rebuilt.
            DrawingWorkingState = StateData;
            VisualWorkingState = StateData;
            CreateCursorEchoViewModel();
            // The business responding view model and the evidence messages are rebuilt only when a
            // non-null state is passed in.
            if (stateDataBase != null) {
                CreateDrawingBusinessRespondingViewModel();

                EvidenceMessagesViewModel?.UpdateMessages(stateDataBase.Id, stateDataBase.EvidenceMessages);
            }

            // The base handling runs between the two blocks. The mouse-over, tooltip, needle area
            // bar and status visualizer objects are then created fresh for the new StateData.
            base.StateDataProperty_HasChanged(stateDataBase);
            if (StateData != null) {
                MouseOverStateDataViewModel = new MouseOverStateDataViewModel(this);
                NeedleDataToolTipViewModel = new NeedleDataToolTipViewModel(MouseOverStateDataViewModel);
                InitStateDependentRasterImageNeedleAreaBar(RasterImage, stateDataBase);

                // A new status visualizer is made on each state change and initialized with the
                // project and state view models.
                GlobalStatusVisualizerViewModel = new GlobalStatusVisualizerViewModel();
                GlobalStatusVisualizerViewModel.Init(PatternProjectDataViewModel, StateDataBaseViewModel);
                UpdateHasStateProtectedRanges();
            }

            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // Handlers are added on every state change and removed in the preview step, which
            // returns early when there is no state. So they are removed here first to keep a
            // single subscription.
            transactionManager.TransactionStarted -= OnTransactionStarted;
            transactionManager.TransactionClosed -= OnTransactionClosed;
            transactionManager.TransactionStarted += OnTransactionStarted;
            transactionManager.TransactionClosed += OnTransactionClosed;
        }

        /// <summary>
        /// Empty hook for derived classes; it is subscribed together with OnTransactionClosed.
        /// </summary>
        protected virtual void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
        {
        }

        /// <summary>
        /// Reacts only when the sender is the transaction manager in its undo state and the
        /// transaction id matches the value checked. In that case the drawing attributes held by
        /// the raster image echo business are refreshed.
        /// </summary>
        protected virtual void OnTransactionClosed(object sender, EventArgs<TransactionId> e) {
            if (sender is ITransactionManager { IsUndoState: true } &&
                (int)e.Argument == 60144) {
                ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
            }
        }

        /// First thing after the viewmodel has JUST lost it's statedata
        protected override void StateDataProperty_HasChangedPreview()
        {
            // With no current state there are no evidence messages to clear.
            base.StateDataProperty_HasChangedPreview();
            if (StateData == null) {
                return;
            }

            // The outgoing state's evidence is replaced with an empty array under its id before
            // the state is dropped.
            EvidenceMessagesViewModel?.UpdateMessages(StateData.Id, new IEvidenceMessageData[0]);
            // just unregister the transaction event for sure, this also hinders race conditions from posting undo messages instead of the change

            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // Unsubscribing here means a transaction that closes during the switch is not handled
            // against the old state.
            transactionManager.TransactionStarted -= OnTransactionStarted;
            transactionManager.TransactionClosed -= OnTransactionClosed;
        }

        /// <remarks>
        /// AFTER statedata changed and virtual panel size updated
        /// Set all things that are needed after a view has loaded (but not necessary for reloading a view when close, hold status and reopen)
        /// </remarks>
        protected override void ViewIsInitialized()
        {
            // The cursor echo is updated only after the base initialization, which follows the
            // state change and the panel size update.
            base.ViewIsInitialized();
            CursorEchoViewModel?.UpdateRasterImageCursorEcho();
        }

        protected override void ZoomValueHasChanged(double zoom)
        {
            // Base zoom handling runs first. The needle pin reference marks, drawing-dependent
            // elements, drawing tools and cursor echo then follow the new zoom.
            base.ZoomValueHasChanged(zoom);
            UpdateNeedlePinReferenceMarkModel();
            UpdateIDrawingDependentElements();
            DrawingToolsControllerViewModel?.ZoomValueHasChanged(zoom);
            CursorEchoViewModel?.ZoomValueHasChanged(zoom);
        }

        internal void FindClosestNeighborOfCurrentMousePosition(Point currentMousePosition, Rect surroundingRect, int virtualColumnIndex, int virtualRowIndex)
        {
            // Centre of the cell rectangle. Example: X=20 and Width=10 give centerX=25, so a mouse
            // X of 27 counts as closer to the next column.
            var centerX = surroundingRect.Location.X + surroundingRect.Width / 2d;
            var centerY = surroundingRect.Location.Y + surroundingRect.Height / 2d;
            // Columns left of the horizontal state offset always count as closer to the previous
            // column, and columns at or beyond NrOfNeedles as closer to the next. Only columns in
            // between compare X with the centre.
            if (virtualColumnIndex < RasterImage.HorizontalStateOffset) {
                IsCurrentMousePositionCloserNextThanPrevColumn = false;
            } else if (virtualColumnIndex >= DrawingWorkingState.NrOfNeedles) {
                IsCurrentMousePositionCloserNextThanPrevColumn = true;
            } else {
                IsCurrentMousePositionCloserNextThanPrevColumn = currentMousePosition.X > centerX;
            }

            // Negative row indexes always count as closer to the previous row. Otherwise a mouse Y
            // above the centre (smaller Y) sets the next-row flag.
            if (virtualRowIndex < 0) {
                IsCurrentMousePositionCloserNextThanPrevRow = false;
            } else {
                IsCurrentMousePositionCloserNextThanPrevRow = currentMousePosition.Y < centerY;
            }
        }

        /// <summary>
        /// Returns the arrangement key, the X and Y offsets, the color key and the shape index. The
        /// defaults (empty key, nulls, -1) come back for positions outside the state or rows
        /// without an arrangement.
        /// </summary>
        internal (Key16, ushort?, ushort?, Key16?, int) GetColorArrangementNeedleDataAtPosition([NotNull] IStateDataBase state, Position<int> pos)
        {
            var colorArrangementKey = Key16.Empty;
            ushort? offsetX = null;
            ushort? offsetY = null;
            Key16? colorKey = null;
            var shapeIndex = -1;
            // Only positions inside the needle and row counts of the state are read.
            if (pos.X >= 0 && pos.X < state.NrOfNeedles && pos.Y >= 0 && pos.Y < state.NrOfRows) {
                var row = state.GetRowByIndex(pos.Y);
                // X is remapped through GetRearPositionAccordingRackingAndNeedleAction before any
                // needle data is read.
                pos.X = GetRearPositionAccordingRackingAndNeedleAction(pos.X, row);
                // A row without CA control data yields Key16.Empty.
                colorArrangementKey = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key ?? Key16.Empty;
                if (colorArrangementKey.Key != KeKey16.Empty.Key) {
                    offsetX = row.GetOrDefault<INeedleDataCaOffsetX>(NeedleDataKind.CaOffsetX).GetAt(pos.X);
                    offsetY = row.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY).GetAt(pos.X);
                    colorKey = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetAt(pos.X);
                    var jacquardKey = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetAt(pos.X);
                    // A nonzero jacquard key found in the project's jacquard table overrides the
                    // front color index with that entry's color table color key.
                    if (jacquardKey.Key != 0 && PatternProjectData.TableJacquard.ContainsKey(jacquardKey.UnFlaggedKey)) {
                        colorKey = PatternProjectData.TableJacquard[jacquardKey.UnFlaggedKey].ColorTableColorKey;
                    }

                    // A span covers Start through Start+Count-1, and the last matching span wins.
                    // Example: Start=5, Count=3 covers X values 5, 6 and 7.
                    var shapeSpans = row.GetInsideShapeSpansWithPieceNumbers();
                    for (var index = 0; index < shapeSpans.Count; index++) {
                        var span = shapeSpans[index].Item1;
                        if (span.Start <= pos.X && span.Start + span.Count > pos.X) {
                            shapeIndex = index;
                        }
                    }

                    // Both 0 and ushort.MaxValue are reported as no offset.
                    if (offsetX == 0 || offsetX == ushort.MaxValue) {
                        offsetX = null;
                    }

                    if (offsetY == 0 || offsetY == ushort.MaxValue) {
                        offsetY = null;
                    }

                    // A color key of zero is reported as null.
                    if (colorKey.Value.Key == 0) {
                        colorKey = null;
                    }
                }
            }

            return (colorArrangementKey, offsetX, offsetY, colorKey, shapeIndex);
        }

        internal (KeKey16, FormFlags, Key16, Key16, NeedleTransparency) GetFormDataAtPosition(Position<int> pos)
        {
            // VisualWorkingState is read once, so the null check and the call use the same
            // instance.
            var visualWorkingState = VisualWorkingState;
            if (visualWorkingState != null) {
                return GetFormDataAtPosition(visualWorkingState, pos);
            }

            // Without a visual working state, the result is empty keys with default flags and
            // transparency.
            return (KeKey16.Empty, default(FormFlags), Key16.Empty, Key16.Empty, default(NeedleTransparency));
        }
    }
}
