/*
 * Drives a raster pattern view and, in vertical split mode, a second right-hand pane. Switching
 * that mode on asks CreatePatternViewModel_Right to build PatternViewViewModel_Right, which then
 * shares this instance's mouse-over and tooltip view models. Most overrides here (zoom, visible
 * control data, crosshair reset, mouse sync, hotkeys, cleanup, scroll offset) also involve the
 * right pane. Context commands open the form border color, form marks and jacquard tables at the
 * clicked cell, resize the pattern and edit stitch length groups. The stitch length commands
 * gather keys with SearchStitchLengthInSelection, resolve them against the project's stitch length
 * table and write group keys inside a TransactionUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Structs;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.ResizePattern;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// ViewModel for a pattern view using the RasterImageControl
    /// </summary>
    public abstract class PatternViewViewModel : DrawingViewViewModelBase,
        ISplitViewControllerViewModel, IHotkeyConfigurationDrawingView
    {
        /// <summary>
        /// Backing fields for commands that are created on first access and then reused, so their
        /// handlers and labels are set up only once per view model; the other command properties
        /// build a new command on every get.
        /// </summary>
        private ActionRibbonCommand _createNewStitchLengthGroupFromSelectionCommand;
        /// <summary>
        /// Backing field of IsSplitViewVerticalMode; false after construction.
        /// </summary>
        private bool _isSplitViewVerticalMode;
        private ActionRibbonCommand _openFormBorderColorTableCommand;
        private ActionRibbonCommand _openFormMarksTableCommand;
        private ActionRibbonCommand _openJacquardTableCommand;
        /// <summary>
        /// Companion pane for vertical split mode; it stays null until CreatePatternViewModel_Right
        /// assigns it, and every forwarding member below checks it for null first.
        /// </summary>
        private PatternViewViewModel _patternViewViewModelRight;
        private ActionRibbonCommand _removeStitchLengthGroupFromSelectionCommand;

        /// <summary>
        /// Create a new instance of <see cref="PatternViewViewModel"/>
        /// </summary>
        protected PatternViewViewModel(
            ISinglePatternStateViewModelBase singlePatternStateViewModelBase,
            IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel,
            RasterViewViewModel.SplitViewSides splitViewSide = RasterViewViewModel.SplitViewSides.LeftMaster)
            : base(singlePatternStateViewModelBase, vmfRasterViewBaseOptionsViewModel, splitViewSide)
        {
            // Goes through the setter so the change is raised; with false the setter returns
            // before any right pane is created.
            IsSplitViewVerticalMode = false;
        }

        #region Commands and parameter Commands

        /// <summary>
        /// Create a new stitch length group based on the selected stitch lengths
        /// </summary>
        public ActionRibbonCommand CreateNewStitchLengthGroupFromSelectionCommand
            => _createNewStitchLengthGroupFromSelectionCommand ??= new ActionRibbonCommand(
                OnCreateNewStitchLengthGroupFromSelectionCommandExecute,
                o => StateData?.IsSelected ?? false)
                {
                    LabelTranslationKey = "DesignDrawingView_ContextMenu_CreateNewStitchLengthGroupFromSelectionCommand"
                };

        /// <summary>
        /// Create a new stitch length group based on the selected stitch lengths
        /// </summary>
        public ActionRibbonCommand<ushort> CreateStitchLengthGroupFromSelectionCommand
            => new((npgkIndex) => OnCreateStitchLengthGroupFromSelectionCommandExecute(npgkIndex),
                npgkIndex => OnCreateStitchLengthGroupFromSelectionCommandCanExecute(npgkIndex));

        /// <summary>
        /// Is the mouse over the control data/needle data area
        /// </summary>
        public override bool IsMouseOverCdArea
        {
            get => base.IsMouseOverCdArea;
            set
            {
                // Equality guard keeps an unchanged value from being written to the base again or
                // mirrored to the right pane.
                if (base.IsMouseOverCdArea == value)
                {
                    return;
                }

                base.IsMouseOverCdArea = value;

                // Mirrors the flag to the right pane so both panes report the same mouse-over
                // state for the CD area.
                if (PatternViewViewModel_Right is not null)
                {
                    PatternViewViewModel_Right.IsMouseOverCdArea = value;
                }
            }
        }

        /// <summary>
        /// Open the form border color table command
        /// </summary>
        public ActionRibbonCommand OpenFormBorderColorTableCommand
            => _openFormBorderColorTableCommand ??= new ActionRibbonCommand(
                OpenFormBorderColorTableCommandExecute,
                OpenFormBorderColorTableCommandCanExecute)
            {
                ImageSourceSmallKey = "FormBorderColors16",
                LabelTranslationKey = "SymbolView_ContextMenu_OpenFormBorderColorTable",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing,
                    typeof(IHotkeyConfigurationDrawingView))
            };

        /// <summary>
        /// Open the form marks table command
        /// </summary>
        public ActionRibbonCommand OpenFormMarksTableCommand
            => _openFormMarksTableCommand ??= new ActionRibbonCommand(
                OpenFormMarksTableCommandExecute,
                OpenFormMarksTableCommandCanExecute)
            {
                ImageSourceSmallKey = "ShapeMarkings16",
                LabelTranslationKey = "SymbolView_ContextMenu_OpenFormMarksTable",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing,
                    typeof(IHotkeyConfigurationDrawingView))
            };

        /// <summary>
        /// Open the jacquard table command
        /// </summary>
        public ActionRibbonCommand OpenJacquardTableCommand
        {
            get
            {
                // The helper call needs the command instance, so the lazy creation is written out
                // instead of using ??= with an object initializer as the other cached commands do.
                if (_openJacquardTableCommand is not null)
                {
                    return _openJacquardTableCommand;
                }

                _openJacquardTableCommand = new ActionRibbonCommand(OpenJacquardTableCommandExecute,
                    OpenJacquardTableCommandCanExecute);
                // Applies the shared jacquard-table command setup once, before the command is
                // first returned.
                ActionRibbonCommandHelper.InitOpenJacquardTableCommand(_openJacquardTableCommand);
                return _openJacquardTableCommand;
            }
        }

        /// <summary>
        /// Open the local module 
        /// </summary>
        public ActionRibbonCommand OpenLocalModuleCommand
            => new(OnOpenLocalModuleExecute, OnOpenLocalModuleCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ModuleEdit",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing,
                    typeof(IHotkeyConfigurationDrawingView)),
                HelpTopic = HelpTopicId.T4108UsingDesignMachine
            };


        /// <summary>
        /// List of possible values for the <see cref="ISinglePatternRowCtrlDataProtectionViewModel.StitchLengthGroupIndex"/> property
        /// Needed to let the user select the wanted value in de DataGrid
        /// </summary>
        public IEnumerable<ushort> PossibleStitchLengthGroups
        {
            get
            {
                // Yields 1 to 24 inclusive, 24 values; a new sequence is produced on each
                // enumeration, so no list is cached.
                for (ushort i = 1; i < 25; i++)
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Remove selected stitch lengths from an existing stitch length group 
        /// </summary>
        public ActionRibbonCommand RemoveStitchLengthGroupFromSelectionCommand
            => _removeStitchLengthGroupFromSelectionCommand ??= new ActionRibbonCommand(
                OnRemoveStitchLengthGroupFromSelectionCommandExecute,
                _ => StateData?.IsSelected ?? false)
                {
                    LabelTranslationKey = "DesignDrawingView_ContextMenu_RemoveStitchLengthGroupFromSelectionCommand"
                };

        /// <summary>
        /// Open resize designpattern or resize pattern dialog
        /// </summary>
        public ActionRibbonCommand ResizePatternCommand
            => new(OnResizePatternExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ResizePattern",
            };

        /// <summary>
        /// Show the associated module in the KnitExplorer
        /// </summary>
        public ActionRibbonCommand ShowModuleInKnitExplorerCommand
            => new(OnShowModuleInKnitExplorerExecute, OnShowModuleInKnitExplorerCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ShowKeInKnitExplorer",
                ImageSourceSmallKey = "KnittingElementExplorerIcon"
            };

        #endregion

        /// <summary>
        /// Gets the single pattern data view model.
        /// </summary>
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; private set; }

        #region SplitView

        /// <summary>
        /// The offset for wich view shoud be scrolled
        /// </summary>
        public override double VerticalOffsetNdArea
        {
            get => base.VerticalOffsetNdArea;
            set
            {
                // Unlike the other setters here there is no equality guard: the base is set and
                // the change is raised on every assignment.
                base.VerticalOffsetNdArea = value;
                OnAutoPropertyChanged(nameof(VerticalOffsetNdArea));

                // Only update/scroll the other view when the view offset is change here (synced with the other view)
                if (PatternViewViewModel_Right is not null)
                {
                    // The right pane gets a scroll request rather than a direct offset, so it
                    // scrolls itself to the same position; setting 120 here asks the right pane to
                    // scroll to 120.
                    PatternViewViewModel_Right.ScrollToVerticalOffsetRequest = value;
                }
            }
        }

        /// <summary>
        /// Get/Set IsSplitViewVerticalMode
        /// </summary>
        public bool IsSplitViewVerticalMode
        {
            get => _isSplitViewVerticalMode;
            set
            {
                // The value is stored and announced before any right-pane work, so bindings see
                // the new mode even when no pane gets created.
                _isSplitViewVerticalMode = value;
                OnAutoPropertyChanged(nameof(IsSplitViewVerticalMode));

                // Split view set to false, do nothing
                if (PatternViewViewModel_Right is not null || !IsSplitViewVerticalMode)
                {
                    // Only the first switch to true while no right pane exists creates one;
                    // setting false, or true again with a pane present, leaves the existing right
                    // pane as it is.
                    return;
                }

                // Create PatternViewViewModel_Right
                CreatePatternViewModel_Right();
                // CreatePatternViewModel_Right is empty in this class, so the pane can still be
                // null here unless a derived class assigns it.
                var rightViewViewModel = PatternViewViewModel_Right;
                if (rightViewViewModel is not null)
                {
                    // Starts the new pane at this pane's current vertical offset.
                    rightViewViewModel.ScrollToVerticalOffsetRequest = VerticalOffsetNdArea;
                    // The right pane's own mouse-over and tooltip view models are cleaned up
                    // before they are replaced by this pane's instances, so hovering either pane
                    // updates one shared mouse-over state and tooltip.
                    rightViewViewModel.MouseOverStateDataViewModel.Cleanup();
                    rightViewViewModel.NeedleDataToolTipViewModel.Cleanup();
                    rightViewViewModel.MouseOverStateDataViewModel = MouseOverStateDataViewModel;
                    rightViewViewModel.NeedleDataToolTipViewModel = NeedleDataToolTipViewModel;
                }
            }
        }

        /// <summary>
        /// The right PatternViewViewModel
        /// </summary>
        public PatternViewViewModel PatternViewViewModel_Right
        {
            get => _patternViewViewModelRight;
            set
            {
                // Skips the assignment and the change notification when the same instance is set
                // again.
                if (PatternViewViewModel_Right == value)
                {
                    return;
                }

                _patternViewViewModelRight = value;
                OnAutoPropertyChanged(nameof(PatternViewViewModel_Right));
            }
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Cleanup method, unregister from event hanlder(s) and so on
        /// </summary>
        public override void Cleanup()
        {
            // The right pane is cleaned up before this pane's base cleanup runs.
            PatternViewViewModel_Right?.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Fill column index and row id with the sync values.
        /// </summary>
        /// <remarks>
        /// Overriden method to also get the MousePosition from <see cref="PatternViewViewModel_Right"/>
        /// </remarks>
        public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            // When the mouse is over the right pane's ND area, that pane's position is reported;
            // otherwise this pane's base position is used.
            if (PatternViewViewModel_Right is not null &&
                PatternViewViewModel_Right.IsMouseOverNdArea)
            {
                return PatternViewViewModel_Right.GetMouseOverStatePosition(out columnIndex, out rowId);
            }

            return base.GetMouseOverStatePosition(out columnIndex, out rowId);
        }

        /// <summary>
        /// Try to handle the hotkey
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The OpenModuleForEditing hotkey is tried first through the override below; if that
            // reports nothing handled, the key still goes to the base handler.
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.OpenModuleForEditing &&
                HandleOpenModuleForEditing())
            {
                return true;
            }

            bool success = base.HandleHotKey(e);

            // The right pane only gets the key when this pane did not handle it, so a key handled
            // here is never passed on.
            if (!success && PatternViewViewModel_Right is not null)
            {
                success = PatternViewViewModel_Right.HandleHotKey(e);
            }

            return success;
        }

        /// <summary>
        /// Reset crosshair to row 0
        /// </summary>
        public override void ResetViewSyncCrossHairCursor()
        {
            // Both panes are reset, this one first.
            base.ResetViewSyncCrossHairCursor();
            if (PatternViewViewModel_Right is not null)
            {
                PatternViewViewModel_Right.ResetViewSyncCrossHairCursor();
            }
        }

        /// <summary>
        /// Set the zoom for the RasterImage for this view
        /// </summary>
        public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
        {
            // The base computes srcZoomValue from kvZoomValue; that computed value is then set on
            // the right pane so both panes show the same zoom.
            base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);

            if (PatternViewViewModel_Right is not null)
            {
                PatternViewViewModel_Right.ZoomValue = srcZoomValue;
            }
        }

        /// <summary>
        /// Set the visible control data
        /// </summary>
        public override void SetVisibleControlData(IReadOnlyList<RasterImageControlDataKind> rasterImageControlDataKinds)
        {
            // The right pane receives the same list, so both panes show the same control data
            // kinds.
            base.SetVisibleControlData(rasterImageControlDataKinds);

            if (PatternViewViewModel_Right is not null)
            {
                PatternViewViewModel_Right.SetVisibleControlData(rasterImageControlDataKinds);
            }
        }

        /// <summary>
        /// Sync the mouse position for both views
        /// </summary>
        public override void SyncMousePosition(int columnIndex, uint rowId)
        {
            //Only sync - not setting the mouse position since raster row pos would be different in both views!
            if (!IsMouseOverNdArea)
            {
                // Skipped for the pane under the mouse, whose own position is already current.
                base.SyncMousePosition(columnIndex, rowId);
            }

            // Same rule for the right pane: it is synced only when the mouse is not over its ND
            // area.
            if (PatternViewViewModel_Right is not null && !PatternViewViewModel_Right.IsMouseOverNdArea)
            {
                PatternViewViewModel_Right.SyncMousePosition(columnIndex, rowId);
            }
        }

        #endregion

        /// <summary>
        /// Create a new right PatternViewViewModel
        /// </summary>
        protected internal virtual void CreatePatternViewModel_Right()
        {
        }

        /// <summary>
        /// A notifier to signal that the static State data has changed and that the generated state data has probably changed.
        /// </summary>
        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            // Base handling runs first so StateData is current before it is checked.
            base.StateDataProperty_HasChanged(stateDataBase);

            // When StateData is null the previous SinglePatternDataViewModel is kept; otherwise it
            // is replaced, and becomes null if the state is not single-pattern state.
            if (StateData is not null)
            {
                SinglePatternDataViewModel = GetSinglePatternDataViewModel(stateDataBase);
            }
        }

        /// <summary>
        /// Try to handle the hot key for opening a module for editing
        /// </summary>
        protected override bool HandleOpenModuleForEditing()
        {
            // The base result is kept and returned by every early exit, so this override can only
            // add handling on top of what the base did.
            bool success = base.HandleOpenModuleForEditing();

            if (SinglePatternDataViewModel is null)
            {
                return success;
            }

            // Pending forms exist, return
            if (SinglePatternDataViewModel.PendingFormCollection.Count > 0)
            {
                return success;
            }

            // The form tables are only reached with design view options, whose ShowRasterform
            // flags decide below which tables open.
            if (VmfRasterViewOptionsBaseViewModel is not IVmfDesignViewOptionsViewModel knittingViewOptionsViewModel)
            {
                return success;
            }

            // Resolved through the dependency injection container; without an application service
            // or tool window manager the method ends with the base result.
            var toolWindowManagerService = DependencyInjectionFactory.GetInstance<IApplicationService>()
                ?.ToolWindowManagerService;
            if (toolWindowManagerService is null)
            {
                return success;
            }

            // Column is taken unvalidated and row validated; the cell under the live mouse
            // position is used, unlike the context-menu commands, which use the actioned position.
            var position = new Position<int>(CurrentMousePositionInStateColumnIndex_NotValidated,
                CurrentMousePositionInStateRowIndex_Validated);
            // Only the third and fourth tuple items, the form border color key and the form mark
            // key, are used.
            var (_, _, formBorderColorKey, formMarkKey, _) = GetFormDataAtPosition(StateData, position);

            // The form marks window opens only when form symbols are shown and the cell has a
            // non-empty mark key; the matching table item is then scrolled to and selected, and
            // FirstOrDefault yields null when no item has that key.
            if (knittingViewOptionsViewModel.ShowRasterformSymbols &&
                formMarkKey.Key != Key16.Empty.Key)
            {
                var viewModel =
                    toolWindowManagerService.GetOrCreateToolWindowFormMarksViewModel(SinglePatternDataViewModel);
                viewModel.Show();

                var formMarksViewModel =
                    SinglePatternDataViewModel.TableFormMarksViewModel.Items.FirstOrDefault(itm =>
                        itm.Key.Key == formMarkKey
                            .Key);
                viewModel.ScrollAndSelectedItem(formMarksViewModel);
                success = true;
            }

            // Checked independently of the mark branch, so one key press can open both the form
            // marks and the form border color windows.
            if (knittingViewOptionsViewModel.ShowRasterformBorderColors &&
                formBorderColorKey.Key != Key16.Empty.Key)
            {
                var viewModel =
                    toolWindowManagerService.GetOrCreateToolWindowFormBorderColorViewModel(
                        SinglePatternDataViewModel);
                viewModel.Show();

                var formBorderColorViewModel =
                    SinglePatternDataViewModel.TableFormBorderColorViewModel.Items.FirstOrDefault(itm =>
                        itm.Key.Key == formBorderColorKey.Key);
                viewModel.ScrollAndSelectedItem(formBorderColorViewModel);
                success = true;
            }


            // True when the base handled the key or at least one window was opened.
            return success;
        }

        /// <summary>
        /// Assigns the stitch lengths found in the selection to the group with NPGK index
        /// npgkIndexToAssign, creating that group when createIfNotExist is set and it is missing.
        /// Keys are resolved to table items and the user is asked about items already in a group;
        /// only then is a transaction opened for the changes.
        /// </summary>
        private void AssignStitchLengthInSelectionToStitchLengthGroup(ushort npgkIndexToAssign,
            bool createIfNotExist)
        {
            var stitchlengthKeysToAdd = SearchStitchLengthInSelection();

            // Nothing found, do nothing
            if (!stitchlengthKeysToAdd.Any())
            {
                return;
            }

            // Keys with no matching item in the project's stitch length table are dropped without
            // notice; for keys A and B where only A has an item, only A's item goes on.
            var stitchLengthsToAdd = new List<ITableItemStitchLengthViewModel>();
            foreach (var stitchLengthKey in stitchlengthKeysToAdd)
            {
                var stitchLengthView = PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(
                    itm => itm.Key.Equals(stitchLengthKey));

                if (stitchLengthView is not null)
                {
                    stitchLengthsToAdd.Add(stitchLengthView);
                }
            }

            // Nothing found, show a message
            if (!stitchLengthsToAdd.Any())
            {
                // Reached when keys were found but none of them matched a table item.
                var errorCaption = Translation["Error"].ToString();
                PhxMessageBox.Show(Translation["DesignDrawingView_ContextMenu_CreateNewStitchLengthGroupFromSelectionCommand_NoStitchLengthFound"].ToString(),
                    errorCaption,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Any non-empty group key counts as a conflict, including when the item is already in
            // the target group.
            var stitchLengthsInOtherNpkg = new List<ITableItemStitchLengthViewModel>();

            foreach (var stitch in stitchLengthsToAdd)
            {
                if (!stitch.TableItemStitchLengthGroupKey.Equals(Key16.Empty))
                {
                    stitchLengthsInOtherNpkg.Add(stitch);
                }
            }

            if (stitchLengthsInOtherNpkg.Any())
            {
                var title = Translation["DesignDrawingView_ContextMenu_CreateNewStitchLengthGroupFromSelectionCommand"].ToString();
                var message = Translation["DesignDrawingView_ContextMenu_AssignStitchLengthGroupFromSelectionCommand_Duplicate_Part1"].ToString();
                var message2 = Translation["DesignDrawingView_ContextMenu_AssignStitchLengthGroupFromSelectionCommand_Duplicate_Part2"].ToString();
                // Builds one line per conflicting item; an item with NpIndex 3 in group 2 gives
                // "NP 3 - description", a tab, " NPGK (2)" and a newline.
                var npkgAndStitchInfoMessage = "";

                foreach (var stitchInfo in stitchLengthsInOtherNpkg)
                {
                    npkgAndStitchInfoMessage += "NP ";
                    npkgAndStitchInfoMessage += stitchInfo.NpIndex;
                    npkgAndStitchInfoMessage += " - ";
                    npkgAndStitchInfoMessage += stitchInfo.MainNodeViewModel.Description;
                    npkgAndStitchInfoMessage += "\t";
                    npkgAndStitchInfoMessage += " NPGK (";
                    npkgAndStitchInfoMessage += stitchInfo.TableItemStitchLengthGroupViewModel.NpgkIndex;
                    npkgAndStitchInfoMessage += ")";
                    npkgAndStitchInfoMessage += Environment.NewLine;
                }

                // Do we want to remove them from the old Stitch Length group and create a new one
                var outcome = PhxMessageBox.Show(message + Environment.NewLine + Environment.NewLine +
                                                 npkgAndStitchInfoMessage + Environment.NewLine + message2, title,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // Yes keeps the conflicting items so they are moved to the target group, No keeps
                // them in their old groups by dropping them from the list, and Cancel ends the
                // method before anything changes.
                switch (outcome)
                {
                    case MessageBoxResult.Yes: //Do nothing - noting to do
                        break;
                    case MessageBoxResult.Cancel: //No action
                        return;
                    case MessageBoxResult.No: //Remove item from existing group
                        foreach (var itmToRemove in stitchLengthsInOtherNpkg)
                        {
                            stitchLengthsToAdd.Remove(itmToRemove);
                        }

                        break;
                }
            }

            // After No, the list is empty when every found item was already grouped, and nothing
            // is changed.
            if (!stitchLengthsToAdd.Any())
            {
                return;
            }

            // Opened only after the dialogs, so a cancelled run creates no transaction; the using
            // declaration disposes it when the method returns, grouping any group creation and all
            // key writes into one unit.
            using var undo =
                new TransactionUnit(TransactionId.OpenDocumentOnlyState | TransactionId.HashView,
                    true);

            var stitchLengthGroupDataTable =
                PatternProjectDataViewModel.TableStitchLengthGroupViewModel.DataTable;
            // The group is matched by NpgkIndex, not by key.
            var npgkItem = stitchLengthGroupDataTable.FirstOrDefault(itm =>
                itm.NpgkIndex == npgkIndexToAssign);
            if (createIfNotExist && npgkItem is null)
            {
                // A new group gets a key built from the same index, so index 5 yields Key16(5)
                // with NpgkIndex 5.
                var npgk = stitchLengthGroupDataTable.CreateItem();
                npgk.Key = new Key16(npgkIndexToAssign);
                npgk.NpgkIndex = npgkIndexToAssign;
                stitchLengthGroupDataTable.Add(npgk);
                npgkItem = npgk;
            }

            // Only reachable when createIfNotExist is false and the group is missing; both callers
            // here pass true.
            if (npgkItem is null)
            {
                return;
            }

            // Each item's group key is overwritten, which also moves items out of any previous
            // group.
            foreach (var itm in stitchLengthsToAdd)
            {
                itm.TableItemStitchLengthGroupKey = npgkItem.Key;
            }
        }

        /// <summary>
        /// Maps the state data to its single pattern view model; returns null for
        /// non-single-pattern state or when the project has no pattern collection.
        /// </summary>
        private ISinglePatternDataViewModel GetSinglePatternDataViewModel(IStateDataBase stateDataBase)
        {
            if (stateDataBase is ISinglePatternStateDataBase singlePatternStateDataBase)
            {
                var singlePattern = singlePatternStateDataBase.SinglePattern;
                return PatternProjectDataViewModel.PatternCollectionViewModel?.GetSinglePatternViewModel(
                    singlePattern);
            }

            return null;
        }

        // Create new stitch length group
        private void OnCreateNewStitchLengthGroupFromSelectionCommandExecute()
        {
            var stitchLengthGroupDataTable =
                PatternProjectDataViewModel.TableStitchLengthGroupViewModel.DataTable;

            // Asks the group table for the next unused index; no value means no free group is
            // left.
            var npgkIndex = stitchLengthGroupDataTable.GetNextFreeNpgkIndex();

            if (!npgkIndex.HasValue)
            {
                //No free Stitch Length group found show a message
                var caption = Translation["Error"].ToString();
                PhxMessageBox.Show(Translation["DesignDrawingView_ContextMenu_CreateNewStitchLengthGroupFromSelectionCommand_NoFreeGroup"]
                        .ToString(),
                    caption,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // HasValue was checked above, so the explicit conversion to ushort always has a value
            // here.
            AssignStitchLengthInSelectionToStitchLengthGroup((ushort)npgkIndex, true);
        }

        // Can execute 
        private bool OnCreateStitchLengthGroupFromSelectionCommandCanExecute(ushort npgkIndex)
        {
            // The group index is ignored; the command is enabled whenever the state data has a
            // selection.
            return StateData?.IsSelected ?? false;
        }

        // Execute
        private void OnCreateStitchLengthGroupFromSelectionCommandExecute(ushort npgkIndex)
        {
            // Unlike the new-group command, the caller chooses the index, and a missing group with
            // that index is created.
            AssignStitchLengthInSelectionToStitchLengthGroup(npgkIndex, true);
        }

        // Remove stitchlengths in selection from NPGK
        private void OnRemoveStitchLengthGroupFromSelectionCommandExecute()
        {
            // Uses the same selection search as the assign path.
            var stitchlengthKeys = SearchStitchLengthInSelection();

            if (!stitchlengthKeys.Any())
            {
                //No stitch length found in the selection, show a message
                var caption = Translation["Error"].ToString();
                PhxMessageBox.Show(Translation["DesignDrawingView_ContextMenu_CreateNewStitchLengthGroupFromSelectionCommand_NoStitchLengthFound"].ToString(),
                    caption,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // All group keys cleared below form one transaction, disposed when the method returns;
            // the user is not asked to confirm before removal.
            using var undo =
                new TransactionUnit(TransactionId.OpenDocumentOnlyState | TransactionId.StitchLengthsTable,
                    true);

            var stitchLengthTableViewModel = PatternProjectDataViewModel.TableStitchLengthViewModel;
            // Each key is looked up in the stitch length table; keys without an item are skipped,
            // and found items get Key16.Empty, the same empty value the assign path tests for "no
            // group".
            foreach (var stitchLengthViewModel in stitchlengthKeys.Select(keys => stitchLengthTableViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(keys))))
            {
                if (stitchLengthViewModel is not null)
                {
                    stitchLengthViewModel.TableItemStitchLengthGroupKey = Key16.Empty;
                }
            }
        }

        /// <summary>
        /// Open the resize design pattern or resize pattern dialog
        /// </summary>
        private void OnResizePatternExecute()
        {
            // Every step is null-conditional; without a current single pattern design state no
            // dialog opens.
            var designState = PatternProjectDataViewModel?.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.DesignState;
            if (designState is not null)
            {
                if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.JacquardDesign (no such project kind here) */)
                {
                    var resizeDesignPatternDialog = DependencyInjectionFactory.GetInstance<IResizeDesignPatternDialog>();
                    resizeDesignPatternDialog.Init(designState);
                    resizeDesignPatternDialog.DoModal(Application.Current.MainWindow,false); 
                    resizeDesignPatternDialog.Cleanup();
                    return;
                }

                // The dialog is shown modally over the main window and cleaned up after it closes.
                var resizePatternDialog = DependencyInjectionFactory.GetInstance<IResizePatternDialog>();
                resizePatternDialog.Init(designState);
                resizePatternDialog.DoModal(Application.Current.MainWindow, false);
                resizePatternDialog.Cleanup();
            }
        }

        /// <summary>
        /// The form border color table can be opend
        /// </summary>
        private bool OpenFormBorderColorTableCommandCanExecute(object obj)
        {
            // The table cannot be opened while no single pattern data view model is set.
            return SinglePatternDataViewModel is not null && !SinglePatternDataViewModel.HasPendingForms;
        }

        // Open window for form border color tables
        private void OpenFormBorderColorTableCommandExecute()
        {
            // Reads the form border color key of the cell at the validated actioned mouse
            // position, not the live position used by the hotkey path.
            var (_, _, formBorderColorKey, _, _) = GetFormDataAtPosition(StateData,
                CurrentActionedMousePositionInStateRowColumIndex_Validated);

            // The window is shown even when the cell has no form border color.
            ApplicationService.ToolWindowManagerService
                .GetOrCreateToolWindowFormBorderColorViewModel(SinglePatternDataViewModel).Show();
            // Only a non-empty key is looked up and selected in the window.
            if (formBorderColorKey.Key != Key16.Empty.Key)
            {
                var formBorderColorViewModel =
                    SinglePatternDataViewModel.TableFormBorderColorViewModel.Items.FirstOrDefault(itm =>
                        itm.Key.Key == formBorderColorKey
                            .Key);

                // Open tool and select current row
                ApplicationService.ToolWindowManagerService
                    ?.GetOrCreateToolWindowFormBorderColorViewModel(SinglePatternDataViewModel)
                    .ScrollAndSelectedItem(formBorderColorViewModel);
            }
        }

        /// <summary>
        /// The form marks table can be opend
        /// </summary>
        private bool OpenFormMarksTableCommandCanExecute(object obj)
        {
            // Requires single pattern data and no pending forms, the same rule as for the form
            // border color table.
            return SinglePatternDataViewModel is not null && !SinglePatternDataViewModel.HasPendingForms;
        }

        // Open window for form mark tables
        private void OpenFormMarksTableCommandExecute()
        {
            // Reads the form mark key at the actioned position; the window below is shown whether
            // or not the cell has a mark.
            var (_, _, _, formMarkKey, _) = GetFormDataAtPosition(StateData,
                CurrentActionedMousePositionInStateRowColumIndex_Validated);
            ApplicationService.ToolWindowManagerService
                .GetOrCreateToolWindowFormMarksViewModel(SinglePatternDataViewModel).Show();

            if (formMarkKey.Key != Key16.Empty.Key)
            {
                var formMarksViewModel =
                    SinglePatternDataViewModel.TableFormMarksViewModel.Items.FirstOrDefault(itm =>
                        itm.Key.Key == formMarkKey.Key);

                // Open tool and select current row
                ApplicationService.ToolWindowManagerService
                    ?.GetOrCreateToolWindowFormMarksViewModel(SinglePatternDataViewModel)
                    .ScrollAndSelectedItem(formMarksViewModel);
            }
        }

        /// <summary>
        /// The jacquard table can be opend
        /// </summary>
        private bool OpenJacquardTableCommandCanExecute(object obj)
        {
            // Always enabled, unlike the form table commands.
            return true;
        }

        // Show user the Jacquard table
        private void OpenJacquardTableCommandExecute()
        {
            // The jacquard item is resolved from the actioned position, then the helper opens the
            // table and selects it.
            var jacquardKeyViewModelToSelect = GetJacquardToSelect(CurrentActionedMousePositionInStateRowColumIndex_Validated);
                    
            // Open tool and select current row
            JacquardHelper.OpenJacquardTableAndSelectItem(this, jacquardKeyViewModelToSelect);
        }

        /// <summary>
        /// Collects the distinct stitch length keys in the current selection, taken from the
        /// control data of selected rows and from the needle data of selected needles or columns;
        /// the list is empty when nothing is selected.
        /// </summary>
        private List<Key16> SearchStitchLengthInSelection()
        {
            // When the raster image has a filter, only its filtered rows are searched; otherwise
            // all rows of the state data.
            var rows = RasterImage?.Filter?.GetFilteredRows() ?? StateData.Rows.ToArray();
            var stitchlengthKeysToAdd = new List<Key16>();

            // Selected columns are gathered once; if any exist, every row is scanned needle by
            // needle.
            var columnsSelected = StateData.Columns.Where(itm => itm.IsColumnSelected).ToList();

            foreach (var row in rows)
            {
                // A selected row contributes its front and rear control data keys, whichever have
                // a value.
                if (row.IsRowSelected)
                {
                    //Control data is selected, use the keys from the control data
                    var sl1Keys = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                    var sl2Keys = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

                    if (sl1Keys.Key.HasValue)
                    {
                        stitchlengthKeysToAdd.Add(sl1Keys.Key.Value);
                    }

                    if (sl2Keys.Key.HasValue)
                    {
                        stitchlengthKeysToAdd.Add(sl2Keys.Key.Value);
                    }
                }

                var stitchLengthSelection =
                    row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                // A row is scanned at needle level when any of its needles carries the Selection
                // flag or any column is selected.
                var hasSelection = stitchLengthSelection.Occurrences.Any(occurrence => occurrence.HasFlag(SelectionKind.Selection));
                if (hasSelection || columnsSelected.Any())
                {
                    var itemSl1 =
                        row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
                    var itemSl2 =
                        row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);


                    // A needle counts when its column is selected or its own selection entry has
                    // the Selection flag.
                    for (var nnIndex = 0; nnIndex < StateData.NrOfNeedles; ++nnIndex)
                    {
                        bool isSelected = StateData.GetColumnByIndex(nnIndex).IsColumnSelected;
                        if (!isSelected)
                        {
                            isSelected = stitchLengthSelection[nnIndex].HasFlag(SelectionKind.Selection);
                        }

                        if (isSelected)
                        {
                            // Get stitch length in selection, check if cd or nd
                            // Only add valid keys!
                            var sl1Key = itemSl1[nnIndex];
                            var sl2Key = itemSl2[nnIndex];
                            // A needle key of 0 is replaced by the row's control data key when
                            // that has a value; front index 0 with control data front key 7 adds
                            // 7.
                            if (sl1Key.Key == 0)
                            {
                                var sl1KeyCd = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                                if (sl1KeyCd.Key.HasValue)
                                {
                                    sl1Key = sl1KeyCd.Key.Value;
                                }
                            }

                            if (sl2Key.Key == 0)
                            {
                                var sl2KeyCd = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                                if (sl2KeyCd.Key.HasValue)
                                {
                                    sl2Key = sl2KeyCd.Key.Value;
                                }
                            }

                            // Both the front and the rear key of every counted needle are added.
                            stitchlengthKeysToAdd.Add(sl1Key);
                            stitchlengthKeysToAdd.Add(sl2Key);
                        }
                    }
                }
            }

            // Removes duplicates gathered from many needles and rows; Distinct keeps the order of
            // first occurrence.
            stitchlengthKeysToAdd = stitchlengthKeysToAdd.Distinct().ToList();

            return stitchlengthKeysToAdd;
        }
    }
}
