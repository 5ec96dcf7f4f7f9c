/*
 * Keeps one contour model per form piece position for a design view, and keeps which of them are
 * selected in step with the global selection service. Assigning position infos rebuilds the
 * contour models and then re-syncs the selection. Cursor hotkeys move the selected pieces inside a
 * MoveFormPieces transaction. When that transaction closes, the position infos are fetched again,
 * and the stored move delta lets the sync find the moved pieces by their shifted corner positions.
 * Selection flows both ways: clicks are written to the global selection service, and its change
 * events set SelectedRasterShapeContourModels.
 */
using Phx.Components.Business;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.Transactionals;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Helpers.PickService;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using Phx.Extensions;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.ViewModels.RasterShape
{
    public class RasterShapeViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once at construction, so AttachEvents and DetachEvents subscribe to and
        /// unsubscribe from the same selection service instance.
        /// </summary>
        private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        private List<ActionRibbonCommand> actionCommands;
        /// <summary>
        /// Starts as an empty array, not null. Refresh and Cleanup can later set the collection to
        /// null, and the selection handlers below guard for that.
        /// </summary>
        private IReadOnlyCollection<RasterShapeContourModel> rasterShapeContourModels = Array.Empty<RasterShapeContourModel>();
        private IList<FormPiecePositionInfo> formPiecePositionInfos;
        private IReadOnlyCollection<RasterShapeContourModel> selectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>();
        private Point statusInfoDeltaMovementRowsColumns;

        /// <summary>
        /// Subscribes to transaction and selection events at once. The instance keeps receiving
        /// them until Cleanup detaches them.
        /// </summary>
        public RasterShapeViewModel(DesignViewViewModel designViewViewModel)
        {
            this.DesignViewViewModel = designViewViewModel;
            this.AttachEvents();
        }
        public IList<FormPiecePositionInfo> FormPiecePositionInfos
        {
            get => this.formPiecePositionInfos;
            set
            {
                // Compared by reference. Assigning the same list instance does nothing, while any
                // other instance, including null, runs Refresh, which rebuilds or clears the
                // contour models.
                if (value == this.formPiecePositionInfos)
                {
                    return;
                }

                this.formPiecePositionInfos = value;
                Refresh();
            }
        }
        public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands
        {
            get
            {
                // While the cached list is null or empty, CreateActionCommands is called again on
                // each read. Since it yields no commands, the getter returns an empty list and
                // repeats the call on every access.
                if (this.actionCommands == null || !this.actionCommands.Any())
                {
                    var actionCommands = this.CreateActionCommands();

                    if (actionCommands != null)
                    {
                        this.actionCommands = actionCommands.ToList();
                    }
                }

                return this.actionCommands;
            }
        }
        public IReadOnlyCollection<RasterShapeContourModel> RasterShapeContourModels
        {
            get => this.rasterShapeContourModels;
            set
            {
                // On the right side of a split view the assignment is ignored, so that side's
                // collection keeps its value even when Refresh or Cleanup assigns null or a new
                // list.
                if (this.DesignViewViewModel.SplitViewSide == RasterViewViewModel.SplitViewSides.Right) return;
                if (value == this.rasterShapeContourModels) return;
                this.rasterShapeContourModels = value;
                OnAutoPropertyChanged();
            }
        }
        public IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();
        public DesignViewViewModel DesignViewViewModel { get; }
        public Point StatusInfoDeltaMovementRowsColumns
        { get => this.statusInfoDeltaMovementRowsColumns;
            set
            {
                if (this.statusInfoDeltaMovementRowsColumns == value)
                {
                    return;
                }

                this.statusInfoDeltaMovementRowsColumns = value;
                OnAutoPropertyChanged();
            }
        }
        public RasterShapeUpdateKindAfterTransaction RasterShapeUpdateKindAfterTransaction { get; set; }
        private bool IsRasterShapeVisualHostInitialized { get; set; }
        /// <summary>
        /// Resolved from the container anew on each read, as ApplicationService is.
        /// </summary>
        public IKwFormPiecePatternHanding KwFormPiecePatternHanding => DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>();
        public IReadOnlyCollection<RasterShapeContourModel> SelectedRasterShapeContourModels
        {
            get => this.selectedRasterShapeContourModels;
            set
            {
                // Same split-side guard as RasterShapeContourModels. For the List instances this
                // class assigns, Equals compares references, so assigning a new empty list still
                // raises a change when the old one was empty too.
                if (this.DesignViewViewModel.SplitViewSide == RasterViewViewModel.SplitViewSides.Right) return;
                if (Equals(this.selectedRasterShapeContourModels, value)) return;
                this.selectedRasterShapeContourModels = value;
                OnAutoPropertyChanged();
            }
        }
        /// <summary>
        /// Holds the delta of the last cursor move until RefreshSyncSelection resets it to (0, 0).
        /// The non-Kw selection sync uses it to match pieces by a shifted corner.
        /// </summary>
        private Point LastMoveDelta { get; set; }

        public override void Cleanup()
        {
            ClearRasterShapePartSelection();
            var rasterShapeContourModels = this.RasterShapeContourModels;

            if (rasterShapeContourModels != null)
            {
                rasterShapeContourModels.ForEach(d => d.Cleanup());
            }
            this.RasterShapeContourModels = null;
            // Written to the field directly, so unlike the setter it empties the selection on
            // either split side and raises no change notification.
            this.selectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>().ToList();

            // Removes the handlers added by the constructor. Until this runs, the instance keeps
            // receiving transaction and selection events.
            DetachEvents();
            base.Cleanup();
        }
        public void ClearRasterShapePartSelection()
        {            
            // Publishes the clear to the shared selection service, then also empties the local
            // selection through the setter, which has effect only off the right split side.
            this.globalStatus.SelectionService.PublishClearSelectionOfShapeObjects();
            ClearSingleShapePartSelectionNotInGlobalStatus();
        }
        public void ClearSingleShapePartSelectionNotInGlobalStatus()
        {
            // Touches only the local selection and leaves the global selection service as it is.
            this.SelectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>().ToList();
        }
        public IEnumerable<ActionRibbonCommand> CreateActionCommands()
        {
            return Enumerable.Empty<ActionRibbonCommand>();
        }
        /// <summary>
        /// Cleans up every existing model before building replacements, one per entry of
        /// FormPiecePositionInfos and in the same order. FormPiecePositionInfos must not be null
        /// here, which Refresh checks before calling.
        /// </summary>
        public void CreateRasterShapeContourModels()
        {
            var rasterShapeContourModels = this.RasterShapeContourModels;

            if (rasterShapeContourModels != null)
            {
                rasterShapeContourModels.ForEach(item => item.Cleanup());
            }

            var newRasterShapeContourModels = new List<RasterShapeContourModel>();

            foreach (var formPiecePositionInfo in this.FormPiecePositionInfos)
            {
                // Each model gets this view model along with its position info.
                newRasterShapeContourModels.Add(new RasterShapeContourModel(this, formPiecePositionInfo));
            }

            this.RasterShapeContourModels = newRasterShapeContourModels;
        } 
        /// <summary>
        /// Arrow actions move the selection by 2 units, and the KeepFirstLineLocation variants by
        /// 10. These cases return the result of MoveSelectedShapeParts directly, so when it returns
        /// false the basic hotkey handling below is not tried. Actions that match no case fall
        /// through to HandleBasicHotKeyActions.
        /// </summary>
        public bool HandleHotKey(KeyEventArgs e, HotkeyActions action)
        {
            Point offset = default(Point);

            switch (action)
            {
                case HotkeyActions.ArrowLeft:
                    offset.X = -2;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowRight:
                    offset.X = +2;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowUp:
                    offset.Y = -2;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowDown:
                    offset.Y = 2;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowLeftKeepFirstLineLocation:
                    offset.X = -10;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowRightKeepFirstLineLocation:
                    offset.X = +10;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowUpKeepFirstLineLocation:
                    offset.Y = -10;
                    return MoveSelectedShapeParts(offset);
                case HotkeyActions.ArrowDownKeepFirstLineLocation:
                    offset.Y = +10;
                    return MoveSelectedShapeParts(offset);
                // Reported as handled without doing anything, which keeps it from reaching the
                // basic handler.
                case HotkeyActions.SelectNone:
                    return true;
                case HotkeyActions.UnselectAll:
                    // Clears both the shape selection and the design view's state data selection.
                    ClearRasterShapePartSelection();
                    this.DesignViewViewModel.ClearStateDataSelection();
                    return true;
                case HotkeyActions.ToggleLineVisibility:
                case HotkeyActions.ToggleHighlightBadQualityLines:
                case HotkeyActions.ToggleHighlightNoLongerForceLines:
                    this.DesignViewViewModel.DesignViewOptionsViewModel?.HandleHotKey(action);
                    return true;
                case HotkeyActions.AlignLeft:
                    this.DesignViewViewModel.GlobalStatusVisualizerViewModel.AlignLeft();
                    this.DesignViewViewModel.LayerSwitcherViewModel.LayerSwitcherAlignLeft();
                    return true;
                case HotkeyActions.AlignRight:
                    this.DesignViewViewModel.GlobalStatusVisualizerViewModel.AlignRight();
                    this.DesignViewViewModel.LayerSwitcherViewModel.LayerSwitcherAlignRight();
                    return true;
                // Each pick returns its own handled flag. PickJacquard below is the exception and
                // is always reported as handled.
                case HotkeyActions.PcadKeyF5:
                    return PickService.PickF5(this.DesignViewViewModel);
                case HotkeyActions.PcadKeyF6:
                    return PickService.PickF6(this.DesignViewViewModel);
                case HotkeyActions.PcadKeyF7:
                    return PickService.PickF7(this.DesignViewViewModel);
                case HotkeyActions.PcadKeyF7WithAdditive:
                    return PickService.PickF7(this.DesignViewViewModel, true);
                case HotkeyActions.PcadKeyF8:
                    return PickService.PickF8(this.DesignViewViewModel);
                case HotkeyActions.PickJacquard:
                    PickService.PickJacquard(this.DesignViewViewModel);
                    return true;
                case (HotkeyActions.ToggleControlDataColumnVisibility):
                    this.DesignViewViewModel.CdHeaderManagementViewModel.ToggleVisibleControlDataColumns();
                    return true;
            }

            if (this.DesignViewViewModel.HandleBasicHotKeyActions(e, action))
            {
                return true;
            }

            return false;
        }
        public void OnShapeTitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var clickCount = e.ClickCount;
        }
        public void RasterShapeVisualHost_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsRasterShapeVisualHostInitialized)
            {
                this.IsRasterShapeVisualHostInitialized = true;
            }
        }
        /// <summary>
        /// Non-null position infos rebuild the models and then re-sync the selection, in that
        /// order, because the sync looks up the new models. Null cleans up and drops the models and
        /// empties the selection field directly.
        /// </summary>
        public void Refresh()
        {
            if (this.FormPiecePositionInfos != null)
            {
                CreateRasterShapeContourModels();

                RefreshSyncSelection();
            }
            else
            {
                var rasterShapeContourModels = this.RasterShapeContourModels;

                if (rasterShapeContourModels != null)
                {
                    rasterShapeContourModels.ForEach(d => d.Cleanup());
                }
                this.RasterShapeContourModels = null;
                this.selectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>().ToList();
            }
        }
        /// <summary>
        /// Fetches position infos for the current pattern and state data and assigns them through
        /// the setter, which runs Refresh when the list instance differs. OnTransactionClosed calls
        /// this after a MoveFormPieces transaction.
        /// </summary>
        public void RefreshRasterShape()
        {
            this.FormPiecePositionInfos =
                this.KwFormPiecePatternHanding.GetAllFormPiecePositionInfos(
                    this.DesignViewViewModel.SinglePatternDataViewModel.SinglePattern,
                    this.DesignViewViewModel.StateData, false, false);
        }
        internal void MoveRasterShapeContourModels(Point moveDelta, IReadOnlyCollection<RasterShapeContourModel> rasterShapeContourModelsToMove)
        {
            var kwFormPiecePatternHanding = this.KwFormPiecePatternHanding;

            // Only the position infos are handed to the move. The contour models themselves are
            // replaced by the refresh that follows the transaction.
            var formPiecesToMove = rasterShapeContourModelsToMove.Select(d => d.FormPiecePositionInfo).ToList();

            // The delta is kept so the selection sync that runs after the transaction closes can
            // find the moved pieces again. It is reset once that sync has run.
            this.LastMoveDelta = moveDelta;

            var mergedTransaction = new MergedTransaction();

            using (var transactionUnit = new TransactionUnit(TransactionId.MoveFormPieces))
            {
                kwFormPiecePatternHanding.MoveFormPieces(
                    this.DesignViewViewModel.SinglePatternDataViewModel.SinglePattern,
                    this.DesignViewViewModel.StateData,
                    formPiecesToMove,
                    moveDelta.ToPositionInt(), Phx.Components.Data.PatternData.State.KwLayer.L0L1, false, false);
            }

            mergedTransaction.Close();
        }
        /// <summary>
        /// Writes the given models into the global selection. Each model is first mapped to the
        /// pattern's form piece view model with the same key. If at least one matches, those view
        /// models become the selected form pieces and models without a match are dropped. Otherwise
        /// the models' position infos become the selected position infos. isAdditive toggles items
        /// against the current selection instead of replacing it.
        /// </summary>
        internal void SetInGlobalStatus(IList<RasterShapeContourModel> rasterShapeContourModels, bool isAdditive = false)
        {
            if (!rasterShapeContourModels.Any())
            {
                // this is handled in case of a click on nothing
                // don't clear the global status selection
                return;
            }

            var formPieceViewModelsInPattern = this.DesignViewViewModel.SinglePatternDataViewModel.TableFormPieceViewModel
                .Items;

            var formPieceViewModelInRasterShapeContourModel = rasterShapeContourModels
                .Select(rasterShapeContourModel =>
                    formPieceViewModelsInPattern.FirstOrDefault(d =>
                        d.Key.Equals(rasterShapeContourModel.FormPiecePositionInfo.FormPieceKey)))
                .Where(result => result != null).ToList();

            if (formPieceViewModelInRasterShapeContourModel.Any())
            {
                var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                var selectedElements = globalStatus.SelectionService.SelectedFormPieceViewModels;
                var selectionToSet = MatchSelectionInAdditiveMode(selectedElements, formPieceViewModelInRasterShapeContourModel, isAdditive);

                selectedElements.SelectedItems = selectionToSet;
            }
            else
            {
                var formPiecePositionInfos = rasterShapeContourModels
                    .Select(rasterShapeContourModel => rasterShapeContourModel.FormPiecePositionInfo).ToList();
                var selectedElements =
                    DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedFormPiecePositionInfos;
                var selectionToSet = MatchSelectionInAdditiveMode(selectedElements, formPiecePositionInfos, isAdditive);

                selectedElements.SelectedItems = selectionToSet;
            }
        }
        /// <summary>
        /// Pairs with DetachEvents, which removes these same four handlers.
        /// </summary>
        private void AttachEvents()
        {
            var transactionsManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionsManager.TransactionStarted += OnTransactionStarted;
            transactionsManager.TransactionClosed += OnTransactionClosed;

            this.globalStatus.SelectionService.SelectedFormPieceViewModels.SelectedItemsChanged += GlobalStatusSelectedFormPieceViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedFormPiecePositionInfos.SelectedItemsChanged += GlobalStatusSelectedFormPiecePositionInfosOnSelectedItemsChanged;
        }

        private void DetachEvents()
        {
            var transactionsManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionsManager.TransactionStarted -= OnTransactionStarted;
            transactionsManager.TransactionClosed -= OnTransactionClosed;

            this.globalStatus.SelectionService.SelectedFormPieceViewModels.SelectedItemsChanged -= GlobalStatusSelectedFormPieceViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedFormPiecePositionInfos.SelectedItemsChanged -= GlobalStatusSelectedFormPiecePositionInfosOnSelectedItemsChanged;
        }
        private void GlobalStatusSelectedFormPiecePositionInfosOnSelectedItemsChanged(object sender, EventArgs<IEnumerable<FormPiecePositionInfo>> eventArgs)
        {
            // Uses the argument as an array when it already is one and copies it otherwise, so it
            // is enumerated once before the repeated Contains calls.
            var globalStatusPatternElements = eventArgs.Argument as FormPiecePositionInfo[] ?? eventArgs.Argument.ToArray();

            // An empty global selection empties the local one.
            if (!globalStatusPatternElements.Any())
            {
                this.SelectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>().ToList();
                return;
            }
            // Keeps the current models whose position info is in the global selection, matched
            // through Contains and so by the info type's equality. A null model collection gives
            // an empty selection.
            var rasterShapeContourModels = (this.RasterShapeContourModels ?? Array.Empty<RasterShapeContourModel>()).Where(rasterShapeContourModel =>
                globalStatusPatternElements.Contains(rasterShapeContourModel.FormPiecePositionInfo)).ToList();

            this.SelectedRasterShapeContourModels = rasterShapeContourModels;
        }

        private void GlobalStatusSelectedFormPieceViewModelsOnSelectedItemsChanged(object sender, EventArgs<IEnumerable<ITableItemFormPieceViewModel>> eventArgs)
        {
            // Same steps as the position-info handler, but each model is matched by its table view
            // model.
            var globalStatusFormPieceViewModels = eventArgs.Argument as ITableItemFormPieceViewModel[] ?? eventArgs.Argument.ToArray();

            if (!globalStatusFormPieceViewModels.Any())
            {
                this.SelectedRasterShapeContourModels = Array.Empty<RasterShapeContourModel>().ToList();
                return;
            }
            var rasterShapeContourModels = (this.RasterShapeContourModels ?? Array.Empty<RasterShapeContourModel>()).Where(rasterShapeContourModel => globalStatusFormPieceViewModels.Contains(rasterShapeContourModel.TableItemFormPieceViewModel)).ToList();

            this.SelectedRasterShapeContourModels = rasterShapeContourModels;
        }

        /// <summary>
        /// Without isAdditive, returns viewModelsToSelect unchanged, which replaces the selection.
        /// With it, each item toggles against a copy of the current selection. For a current
        /// selection of {A, B} and items {B, C}, B is removed and C appended, giving {A, C}.
        /// </summary>
        private List<T> MatchSelectionInAdditiveMode<T>(ISelectedElements<T> globalStatusEntry, List<T> viewModelsToSelect, bool isAdditive = false)
        {
            if (!isAdditive)
            {
                return viewModelsToSelect;
            }

            var currentGlobalSelection = globalStatusEntry.SelectedItems.ToList();

            foreach (var selectedViewModel in viewModelsToSelect)
            {
                if (currentGlobalSelection.Contains(selectedViewModel))
                {
                    // Remove 
                    currentGlobalSelection.Remove(selectedViewModel);

                    continue;
                }

                currentGlobalSelection.Add(selectedViewModel);
            }

            viewModelsToSelect = currentGlobalSelection;
            return viewModelsToSelect;
        }
        private bool MoveSelectedShapeParts(Point moveDelta)
        {
            // Returns false, leaving the key unhandled, when moving by cursor keys is turned off
            // in the view options or nothing is selected.
            if (!this.DesignViewViewModel.VmfDesignViewBaseOptionsViewModel.IsMoveShapeLinePointsViaCursorKeys)
            {
                return false;
            }

            var rasterShapeContourModelsToMove = this.SelectedRasterShapeContourModels;

            if (!rasterShapeContourModelsToMove.Any())
            {
                return false;
            }

            MoveRasterShapeContourModels(moveDelta, rasterShapeContourModelsToMove);

            return true;
        }
        private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            // Only events raised by an ITransactionManager are acted on.
            if (!(sender is ITransactionManager))
                return;

            // Only closing a MoveFormPieces transaction refetches positions. That refetch leads
            // through Refresh to the selection sync that uses LastMoveDelta.
            if (e.Argument == TransactionId.MoveFormPieces)
            {
                RefreshRasterShape();
            }
        }
        private void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
        {
            // Runs when any transaction starts, whatever its id.
            this.RasterShapeUpdateKindAfterTransaction = RasterShapeUpdateKindAfterTransaction.Ignore;
        }
        /// <summary>
        /// LastMoveDelta is reset after the sync, so a later refresh not caused by a move matches
        /// pieces at unchanged positions.
        /// </summary>
        private void RefreshSyncSelection()
        {
            SyncSelectionBetweenGlobalStatusAndRasterShapeContourModels();
            this.LastMoveDelta = default(Point);
        }
        private void SyncSelectionBetweenGlobalStatusAndRasterShapeContourModels()
        {
            // In Kw state, selection is matched by form piece key and the result goes straight
            // into SelectedRasterShapeContourModels. Selected view models with no model of the
            // same key are dropped.
            if (this.DesignViewViewModel.StateData.IsStateKw)
            {
                var selectedFormPieceViewModels = this.globalStatus.SelectionService.SelectedFormPieceViewModels.SelectedItems;
                this.SelectedRasterShapeContourModels = selectedFormPieceViewModels.Select(selectedVm =>
                        this.RasterShapeContourModels.FirstOrDefault(
                            rasterShapeContourModel =>
                                rasterShapeContourModel.TableItemFormPieceViewModel.Key.Equals(selectedVm.Key)))
                    .Where(d => d != null)
                    .ToList();
            }
            else
            {
                // Here the selected infos are the ones from before the rebuild. Each one is
                // matched to a new model by one corner position shifted by LastMoveDelta.
                var selectedFormPiecePositionInfos = this.globalStatus.SelectionService.SelectedFormPiecePositionInfos.SelectedItems.ToList();

                if (selectedFormPiecePositionInfos.Any())
                {
                    var rasterShapeContourModels =
                        new List<RasterShapeContourModel>();

                    foreach (var selectedFormPiecePositionInfo in selectedFormPiecePositionInfos)
                    {
                        // The corner is chosen by the signs of the delta, tested in order: X >= 0
                        // and Y >= 0 gives left-bottom, X <= 0 and Y >= 0 gives right-bottom, X >=
                        // 0 and Y < 0 gives left-top, and X <= 0 and Y < 0 gives right-top. A
                        // delta of (-2, 0) fails the first test and uses RightBottomPos plus (-2,
                        // 0). The (0, 0) left after a reset uses LeftBottomPos unchanged.
                        if (this.LastMoveDelta.X >= 0 && this.LastMoveDelta.Y >= 0)
                        {
                            var leftBottomReferencePosAfterMove = selectedFormPiecePositionInfo.LeftBottomPos.Addition(this.LastMoveDelta.ToPositionInt());

                            // Takes the first model whose corner equals the shifted position. An
                            // info with no such model is left out.
                            var rasterShapeContourModel = this.RasterShapeContourModels.FirstOrDefault(d =>
                                d.FormPiecePositionInfo.LeftBottomPos == leftBottomReferencePosAfterMove);

                            if (rasterShapeContourModel != null)
                            {
                                rasterShapeContourModels.Add(rasterShapeContourModel);
                            }
                        }
                        else if (this.LastMoveDelta.X <= 0 && this.LastMoveDelta.Y >= 0)
                        {
                            var rightBottomReferencePosAfterMove = selectedFormPiecePositionInfo.RightBottomPos.Addition(this.LastMoveDelta.ToPositionInt());

                            var rasterShapeContourModel = this.RasterShapeContourModels.FirstOrDefault(d =>
                                d.FormPiecePositionInfo.RightBottomPos == rightBottomReferencePosAfterMove);

                            if (rasterShapeContourModel != null)
                            {
                                rasterShapeContourModels.Add(rasterShapeContourModel);
                            }
                        }
                        else if (this.LastMoveDelta.X >= 0 && this.LastMoveDelta.Y < 0)
                        {
                            var leftTopReferencePosAfterMove = selectedFormPiecePositionInfo.LeftTopPos.Addition(this.LastMoveDelta.ToPositionInt());

                            var rasterShapeContourModel = this.RasterShapeContourModels.FirstOrDefault(d =>
                                d.FormPiecePositionInfo.LeftTopPos == leftTopReferencePosAfterMove);

                            if (rasterShapeContourModel != null)
                            {
                                rasterShapeContourModels.Add(rasterShapeContourModel);
                            }
                        }
                        else if (this.LastMoveDelta.X <= 0 && this.LastMoveDelta.Y < 0)
                        {
                            var rightTopReferencePosAfterMove = selectedFormPiecePositionInfo.RightTopPos.Addition(this.LastMoveDelta.ToPositionInt());

                            var rasterShapeContourModel = this.RasterShapeContourModels.FirstOrDefault(d =>
                                d.FormPiecePositionInfo.RightTopPos == rightTopReferencePosAfterMove);

                            if (rasterShapeContourModel != null)
                            {
                                rasterShapeContourModels.Add(rasterShapeContourModel);
                            }
                        }
                    }

                    // The rebuilt models are written back to the global selection, replacing it.
                    // An empty list returns early there and leaves the global selection as it was.
                    SetInGlobalStatus(rasterShapeContourModels);
                }
                else
                {
                    // With no selected position infos, the local selection is emptied.
                    this.SelectedRasterShapeContourModels = new List<RasterShapeContourModel>();
                }
            }
        }
    }
}
