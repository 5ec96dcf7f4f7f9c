/*
 * Drives a data-grid table of jacquard items. It builds the grid columns, keeps a live-sorted view
 * of the wrapped rows, and exposes commands that combine, copy, delete, select or remove jacquards
 * across the project's states through the injected ICreateDesignJacquard business object. The
 * constructor gathers design, technic and pattern element states into `states` and listens to
 * their TableChanged events, which drop the lazily built lists of single patterns and pattern
 * elements that use the selected jacquard. Grid selection flows through SelectionChanged into
 * SelectedItem, which refreshes both color sequence controllers and those lists. Groups of rows
 * with equal attributes are cached, patched on collection changes and invalidated around
 * copy-paste transactions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Extensions;
using Phx.Components.Business;
using Phx.Components.Business.Inputs;
using Phx.Components.Business.Rasterization;
using Phx.Components.Business.ZebraPatterns;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Pattern.CreateSpacer.Contracts;
using Phx.Components.Data.PatternData.ProtocolHandler;
using Phx.Components.Data.PatternData.Pattern.Order;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.PatternProject.Port;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.Base;
using Phx.Components.Data.PatternData.Tables.Base.Header;
using Phx.Components.Data.PatternElementState;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Model.Attributes.TableAttributes;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.SyntaxEditor.Model;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Model;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.Dialogs.Common.ColorSelection.Model;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Base.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base.Packers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.JacquardColorSequence;
using Phx.Components.UI.VmControls.Common.Helpers;
using static Phx.Components.UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Common.Controls.RepositoryCollection.Elements.ColorCollection.Dialog.GroupOfVariationsSections;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.BlockMode;
using Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;
using Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.RowStates;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.ViewManager.DocumentWindows.DrawingView;
using Phx.Components.ViewModelFactory.ViewManager.DocumentWindows.DrawingView.PatternCollectionView;
using Phx.Components.ViewModelFactory.ViewManager.DocumentWindows.DrawingView.ProjectView;
using Phx.Components.ViewModelFactory.ViewManager.DocumentWindows.DrawingView.StateDataView;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard
{
    /// <summary>
    /// Closes the generic table base over the jacquard table, item, item view model and wrapper
    /// types. The class is not partial, so InternalItems, SelectedDataGridItems,
    /// SelectedDataGridCells, DummyItem, ColumnsSource, TableBaseViewModel and
    /// PatternProjectDataViewModel, used throughout without being declared here, come from that
    /// base.
    /// </summary>
    [HelpTopic(HelpTopicId.PatternData_TableJacquardControlViewModel)]
    public class TableJacquardControlViewModel : TableBaseControlViewModel<ITableRefJacquard, ITableItemRefJacquard, ITableItemJacquardViewModel, TableItemJacquardWrapperViewModel>
    {
        /// <summary>
        /// Names the two block colors of a row that the single shared ColorSelectionViewModel can
        /// edit. GetColorSelectionViewModel stores the chosen slot, and OnSelectedColorChanged uses
        /// it to decide whether a picked key goes into NetPickupBlockColorKey or
        /// NetEndBlockColorKey.
        /// </summary>
        public enum JacquardColors
        {
            NetPickupColor,
            NetEndColor,
        }

        #region EnumColumns

        /// <summary>
        /// Identifies each grid column. CreateColumns hands these values to the column wrappers and
        /// later casts ColumnIdentification back to this enum to decide which columns keep their
        /// own pick handler. Columns for ColorSequence2 through OffsetY, NetBackNarrowerWidth and
        /// the block, intarsia and system sequence members are only created when the project kind
        /// is not Design.
        /// </summary>
        private enum JacquardColumns
        {
            SortIndex,
            IsInGlobalStatus,
            Key,
            ColorTableColorKey,
            ColorPicker,
            KnittingElement,
            ColorSequence1,
            ColorSequence2,
            StitchLengthUsage,
            OffsetX,
            OffsetY,
            NetBackNarrowerWidth,
            PictureSide,
            BlockJacquardStartKnittingElement,
            BlockJacquardStartColor,
            BlockJacquardEndKnittingElement,
            BlockJacquardEndColor,
            IntarsiaJacquardStartKnittingElement,
            SystemSequence,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Dirty flag for groupsOfItemsWithSameAttributes. While it is false, the next read of
        /// GroupsOfItemsWithSameAttributes runs a full rebuild; it starts false, so the first read
        /// always builds the groups from scratch.
        /// </summary>
        private bool areGroupsValid;
        /// <summary>
        /// Computed in SelectionChanged: true only when more than one row is selected and every
        /// selected jacquard is among the items with the same attributes as the first selected row.
        /// CombineSelectedJacquardsCommand reads this flag as its CanExecute result instead of
        /// recomputing it.
        /// </summary>
        private bool allSelectedJacquardItemsHasSameAttributes;
        /// <summary>
        /// Backing field of SelectedItem: the one row whose color sequences and usage lists are
        /// shown. It is null when nothing or rows from more than one item are selected.
        /// </summary>
        private TableItemJacquardWrapperViewModel selectedItem;
        /// <summary>
        /// Each list holds jacquards that share their attributes; only lists with two or more
        /// entries are kept. List does not override Equals, so the set compares lists by reference,
        /// which lets a specific group be removed with Remove.
        /// </summary>
        private readonly HashSet<List<ITableItemRefJacquard>> groupsOfItemsWithSameAttributes = new HashSet<List<ITableItemRefJacquard>>();
        /// <summary>
        /// Backing field of IsSelectSelectedJacquardsInPatternActive. While true, every selection
        /// change in the grid is mirrored into the open pattern views unless
        /// suppressSelectSelectedJaqcuardsInPattern is set.
        /// </summary>
        private bool isSelectSelectedJacquardsInPatternActive;
        /// <summary>
        /// States whose UsedInformation.TableChanged is handled here and which are searched when
        /// building the usage lists. Filled in the constructor, kept current by
        /// OnSinglePatternsCollectionChanged and OnPatternElementCollectionChanged, and emptied in
        /// Cleanup for Pattern projects.
        /// </summary>
        private readonly List<IStateDataBase> states = new List<IStateDataBase>();
        /// <summary>
        /// Cached result of SinglePatternDataViewModels for the current SelectedItem. Null means
        /// stale; the getter rebuilds it on the next read.
        /// </summary>
        private SinglePatternDataWrapperViewModel[] cachedSinglePatternDataViewModel;
        /// <summary>
        /// Cached result of PatternElementDataViewModels. Null means stale; the getter rebuilds it
        /// on the next read when a row is selected.
        /// </summary>
        private IPatternElementLocalViewModel[] cachedPatternElementDataViewModel;
        /// <summary>
        /// Row that the shared color popup currently writes into; set by GetColorSelectionViewModel
        /// and read by OnSelectedColorChanged.
        /// </summary>
        private TableItemJacquardWrapperViewModel currentColorSelectionItem;
        /// <summary>
        /// Which block color of currentColorSelectionItem a picked color is stored in.
        /// </summary>
        private JacquardColors currentColorSelectionSlot;
        /// <summary>
        /// One selector helper per knitting element column, shared by all rows rather than created
        /// per row. The Get...KeHelper methods hand them out after clearing their change handlers.
        /// </summary>
        private KnittingActionSelectorHelper jacquardKeHelper;
        private KnittingActionSelectorHelper blockJacquardStartKeHelper;
        private KnittingActionSelectorHelper blockJacquardEndKeHelper;
        private KnittingActionSelectorHelper intarsiaJacquardStartKeHelper;
        /// <summary>
        /// Set while OnRemoveJacquardCommandExecute changes jacquards, so that selection changes
        /// raised meanwhile do not push the selection into the pattern views.
        /// </summary>
        private bool suppressSelectSelectedJaqcuardsInPattern;

        #endregion

        #region Properties

        /// <summary>
        /// Bound by the ColorPicker column through ParentViewModel.ChangeColorCommand; the row
        /// itself is passed as the IChangeableColor parameter.
        /// </summary>
        public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

        /// <summary>
        /// Enabled whenever at least one group of equal jacquards exists; merges every group in one
        /// transaction.
        /// </summary>
        public ActionCommand CombineAllIdenticalJacquardsInPatternCommand { get; }

        /// <summary>
        /// Enabled only by allSelectedJacquardItemsHasSameAttributes, so the user must first select
        /// two or more equal jacquards.
        /// </summary>
        public ActionCommand CombineSelectedJacquardsCommand { get; }

        /// <summary>
        /// Parameterized by the usage row in the single pattern list; replaces the selected
        /// jacquard in that one design state with a duplicate.
        /// </summary>
        public ActionCommand<SinglePatternDataWrapperViewModel> CreateCopyOfJacquardInSinglePatternCommand { get; }

        public ActionCommand<IPatternElementLocalViewModel> CreateCopyOfJacquardInPatternElementCommand { get; }

        public ActionCommand<SinglePatternDataWrapperViewModel> DeleteJacquardInSinglePatternCommand { get; }

        public ActionCommand<IPatternElementLocalViewModel> DeleteJacquardInPatternElementCommand { get; }

        /// <summary>
        /// Runs the base PasteCellCommand inside a CopyPasteTable transaction, which in turn
        /// triggers the group invalidation in OnTransactionStarted and OnTransactionClosed.
        /// </summary>
        public ActionRibbonCommand PasteCellWrapperCommand { get; }

        /// <summary>
        /// Pushes the grid selection into the open design and pattern element views; also run
        /// automatically while IsSelectSelectedJacquardsInPatternActive is on.
        /// </summary>
        public ActionCommand SelectJacquardInPatternCommand { get; }

        public ActionCommand SelectJacquardWithSameAttributesCommand { get; }

        public ActionCommand SelectUnusedJacquardsCommand { get; }

        /// <summary>
        /// Opens the design view of the single pattern if the jacquard is used in its design state,
        /// otherwise its technic view.
        /// </summary>
        public ActionCommand<SinglePatternDataWrapperViewModel> ShowDesignViewCommand { get; }

        public ActionCommand<IPatternElementLocalViewModel> ShowPatternElementViewCommand { get; }

        /// <summary>
        /// Opens the knitting element behind the first selected cell; works for the plain jacquard
        /// column and for the block and intarsia columns.
        /// </summary>
        public ActionRibbonCommand OpenKnittingElementCommand { get; }

        /// <summary>
        /// The one color selection popup model shared by every row's block start and block end
        /// color cells; GetColorSelectionViewModel retargets it before each use.
        /// </summary>
        private ColorSelectionViewModel ColorSelectionViewModel { get; }

        #endregion

        #region PUBLIC
        #region ActionCommand

        /// <summary>
        /// Opens the modal color dialog preset with the row's current color. The color is written
        /// back only when the dialog ends with Ok; any other exit leaves the row unchanged. The
        /// method is static because it only works on its argument.
        /// </summary>
        private static void OnChangeColorCommandExecute(IChangeableColor changeableColor)
        {
            IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            dialog.SelectedColor = changeableColor.Color;
            dialog.DoModal(Application.Current.MainWindow, true);
            if (dialog.ExitState == DialogExitState.Ok)
            {
                changeableColor.Color = dialog.SelectedColor;
            }
        }

        #region OnCombineAllIdenticalJacquardsInPatternCommand
        /// <summary>
        /// Merges every group of jacquards with equal attributes into one jacquard each, after a
        /// single confirmation if a group occurs in color arrangements that do not all hold the
        /// same jacquards.
        /// </summary>
        private void OnCombineAllIdenticalJacquardsInPatternCommandExecute()
        {
            // Collects every state whose references may need rewriting: the design state of each
            // single pattern, each pattern element state, each color arrangement state, and the
            // states shown in open Design and ColorArrangement views. The HashSet keeps a state
            // that is both in a collection and in an open view only once.
            HashSet<IStateDataBase> statesToCheck = new HashSet<IStateDataBase>();
            IPatternProjectData patternProjectDataModel = this.PatternProjectDataViewModel.PatternProjectData;
            IPatternCollection patternCollection = patternProjectDataModel.PatternCollection;

            // PatternCollection can be null; then design states come only from the open views.
            if (patternCollection != null)
            {
                foreach (IDesignStateData beh in patternCollection.Orders.SelectMany(orderData => orderData.SinglePatterns.Select(singlePatternData => singlePatternData.DesignState)))
                {
                    statesToCheck.Add(beh);
                }
            }
            foreach (IPatternElementStateData patternElementState in patternProjectDataModel.PatternElementCollection.PatternElements.Select(patternElementData => patternElementData.StateData))
            {
                statesToCheck.Add(patternElementState);
            }
            foreach (IColorArrangementStateData colorArrangementState in patternProjectDataModel.ColorArrangementCollection.ColorArrangements.Select(colorArrangementData => colorArrangementData.StateData))
            {
                statesToCheck.Add(colorArrangementState);
            }
            IDocumentWindowStateDataViewModelBase[] allOpenStateDataViews = TableJacquardControlViewModel.GetAllOpenStateDataViews();
            foreach (var stateDataView in allOpenStateDataViews.Where(x => x.StateData?.StateKind == StateKind.Design))
            {
                statesToCheck.Add(stateDataView.StateData);
            }
            // OfType drops any ColorArrangement view whose StateData is not a color arrangement
            // state, so only IColorArrangementStateData reaches the set from this loop.
            foreach (var cas in allOpenStateDataViews.Where(x => x.StateData?.StateKind == StateKind.ColorArrangement).Select(x => x.StateData).OfType<IColorArrangementStateData>())
            {
                statesToCheck.Add(cas);
            }
            // Means "go on" rather than "show": it stays true unless the user answers No. The loop
            // stops at the first group that fails the color arrangement check, so at most one
            // message box appears, and a Yes then covers every group, including the ones not
            // checked yet.
            bool showWarnings = true;
            foreach (List<ITableItemRefJacquard> group in this.GroupsOfItemsWithSameAttributes.ToArray())
            {
                // Only the color arrangement states are passed here; the check is about whether
                // the group's keys occur together in the same color arrangement.
                bool jacInCa = JacquardBusiness.AreJacquardInSameCA(group.Select(j => j.Key), statesToCheck.OfType<IColorArrangementStateData>().ToArray());
                if (!jacInCa)
                {
                    string title = Translation[Constants.Literal.Text.ComnbineJacquard_MessageBoxTitle_CombineJacquards].ToString();
                    showWarnings = (PhxMessageBox.Show(Translation[Constants.Literal.Text.ComnbineJacquard_MessageBoxDescription_SomeJacquardsAreOccuringInCa].ToString(), title,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes);
                    break;
                }
            }
            if (showWarnings)
            {
                // All groups are merged inside one transaction, so the whole merge is one unit.
                // ToArray iterates a snapshot, so changes to the group set made while combining do
                // not disturb the loop.
                using (new TransactionUnit(TransactionId.PD_ConbineAllJacquardsInPattern))
                {
                    foreach (List<ITableItemRefJacquard> group in this.GroupsOfItemsWithSameAttributes.ToArray())
                    {
                        // Each group's keys go in together; the full set of collected states is
                        // passed so the references in all of them are rewritten.
                        JacquardBusiness.CombineJacquards(group.Select(j => j.Key), true, statesToCheck.ToArray());
                    }
                }
                // The usage lists are dropped and the bindings notified after the transaction, so
                // the lists rebuild against the merged keys.
                ResetCacheOfSinglePatternDataViewModels();
                ResetCacheOfPatternElementDataViewModels();
                OnPropertyChanged(() => this.SinglePatternDataViewModels);
                OnPropertyChanged(() => this.PatternElementDataViewModels);
            }
        }
        #endregion

        #region OnCombineSelectedJacquardsCommand
        /// <summary>
        /// Merges only the selected rows. It gathers states the same way as the combine-all command
        /// and then runs one color arrangement check for the whole selection.
        /// </summary>
        private void OnCombineSelectedJacquardsCommandExecute()
        {
            HashSet<IStateDataBase> statesToCheck = new HashSet<IStateDataBase>();
            IPatternProjectData projectModel = this.PatternProjectDataViewModel.PatternProjectData;
            IPatternCollection patternCollection = projectModel.PatternCollection;

            if (patternCollection != null)
            {
                patternCollection.Orders.SelectMany(d => d.SinglePatterns).Select(_ => _.DesignState).ForEach(d => { statesToCheck.Add(d); });
            }

            projectModel.PatternElementCollection.PatternElements.Select(d => d.StateData).ForEach(d => { statesToCheck.Add(d); });

            projectModel.ColorArrangementCollection.ColorArrangements.Select(d => d.StateData).ForEach(d => { statesToCheck.Add(d); });

            var allOpenStateDataViews = TableJacquardControlViewModel.GetAllOpenStateDataViews();

            allOpenStateDataViews.Where(x => x.StateData?.StateKind == StateKind.Design).ForEach(x => { statesToCheck.Add(x.StateData); });
            // Here every ColorArrangement view's StateData is added without a type filter; the
            // OfType in the check below still passes only color arrangement states to
            // AreJacquardInSameCA.
            allOpenStateDataViews.Where(x => x.StateData?.StateKind == StateKind.ColorArrangement).ForEach(d => { statesToCheck.Add(d.StateData); });

            // The command is enabled only when allSelectedJacquardItemsHasSameAttributes is true,
            // so these items are two or more jacquards sharing the first selected row's
            // attributes.
            ITableItemRefJacquard[] items = this.SelectedItems.Select(m => m.ItemViewModel.DataItem).ToArray();
            bool showWarnings = true;
            // One check for the whole selection; a No to the warning cancels the merge, and
            // nothing is changed.
            bool jacInCa = JacquardBusiness.AreJacquardInSameCA(items.Select(j => j.Key), statesToCheck.OfType<IColorArrangementStateData>().ToArray());
            if (!jacInCa)
            {
                string title = Translation[Constants.Literal.Text.ComnbineJacquard_MessageBoxTitle_CombineJacquards].ToString();
                showWarnings = (PhxMessageBox.Show(Translation[Constants.Literal.Text.ComnbineJacquard_MessageBoxDescription_SomeJacquardsAreOccuringInCa].ToString(), title,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes);
            }
            if (showWarnings)
            {
                using (new TransactionUnit(TransactionId.PD_ConbineSelectedJacquards))
                {
                    JacquardBusiness.CombineJacquards(items.Select(j => j.Key), true, statesToCheck.ToArray());
                }
            }
        }
        #endregion

        #region OnCreateCopyOfJacquardInSinglePatternCommand
        /// <summary>
        /// Allows a copy only when the selected jacquard is used in more than one place. It is
        /// false with no selected row, when both usage lists are null, and when the target pattern
        /// uses the jacquard only in its technic state. Example: one single pattern and one pattern
        /// element give 1 + 1 = 2 &gt; 1, so true; a single use gives 1 &gt; 1, false. If only one
        /// list is null its count is null, the lifted sum is null and the comparison yields false.
        /// </summary>
        private bool OnCreateCopyOfJacquardInSinglePatternCommandCanExecute(SinglePatternDataWrapperViewModel singlePatternDataWrapperViewModel)
        {
            if (this.selectedItem == null)
            {
                return false;
            }
            if (this.SinglePatternDataViewModels == null && this.PatternElementDataViewModels == null)
            {
                return false;
            }
            if (singlePatternDataWrapperViewModel.IsJacquardInDesignState == false && singlePatternDataWrapperViewModel.IsJacquardInTechnicState)
            {
                return false;
            }
            int? countOfSinglePatternDataViewModels = this.SinglePatternDataViewModels?.Count();
            int? countOfPatternElementDataViewModels = this.PatternElementDataViewModels?.Count();
            return  countOfSinglePatternDataViewModels + countOfPatternElementDataViewModels > 1;
        }

        /// <summary>
        /// Repeats the CanExecute guards because Execute can be called without them, then
        /// duplicates the selected jacquard and swaps the duplicate into the chosen design state.
        /// </summary>
        private void OnCreateCopyOfJacquardInSinglePatternCommandExecute(SinglePatternDataWrapperViewModel singlePatternDataWrapperViewModel)
        {
            if (this.selectedItem == null)
            {
                return;
            }
            
            if (singlePatternDataWrapperViewModel.IsJacquardInDesignState == false && singlePatternDataWrapperViewModel.IsJacquardInTechnicState)
            {
                return;
            }
            
            // Runs only when the selected row's data item belongs to a jacquard table; a null
            // DataItem fails the pattern match and nothing happens.
            if (this.selectedItem.ItemViewModel.DataItem?.Table is ITableRefJacquard)
            {
                using (new TransactionUnit(TransactionId.PD_CreateCopyOfJacquardInSinglePattern))
                {
                    var key = this.selectedItem.ItemViewModel.Key;
                    // Returns the key of the new jacquard; the check below treats a key value of 0
                    // as no copy made.
                    var jacKeyNew = this.JacquardBusiness.DuplicateAndReplaceJacquardInPattern(singlePatternDataWrapperViewModel.SinglePatternDataViewModel.DesignState, key);

                    if (jacKeyNew.Key != 0)
                    {
                        // First expects a row with the new key to exist in InternalItems by now;
                        // the grid selection is then replaced by that single row, which through
                        // SelectionChanged makes it the SelectedItem.
                        var newItem = this.InternalItems.First(m => jacKeyNew.Key == m.ItemViewModel.Key.Key);

                        this.SelectedDataGridItems.Clear();
                        this.SelectedDataGridItems.Add(newItem);
                    }
                }
            }
        }
        #endregion

        #region OnCreateCopyOfJacquardInPatternElementCommand

        /// <summary>
        /// Same count rule as the single pattern variant, but without the technic-state test
        /// because pattern elements have only one state here.
        /// </summary>
        private bool OnCreateCopyOfJacquardInPatternElementCommandCanExecute(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            if (this.selectedItem == null)
            {
                return false;
            }

            if (this.SinglePatternDataViewModels == null && this.PatternElementDataViewModels == null)
            {
                return false;
            }

            int? countOfSinglePatternDataViewModels = this.SinglePatternDataViewModels?.Count();
            int? countOfPatternElementDataViewModels = this.PatternElementDataViewModels?.Count();
            return  countOfSinglePatternDataViewModels + countOfPatternElementDataViewModels > 1;
        }

        /// <summary>
        /// Pattern element counterpart of the single pattern copy: duplicates the selected jacquard
        /// into the element's State and selects the new row when its key is not 0.
        /// </summary>
        private void OnCreateCopyOfJacquardInPatternElementCommandExecute(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            if (this.selectedItem == null)
            {
                return;
            }
            
            if (this.selectedItem.ItemViewModel.DataItem?.Table is ITableRefJacquard)
            {
                using (new TransactionUnit(TransactionId.PD_CreateCopyOfJacquardInPatternElement))
                {
                    var key = this.selectedItem.ItemViewModel.Key;
                    var jacKeyNew = this.JacquardBusiness.DuplicateAndReplaceJacquardInPattern(patternElementLocalViewModel.State, key);

                    if (jacKeyNew.Key != 0)
                    {
                        var newItem = this.InternalItems.First(m => jacKeyNew.Key == m.ItemViewModel.Key.Key);

                        this.SelectedDataGridItems.Clear();
                        this.SelectedDataGridItems.Add(newItem);
                    }
                }
            }
        }
        #endregion

        #region OnDeleteJacquardInSinglePatternCommand
        /// <summary>
        /// Removes the selected jacquard from one single pattern. A use in the design state takes
        /// priority and is handled by SetJacquardToIntarsia on that design state; only when the
        /// design state does not use it is the technic data removed by key, with the design state
        /// passed along. Afterwards just the single pattern list is dropped and rebound.
        /// </summary>
        private void OnDeleteJacquardInSinglePatternCommandExecute(SinglePatternDataWrapperViewModel singlePatternDataWrapperViewModel)
        {
            using (new TransactionUnit(TransactionId.PD_RemoveJacquardInSinglePattern))
            {
                if (singlePatternDataWrapperViewModel.IsJacquardInDesignState)
                {
                    this.JacquardBusiness.SetJacquardToIntarsia(this.SelectedItem.ItemViewModel.DataItem, true,
                        new IStateDataBase[] { singlePatternDataWrapperViewModel.SinglePatternDataViewModel.DesignState });
                }
                else if (singlePatternDataWrapperViewModel.IsJacquardInTechnicState)
                {
                    // A set with one key: the jacquard of the usage row, not necessarily the grid
                    // selection.
                    this.JacquardBusiness.RemoveJacuardsDataForTechnicStates(new HashSet<Key16>()
                        {
                            singlePatternDataWrapperViewModel.JacquardItemWrapperViewModel.ItemViewModel.Key
                        }, 
                        new[] { singlePatternDataWrapperViewModel.SinglePatternDataViewModel.DesignState }
                    );
                }
            }
            ResetCacheOfSinglePatternDataViewModels();
            OnPropertyChanged(() => this.SinglePatternDataViewModels);
            OnPropertyChanged(() => this.HasSinglePatternDataViewModels);
        }
        #endregion

        #region OnDeleteJacquardInPatternElementCommand

        /// <summary>
        /// Pattern element counterpart: converts the use in the element's State with
        /// SetJacquardToIntarsia and rebuilds only the pattern element list. It runs under the same
        /// transaction id as the single pattern delete.
        /// </summary>
        private void OnDeleteJacquardInPatternElementCommandExecute(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            using (new TransactionUnit(TransactionId.PD_RemoveJacquardInSinglePattern))
            {
                this.JacquardBusiness.SetJacquardToIntarsia(this.SelectedItem.ItemViewModel.DataItem, true,
                    new IStateDataBase[] { patternElementLocalViewModel.State });
            }
            ResetCacheOfPatternElementDataViewModels();
            OnPropertyChanged(() => this.PatternElementDataViewModels);
            OnPropertyChanged(() => this.HasPatternElementDataViewModels);
        }
        #endregion

        #region OnRemoveJacquardCommand
        /// <summary>
        /// Requires an initialized business object and at least one selected row.
        /// </summary>
        private bool OnRemoveJacquardCommandCanExecute(object obj)
        {
            return this.JacquardBusiness.IsInitialized && this.SelectedItems.Any();
        }

        /// <summary>
        /// Removes the selected jacquards from all design states, pattern element states and open
        /// design views. Color arrangements are not collected here. Items still referenced
        /// afterwards are reported with a warning instead of being removed silently.
        /// </summary>
        private void OnRemoveJacquardCommandExecute()
        {
            using (new TransactionUnit(TransactionId.PD_RemoveJacquardsInPattern))
            {
                HashSet<IStateDataBase> statesToCheck = new HashSet<IStateDataBase>();
                IPatternProjectData projectModel = this.PatternProjectDataViewModel.PatternProjectData;
                IPatternCollection patternCollection = projectModel.PatternCollection;

                if (patternCollection != null)
                {
                    patternCollection.Orders.SelectMany(spd => spd.SinglePatterns).ForEach(d => { statesToCheck.Add(d.DesignState); });
                }

                projectModel.PatternElementCollection.PatternElements.ForEach(d => { statesToCheck.Add((IStateDataBase)d.StateData); });

                var allOpenStateDataViews = TableJacquardControlViewModel.GetAllOpenStateDataViews();

                allOpenStateDataViews.Where(x => x.StateData?.StateKind == StateKind.Design).ForEach(x => { statesToCheck.Add(x.StateData); });

                ITableItemRefJacquard[] items = this.SelectedItems.Select(m => m.ItemViewModel.DataItem).ToArray();
                // The previous suppression value is saved and restored rather than set to false,
                // so a caller that already suppressed the mirroring keeps it suppressed.
                bool oldSuppressValue = this.suppressSelectSelectedJaqcuardsInPattern;
                this.suppressSelectSelectedJaqcuardsInPattern = true;
                // Returns the items that are still used in the states after the conversion; a
                // non-empty result triggers the warning below.
                ITableItemRefJacquard[] jacItemsUsedInStates = this.JacquardBusiness.SetJacquardsToIntarsia(items, statesToCheck.ToArray());
                // Skips the technic cleanup when nothing is selected or no state was found; only
                // design states are passed to it.
                if (items.Any() && statesToCheck.Any())
                {
                    this.JacquardBusiness.RemoveJacuardsDataForTechnicStates(items.Select(j => j.Key).ToHashSet(), statesToCheck.OfType<IDesignStateData>().ToArray());
                }
                this.suppressSelectSelectedJaqcuardsInPattern = oldSuppressValue;
                if (jacItemsUsedInStates.Any())
                {
                    PhxMessageBox.Show(Translation[Constants.Literal.Text.TableJacquardControl_MessageBoxDescription_OnlyNotReferencedJacItemCanBeRemovedFromTable].ToString(),
                        Translation[Constants.Literal.Text.TableJacquardControl_Button_RemoveJacquardInPattern].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        #endregion

        #region OnPasteCellWrapperCommand

        /// <summary>
        /// False when the base has no paste command, so the ribbon button is disabled rather than
        /// failing.
        /// </summary>
        private bool OnPasteCellWrapperCommandCanExecute(object parameter)
        {
            return this.PasteCellCommand != null && this.PasteCellCommand.CanExecute();
        }

        /// <summary>
        /// Also called by HandleHotKey for the paste hotkey; the transaction makes the paste a
        /// single unit.
        /// </summary>
        private void OnPasteCellWrapperCommandExecute()
        {
            using (new TransactionUnit(TransactionId.CopyPasteTable))
            {
                this.PasteCellCommand.Execute();
            }
        }

        #endregion

        #region  SelectJacquardInPatternCommand

        private void OnSelectJacquardInPatternCommandExecute()
        {
            this.SelectSelectedJacquardsInPattern();
        }

        /// <summary>
        /// Mirrors the grid selection into the open design and pattern element views and, if
        /// anything got selected, centers the active view on the first selected needle.
        /// </summary>
        private void SelectSelectedJacquardsInPattern()
        {
            // Views without StateData are skipped here; only Design and PatternElement states take
            // part.
            HashSet<IStateDataBase> statesToSelect = TableJacquardControlViewModel.GetAllOpenStateDataViews()
                .Where(x => x.StateData != null && (x.StateData.StateKind == StateKind.Design || x.StateData.StateKind == StateKind.PatternElement))
                .Select(x => x.StateData).ToHashSet();
            if (statesToSelect.Any())
            {
                // The business object is initialized from the first state in the set, whichever
                // kind it is; the set is not empty at this point.
                if (statesToSelect.First() is IDesignStateData designState)
                {
                    this.JacquardBusiness.Init(designState);
                }
                else if (statesToSelect.First() is IPatternElementStateData patternElementState)
                {
                    this.JacquardBusiness.Init(patternElementState);
                }
                bool jacquardsSelected = false;
                // With no selected rows nothing is selected in the pattern and no scrolling
                // happens.
                HashSet<Key16> jacsToSelect = this.SelectedItems.Select(m => m.ItemViewModel.Key).ToHashSet();
                if (jacsToSelect.Any())
                {
                    using (new TransactionUnit(TransactionId.PD_SelectJacquardInPattern))
                    {
                        jacquardsSelected = this.JacquardBusiness.SelectJacquardsInPattern(jacsToSelect, statesToSelect.ToArray());
                    }
                }
                // scroll:
                if (jacquardsSelected)
                {
                    // If the active view is not a drawing view, the cast yields null and the
                    // method ends without scrolling.
                    IDocumentWindowDrawingViewViewModelBase viewModelBase = ApplicationService.ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;
                    // The view scrolls to the first row that holds a selected needle in the
                    // selection data the business wrote. The column is the first selected needle.
                    if (viewModelBase?.StateData?.Rows.FirstOrDefault(d => d.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection)) is IRowData rd)
                    {
                        var npos = rd.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                        int n = -1;
                        // Finds the first needle whose flags contain Selection; for example, if
                        // needles 0 and 1 lack the flag and needle 2 has it, n becomes 2 and the
                        // loop stops.
                        for (int i = 0; i < npos.Length; i++)
                        {
                            if ((npos[i]  & SelectionKind.Selection) == SelectionKind.Selection)
                            {
                                n = i;
                                break;
                            }
                        }
                        // n stays -1 when no needle is selected, and a value past
                        // NrOfNeedles is also rejected, so CenterView only gets a needle that is
                        // in range.
                        if (n >= 0 && n < viewModelBase.StateData.NrOfNeedles)
                        {
                            viewModelBase.CenterView(n, rd.RowId);
                        }
                    }
                }
            }

        }

        #endregion

        #region SelectJacquardWithSameAttributesCommand
        /// <summary>
        /// Expands the selection to every jacquard that has the same attributes as any selected
        /// row, then replaces the grid selection with those rows. Duplicate keys from overlapping
        /// results are harmless because the list is only used for Contains.
        /// </summary>
        private void OnSelectJacquardWithSameAttributesCommandExecute()
        {
            HashSet<ITableItemRefJacquard> selectedJacItemsWrapped = this.SelectedItems.Select(m => m.ItemViewModel.DataItem).ToHashSet();
            List<Key16> jacKeysToSelect = new List<Key16>();

            foreach (ITableItemRefJacquard jacItem in selectedJacItemsWrapped)
            {
                jacKeysToSelect.AddRange(this.JacquardBusiness.FindTableItemsWithSameAttributes(jacItem).Select(r => r.Key));
            }

            // Rows are matched by key, so a key that has no row in InternalItems is ignored.
            var itemsToSelect = this.InternalItems.Where(m => jacKeysToSelect.Contains(m.ItemViewModel.Key));
            this.SelectedDataGridItems.Clear();

            itemsToSelect.ForEach(m => { this.SelectedDataGridItems.Add(m); });
        }

        /// <summary>
        /// Needs an initialized business object, a single selected row, and that row's jacquard in
        /// one of the groups of two or more equal jacquards.
        /// </summary>
        private bool OnSelectJacquardWithSameAttributesCommandCanExecute(object obj)
        {
            return this.JacquardBusiness.IsInitialized && this.selectedItem != null && this.GroupsOfItemsWithSameAttributes.Any(l => l.Contains(this.selectedItem.ItemViewModel.DataItem));
        }
        #endregion
        #region SelectUnusedJacquardCommand
        /// <summary>
        /// Replaces the grid selection with every row whose item is not referenced anywhere.
        /// </summary>
        private void OnSelectUnusedJacquardsCommandExecute()
        {
            IEnumerable<TableItemJacquardWrapperViewModel> unreferendeItems = this.InternalItems.Where(m => m.ItemViewModel.IsReferenced == false);
            HashSet<Key16> jacKeysToSelect = unreferendeItems.Select(m => m.ItemViewModel.DataItem.Key).ToHashSet();
            IEnumerable<TableItemJacquardWrapperViewModel> itemsToSelect = this.InternalItems.Where(m => jacKeysToSelect.Contains(m.ItemViewModel.Key));
            this.SelectedDataGridItems.Clear();
            itemsToSelect.ForEach(m => { this.SelectedDataGridItems.Add(m); });
        }

        /// <summary>
        /// Enabled as long as at least one row is unreferenced.
        /// </summary>
        private bool OnSelectUnusedJacquardsCommandCanExecute(object obj)
        {
            return this.InternalItems.Any(m => m.ItemViewModel.IsReferenced == false);
        }
        #endregion

        #region OnShowDesignViewCommand
        /// <summary>
        /// Does nothing when the wrapper has no single pattern view model. A design state use opens
        /// the design view; otherwise, when the technic state uses the jacquard, the technic view
        /// opens. If neither holds, nothing opens.
        /// </summary>
        private void OnShowDesignViewCommandExecute(SinglePatternDataWrapperViewModel singlePatternDataWrapperViewModel)
        {
            if (singlePatternDataWrapperViewModel.SinglePatternDataViewModel != null)
            {
                if (singlePatternDataWrapperViewModel.IsJacquardInDesignState)
                {
                    ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter() 
                        { StateData = singlePatternDataWrapperViewModel.SinglePatternDataViewModel.DesignState,
                            SinglePatternDataViewModel = singlePatternDataWrapperViewModel.SinglePatternDataViewModel });
                    
                }
                else if (singlePatternDataWrapperViewModel.IsJacquardInTechnicState)
                {
                    ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternTechnicViewParameter() 
                        { StateData = singlePatternDataWrapperViewModel.SinglePatternDataViewModel.TechnicState,
                            SinglePatternDataViewModel = singlePatternDataWrapperViewModel.SinglePatternDataViewModel
                        });

                }
            }
        }
        #endregion

        #region OnShowPatternElementViewCommand
        /// <summary>
        /// True only for projects of kind Pattern.
        /// </summary>
        private bool OnShowPatternElementViewCommandCanExecute(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            return false /* this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Machine (other version) */ ||
                   this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern;
        }

        /// <summary>
        /// Opens a floating view on a copy of the pattern element taken from the edit-mode
        /// collection, not on the element itself. ResetChanges makes the fresh copy start with no
        /// pending changes. If the copy cannot be created the method returns before the global
        /// status is reset.
        /// </summary>
        private void OnShowPatternElementViewCommandExecute(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            if (patternElementLocalViewModel != null)
            {
                var openPatternElement = patternElementLocalViewModel.PatternElementCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(patternElementLocalViewModel.PatternElementData);
                if (openPatternElement == null)
                {
                    return;
                }

                openPatternElement.StateData.ResetChanges();

                ApplicationService.ViewManagerService.OpenView(new OpenRasterViewPatternElementParameter()
                {
                    StateData = openPatternElement.StateData,
                    PatternElementLocalViewModel = patternElementLocalViewModel,
                    OpenFloating = true
                });
            }
            // Runs after opening the view and also when the parameter is null.
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().Reset();
        }
        #endregion

        #region OnOpenKnittingElementCommand
        /// <summary>
        /// Works on the first selected cell only. The realized cell content decides the kind: the
        /// plain jacquard knitting element column holds an IKnittingActionIdentifierViewModel, and
        /// the block and intarsia columns hold the variant with inheritance. Cells of other columns
        /// do nothing.
        /// </summary>
        private void OnOpenKnittingElementCommandExecute()
        {
            if (!this.SelectedDataGridCells.Any())
            {
                return;
            }

            var element = this.SelectedDataGridCells.FirstOrDefault();
            // GetCellContent returns null for a cell that is not realized, for example scrolled
            // out of view; the pattern match then fails and nothing opens.
            if (element.Column.GetCellContent(element.Item) is ContentControl cellContent)
            {
                /* first one is for jacquard ke column */
                var iKnittingActionIdentifierViewModel = cellContent.Content as IKnittingActionIdentifierViewModel;
                if (iKnittingActionIdentifierViewModel != null)
                {
                    IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                    applicationService.KnittingElementService.OpenViewForKnittingAction(this.PatternProjectDataViewModel.PatternProjectData, 
                        iKnittingActionIdentifierViewModel);
                    // Returns so that content matching the first interface is not also tried as
                    // the second.
                    return;
                }

                /* second is for jacquard block/intarsia ke's */
                var iKnittingActionIdentifierWithInheritanceViewModel = cellContent.Content as IKnittingActionIdentifierWithInheritanceViewModel;
                if (iKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                    applicationService.KnittingElementService.OpenViewForKnittingAction(this.PatternProjectDataViewModel.PatternProjectData, 
                        iKnittingActionIdentifierWithInheritanceViewModel);
                }
            }
        }

        /// <summary>
        /// Mirrors the checks of Execute. The plain column needs a KnittingActionViewModel; the
        /// inheritance columns need either their default or their own knitting action view model.
        /// Anything else, including an unrealized cell, gives false.
        /// </summary>
        private bool OnOpenKnittingElementCommandCanExecute(object obj)
        {
            if (!this.SelectedDataGridCells.Any())
            {
                return false;
            }

            var cell = this.SelectedDataGridCells.FirstOrDefault();
            FrameworkElement fe = cell.Column.GetCellContent(cell.Item);

            if (fe is ContentControl cellContent)
            {
                /* first one is for jacquard ke column */
                if (cellContent.Content is IKnittingActionIdentifierViewModel iKnittingActionIdentifierViewModel)
                {
                    if (iKnittingActionIdentifierViewModel.KnittingActionViewModel != null &&
                        true /* iKnittingActionIdentifierViewModel.KnittingActionViewModel.KnittingActionKind !=
                        KnittingActionKind.Empty (other version: no empty kind) */)
                    {
                        return true;
                    }
                }
                /* second one is for jacquard block/intarsia ke column */
                else if (cellContent.Content is IKnittingActionIdentifierWithInheritanceViewModel
                         iKnittingActionIdentifierWithInheritanceViewModel)
                {
                    if (iKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel != null &&
                        true /* iKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel.KnittingActionKind !=
                        KnittingActionKind.Empty (other version: no empty kind) */ ||
                        iKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel != null &&
                        true /* iKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel
                            .KnittingActionKind !=
                        KnittingActionKind.Empty (other version: no empty kind) */)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #endregion
        #region other PUBLIC
        /// <summary>
        /// Resolved from the injector when the instance is built. Its IsInitialized state enables
        /// several commands; Init is called from InitJacquardBusiness and again before each
        /// mirroring of the selection into the pattern.
        /// </summary>
        public ICreateDesignJacquard JacquardBusiness { get; } = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();

        public ColorSelectionViewModel ColorSelection { get; set; }

        /// <summary>
        /// Retargets the single shared color popup to one row and slot and returns it. The handler
        /// is detached while SelectedKey is preset to the row's current color, so setting the
        /// preset is not taken as a user pick; reattaching keeps the one subscription made in the
        /// constructor. An open popup is closed so it starts closed for the new row. Only the row
        /// given last receives picks.
        /// </summary>
        public ColorSelectionViewModel GetColorSelectionViewModel(TableItemJacquardWrapperViewModel tableItemJacquardWrapperViewModel, JacquardColors color)
        {
            currentColorSelectionItem = tableItemJacquardWrapperViewModel;
            currentColorSelectionSlot = color;
            ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
            switch (color)
            {
                case JacquardColors.NetPickupColor:
                    ColorSelectionViewModel.SelectedKey = tableItemJacquardWrapperViewModel.ItemViewModel.NetPickupBlockColorKey;
                    break;
                case JacquardColors.NetEndColor:
                    ColorSelectionViewModel.SelectedKey = tableItemJacquardWrapperViewModel.ItemViewModel.NetEndBlockColorKey;
                    break;
            }
            ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;
            if (ColorSelectionViewModel.IsDropDownOpen)
            {
                ColorSelectionViewModel.IsDropDownOpen = false;
            }
            return ColorSelectionViewModel;
        }

        /// <summary>
        /// Shows color sequence 1 of SelectedItem; the SelectedItem setter feeds it the selected
        /// data item or null.
        /// </summary>
        public JacquardColorSequenceViewModel FirstColorSequenceController { get; }

        /// <summary>
        /// Shows color sequence 2; refreshed by the SelectedItem setter and after
        /// UseSecondColorSequence changes.
        /// </summary>
        public JacquardColorSequenceViewModel SecondColorSequenceController { get; }

        /// <summary>
        /// Toggle for automatic mirroring. Switching it on mirrors the current selection at once;
        /// switching it off only stops later mirroring and leaves the pattern selection as it is.
        /// </summary>
        public bool IsSelectSelectedJacquardsInPatternActive
        {
            get
            {
                return this.isSelectSelectedJacquardsInPatternActive;
            }

            set
            {
                if (this.IsSelectSelectedJacquardsInPatternActive != value)
                {
                    this.isSelectSelectedJacquardsInPatternActive = value;
                    if (value)
                    {
                        this.SelectSelectedJacquardsInPattern();
                    }
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True for Design projects, which get fewer columns and no stitch length display in the
        /// color sequence controllers.
        /// </summary>
        public bool IsDesign
        {
            get { return this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Design; }
        }

        /// <summary>
        /// Sorted view over InternalItems for the grid, ascending by SortIndex and live-sorted when
        /// the view supports it.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        public ActionCommand RemoveJacquardCommand { get; }

        /// <summary>
        /// Set only from inside this class. A change refreshes both color sequence controllers;
        /// clearing it also marks the second color sequence as not in use. The usage caches are
        /// dropped before the notifications, so bindings that read the lists again get lists built
        /// for the new row.
        /// </summary>
        public TableItemJacquardWrapperViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            private set
            {
                if (this.SelectedItem != value)
                {
                    this.selectedItem = value;

                    if (this.selectedItem != null)
                    {
                        FirstColorSequenceController.Update2(selectedItem.ItemViewModel.DataItem);
                        SecondColorSequenceController.Update2(selectedItem.ItemViewModel.DataItem);
                        OnPropertyChanged(() => this.UseSecondColorSequence);
                    }
                    else
                    {
                        FirstColorSequenceController.Update2(null);
                        SecondColorSequenceController.Update2(null);
                        OnPropertyChanged(() => this.UseSecondColorSequence);
                        SecondColorSequenceController.IsSecondColorSequenceInUse = false;
                    }
                
                    OnAutoPropertyChanged();

                    ResetCacheOfSinglePatternDataViewModels();
                    ResetCacheOfPatternElementDataViewModels();
                    OnPropertyChanged(() => this.SinglePatternDataViewModels);
                    OnPropertyChanged(() => this.PatternElementDataViewModels);
                    
                    OnPropertyChanged(() => HasSinglePatternDataViewModels);
                    OnPropertyChanged(() => HasPatternElementDataViewModels);
                }
            }
        }

        /// <summary>
        /// Evaluated afresh on each read: the grid's selected items that are jacquard wrappers,
        /// other objects ignored.
        /// </summary>
        public IEnumerable<TableItemJacquardWrapperViewModel> SelectedItems
        {
            get { return this.SelectedDataGridItems.OfType<TableItemJacquardWrapperViewModel>(); }
        }


        #region SinglePatternData

        /// <summary>
        /// Pattern elements whose state uses the selected jacquard, built once per cache period.
        /// Nothing is built unless the table's presenter is an IPatternProjectData and a row is
        /// selected; without a selection the getter returns null.
        /// </summary>
        public IEnumerable<IPatternElementLocalViewModel> PatternElementDataViewModels
        {
            get
            {
                if (this.cachedPatternElementDataViewModel == null && this.TableBaseViewModel.DataTable.Presenter is IPatternProjectData patternProjectData)
                {
                    if (this.selectedItem?.ItemViewModel != null)
                    {
                        // Filters the tracked states by the selected key in the jacquard table,
                        // then keeps the pattern element view models whose State is one of them.
                        var statesWithJacquard = states.Where(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, this.selectedItem.ItemViewModel.Key)).ToArray();
                        cachedPatternElementDataViewModel = this.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection
                            .Where(vm => statesWithJacquard.Contains(vm.State)).ToArray();
                        // Raised from inside the getter so the Has flag re-reads after the list
                        // was rebuilt.
                        OnPropertyChanged(() => this.HasPatternElementDataViewModels);
                    }
                }
                return this.cachedPatternElementDataViewModel;
            }
        }

        /// <summary>
        /// Reading it builds the list if needed; null and empty both give false.
        /// </summary>
        public bool HasPatternElementDataViewModels => this.PatternElementDataViewModels?.Any() == true;


        /// <summary>
        /// Single patterns that use the selected jacquard, built once per cache period and only for
        /// Pattern projects with a selected row. Other project kinds return null.
        /// </summary>
        public IEnumerable<SinglePatternDataWrapperViewModel> SinglePatternDataViewModels
        {
            get
            {
                // Der Tabellenzeile ist kein PatternProjectData zugeordnet (z.B. Type 11), welches jedoch für die Berechnung der Einsatzstellen benötigt wird.
                if (this.cachedSinglePatternDataViewModel == null && this.TableBaseViewModel.DataTable.Presenter is IPatternProjectData patternProjectData)
                {
                    if (false /* (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Machine) (other version) */ || (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern))
                    {
                        if (this.selectedItem?.ItemViewModel != null)
                        {
                            var statesWithJacquard = states.Where(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, this.selectedItem.ItemViewModel.Key)).ToArray();
                            // Built in a temporary list and assigned at the end. Without a pattern
                            // collection view model the cache becomes an empty array instead of
                            // null, so Has gives false and no rebuild happens until the cache is
                            // reset.
                            var tempCacheOfSinglePatternDataViewModel = new List<SinglePatternDataWrapperViewModel>();
                            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                            {
                                foreach (ISinglePatternDataViewModel singlePatternDataViewModel in this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
                                {
                                    IDesignStateData designState = singlePatternDataViewModel.DesignState;
                                    // The design state is checked first; the technic state is
                                    // checked only when the design state does not use the
                                    // jacquard, so a pattern using it in both still yields one
                                    // wrapper.
                                    if (statesWithJacquard.Contains(designState))
                                    {
                                        tempCacheOfSinglePatternDataViewModel.Add(new SinglePatternDataWrapperViewModel(singlePatternDataViewModel, this.selectedItem));
                                    }
                                    else
                                    {
                                        ITechnicStateData technicState = singlePatternDataViewModel.TechnicState;
                                        if (statesWithJacquard.Contains(technicState))
                                        {
                                            tempCacheOfSinglePatternDataViewModel.Add(new SinglePatternDataWrapperViewModel(singlePatternDataViewModel, this.selectedItem));
                                        }
                                    }
                                }
                            }
                            cachedSinglePatternDataViewModel = tempCacheOfSinglePatternDataViewModel.ToArray();
                        }
                    }
                }
                return this.cachedSinglePatternDataViewModel;
            }
        }

        /// <summary>
        /// Reading it builds the single pattern list if needed; null and empty both give false.
        /// </summary>
        public bool HasSinglePatternDataViewModels => this.SinglePatternDataViewModels?.Any() == true;

        #endregion

        /// <summary>
        /// Reads false when no row is selected. Setting it in one transaction renumbers
        /// SortIndexSequence2 of every color sequence 1 item: switching off sets them all to 0,
        /// switching on numbers them in sequence 1 order, e.g. three items get 0, 1 and 2. The flag
        /// is then stored and UpdateJacquard is told that UseSecondColorSequence changed.
        /// </summary>
        public bool UseSecondColorSequence
        {
            get { return this.SelectedItem?.ItemViewModel.UseSecondColorSequence ?? false; }
            set
            {

                if (this.UseSecondColorSequence != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.PD_ChangeJacquardColorSequences, () =>
                    {
                      
                            if (!value)
                            {
                                foreach (IJacquardColorItemRef jacquardColorItem in this.SelectedItem.ItemViewModel.DataItem.ColorSequence1Items)
                                {
                                    jacquardColorItem.SortIndexSequence2 = 0;
                                }
                            }
                            else
                            {
                                int i = 0;
                                foreach (IJacquardColorItemRef jacquardColorItem in this.SelectedItem.ItemViewModel.DataItem.ColorSequence1Items)
                                {
                                    jacquardColorItem.SortIndexSequence2 = i++;
                                }
                            }
                            this.SelectedItem.ItemViewModel.UseSecondColorSequence = value;
                            this.JacquardBusiness.UpdateJacquard(this.SelectedItem.ItemViewModel.DataItem,
                                TableItemRefJacquardProperties.UseSecondColorSequence /* |
                                TableItemRefJacquardProperties.ColorSequence1Items (other version: the properties are no flags here; UseSecondColorSequence redraws the jacquard) */);
                        
                    }
                    );
                    // The second controller is refreshed after the transaction so it shows the
                    // renumbered items.
                    SecondColorSequenceController.Update2(this.selectedItem.ItemViewModel.DataItem);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Ctor
        /// <summary>
        /// The order matters: knitting element helpers exist before any row wrapper is created, the
        /// collection handler is attached before the initial rows are replayed so groups are
        /// patched from the first row on, and columns are built after the rows.
        /// </summary>
        public TableJacquardControlViewModel(ITableJacquardViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            this.InitKnittingElementSelector();
            // Live sorting on SortIndex makes an edited sort index reorder the rows without a
            // manual refresh; without CanChangeLiveSorting the order only follows the sort
            // description when the view refreshes.
            this.ListCollectionView = new ListCollectionView(this.InternalItems);

            //Default-Sortierung verwenden
            this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => this.DummyItem.ItemViewModel.SortIndex), ListSortDirection.Ascending));
            
            if (this.ListCollectionView.CanChangeLiveSorting)
            {
                this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => this.DummyItem.ItemViewModel.SortIndex));
                this.ListCollectionView.IsLiveSorting = true;
            }

            // Every add or remove in InternalItems patches the groups of equal jacquards.
            this.InternalItems.CollectionChanged += this.OnInternalItemsCollectionChanged;

            this.InitJacquardBusiness();

            // Without a pattern collection view model no single pattern states are tracked and the
            // single pattern, pattern element collection and configuration events are not
            // subscribed.
            IPatternCollectionViewModel patternCollectionViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel;
            if (patternCollectionViewModel != null)
            {
                patternCollectionViewModel.SinglePatternCollectionChanged += this.OnSinglePatternsCollectionChanged;
                this.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection.CollectionChanged += this.OnPatternElementCollectionChanged;
                foreach (IOrderData orderData in patternCollectionViewModel.PatternCollection.Orders)
                {
                    foreach (ISinglePatternData item in orderData.SinglePatterns)
                    {
                        // A single pattern always contributes its design state and, when present,
                        // its technic state.
                        states.Add(item.DesignState);
                        if (item.TechnicState is not null)
                        {
                            states.Add(item.TechnicState);
                        }
                    }
                }

                patternCollectionViewModel.ConfigurationPropertyChanged += this.OnConfigurationPropertyChanged;
            }
            // Pattern element states are tracked regardless of the pattern collection.
            states.AddRange(PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.Select(vm => vm.State).ToArray());
            // Each tracked state reports jacquard table usage changes, which drop the usage
            // caches.
            foreach (IStateDataBase state in states)
            {
                state.UsedInformation.TableChanged += this.UsedInformationOnTableChanged;
            }

            ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
            // The shared popup shows yarn, magazine, technical and yarn carrier colors and offers
            // an empty entry shown as text from the given resource.
            this.ColorSelectionViewModel = new ColorSelectionViewModel()
                                           {
                                               ShowYarnColor = true,
                                               ShowMagazineColor = true,
                                               ShowTechnicalColor = true,
                                               ShowYarnCarrierColor = true,
                                               ShowAllYarnCarrier = true,
                                               ShowEmptyColorAsText = true,
                                               DeleteColorTextResource = Constants.Literal.Text.JacquardTable_BlockJacquard_Colors_Auto
                                           };
            this.ColorSelectionViewModel.Init(this.PatternProjectDataViewModel);
            // This subscription is the one that GetColorSelectionViewModel temporarily removes and
            // re-adds.
            this.ColorSelectionViewModel.SelectedColorChanged += this.OnSelectedColorChanged;

            this.SelectJacquardInPatternCommand = new ActionCommand(
                this.OnSelectJacquardInPatternCommandExecute,
                this.OnSelectJacquardInPatternCommandCanExecute, true);

            this.RemoveJacquardCommand = new ActionCommand(
                this.OnRemoveJacquardCommandExecute,
                this.OnRemoveJacquardCommandCanExecute, true);

            //static commands
            this.SelectJacquardWithSameAttributesCommand = new ActionCommand(
                this.OnSelectJacquardWithSameAttributesCommandExecute,
                this.OnSelectJacquardWithSameAttributesCommandCanExecute, true);

            this.SelectUnusedJacquardsCommand = new ActionCommand(
                this.OnSelectUnusedJacquardsCommandExecute,
                this.OnSelectUnusedJacquardsCommandCanExecute, true);

            // Reading GroupsOfItemsWithSameAttributes here may trigger a full rebuild of the
            // groups when they are marked invalid.
            this.CombineAllIdenticalJacquardsInPatternCommand = new ActionCommand(
                this.OnCombineAllIdenticalJacquardsInPatternCommandExecute,
                _ => this.GroupsOfItemsWithSameAttributes.Any(), true);

            // Uses the flag computed in SelectionChanged rather than recomputing it on each query.
            this.CombineSelectedJacquardsCommand = new ActionCommand(
                this.OnCombineSelectedJacquardsCommandExecute,
                _ => this.allSelectedJacquardItemsHasSameAttributes, true);

            this.CreateCopyOfJacquardInSinglePatternCommand = new ActionCommand<SinglePatternDataWrapperViewModel>(
                this.OnCreateCopyOfJacquardInSinglePatternCommandExecute,
                this.OnCreateCopyOfJacquardInSinglePatternCommandCanExecute, true);

            this.CreateCopyOfJacquardInPatternElementCommand = new ActionCommand<IPatternElementLocalViewModel>(
                this.OnCreateCopyOfJacquardInPatternElementCommandExecute,
                this.OnCreateCopyOfJacquardInPatternElementCommandCanExecute, true);

            // The delete commands have no CanExecute, so they stay enabled whenever their list row
            // is shown.
            this.DeleteJacquardInSinglePatternCommand = new ActionCommand<SinglePatternDataWrapperViewModel>(
                this.OnDeleteJacquardInSinglePatternCommandExecute);

            this.DeleteJacquardInPatternElementCommand = new ActionCommand<IPatternElementLocalViewModel>(
                this.OnDeleteJacquardInPatternElementCommandExecute);

            //dependency commands
            this.ShowDesignViewCommand = new ActionRibbonCommand<SinglePatternDataWrapperViewModel>(
                this.OnShowDesignViewCommandExecute);

            this.ShowPatternElementViewCommand = new ActionRibbonCommand<IPatternElementLocalViewModel>(
                this.OnShowPatternElementViewCommandExecute,
                this.OnShowPatternElementViewCommandCanExecute);
            
            this.PasteCellWrapperCommand = new ActionRibbonCommand(this.OnPasteCellWrapperCommandExecute, this.OnPasteCellWrapperCommandCanExecute)
            {
                LabelTranslationKey = Constants.Literal.Text.PasteTableControlContextMenu,
                KeyTipAccessTextKey = Constants.Literal.Text.PasteInputGesture,
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationDataGrid))
            };

            this.OpenKnittingElementCommand = new ActionRibbonCommand(OnOpenKnittingElementCommandExecute, OnOpenKnittingElementCommandCanExecute)
            {
                LabelTranslationKey = Constants.Literal.Text.ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen
            };
            
            // Both controllers work on the same table and project; the mode picks which sequence
            // each one edits.
            this.FirstColorSequenceController = new JacquardColorSequenceViewModel(this.PatternProjectDataViewModel, this.TableBaseViewModel.DataTable, null, JacquardColorSequenceControlMode.FirstColorSequence);
            this.SecondColorSequenceController = new JacquardColorSequenceViewModel(this.PatternProjectDataViewModel, this.TableBaseViewModel.DataTable, null, JacquardColorSequenceControlMode.SecondColorSequence);

            // Design projects hide the stitch length in both sequences, matching the missing
            // StitchLengthUsage column.
            if (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Design)
            {
                this.FirstColorSequenceController.IsShowStitchLength = false;
                this.SecondColorSequenceController.IsShowStitchLength = false;
            }

            //Erzeugt Columns und setzt diesen zur Collection hinzu
            this.OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.TableBaseViewModel.Items));
            // Called after the rows exist; ColumnsSource is filled in the order of the Add calls
            // below, which is the grid's column order.
            this.CreateColumns();

            // Group invalidation around copy-paste transactions; these two handlers are removed
            // again in Cleanup.
            ITransactionManager transactionData = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionData.TransactionStarted += this.OnTransactionStarted;
            transactionData.TransactionClosed += this.OnTransactionClosed;
        }

        /// <summary>
        /// The color sequence controllers are told about the new language before the base handles
        /// it.
        /// </summary>
        public override void OnLanguageChanged()
        {
            this.FirstColorSequenceController.OnLanguageChanged();
            this.SecondColorSequenceController.OnLanguageChanged();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Detaches the transaction manager handlers and then, for Pattern projects, removes the
        /// TableChanged handler from every tracked state, empties states and detaches the single
        /// pattern and configuration handlers before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            ITransactionManager transactionData = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionData.TransactionStarted -= this.OnTransactionStarted;
            transactionData.TransactionClosed -= this.OnTransactionClosed;

            if (false /* this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Machine (other version) */ ||
                this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern)
            {
                foreach (IStateDataBase state in this.states)
                {
                    state.UsedInformation.TableChanged -= this.UsedInformationOnTableChanged;
                }
                this.states.Clear();

                IPatternCollectionViewModel patternCollectionViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel;
                if (patternCollectionViewModel != null)
                {
                    patternCollectionViewModel.SinglePatternCollectionChanged -= this.OnSinglePatternsCollectionChanged;
                    patternCollectionViewModel.ConfigurationPropertyChanged -= this.OnConfigurationPropertyChanged;
                }
            }
            base.Cleanup();
        }

        /// <summary>
        /// A paste hotkey runs the wrapped paste in its transaction; the key is still passed to the
        /// base and the base's result is returned.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.Paste)
            {
                this.OnPasteCellWrapperCommandExecute();
            }
            return base.HandleHotKey(e);
        }

        internal sealed override void CreateColumns()
        {
            //SortIndex
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(JacquardColumns.SortIndex)
            {
                Binding = Property.NameOf(() => this.DummyItem.SortIndex),
                DecimalPlaces = 0,
                CanBeNull = false,
                MaxValueBindingPath = Property.NameOf(() => this.DummyItem.MaxSortIndex),
                MinValue = 1,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = Constants.Literal.Text.Table_SortIndex_Column,
                    TranslationToolTipKey = Constants.Literal.Text.TableBaseControlViewModel_SortIndexColumn_ToolTip,
                    IsAvailableInHeaderContextMenu = false
                }
            });

            //IsInCurrentGlobalStatus
            this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(JacquardColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf(() => this.DummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = false,
                    CanCopyContent = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = Constants.Literal.Text.Tables_Jacquards_GlobalStateTooltip,
                    IsAvailableInHeaderContextMenu = false
                }
            });

            //Key
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(JacquardColumns.Key)
            {
                Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.Key),
                
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    LocalizedName = "KEY",
                    TranslationToolTipKey = Constants.Literal.Text.Key,
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = this.IsKeyColumnShown,
                }
            });

            //ColorTableKey
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(JacquardColumns.ColorTableColorKey) //TextColumnPropertyWrapper
            {
                Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.DataItem.ColorTableColorKey),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    LocalizedName = "Color-KEY",
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = this.IsKeyColumnShown,
                }
            });

            //ColorPicker
            this.ColumnsSource.Add(new ButtonColumnPropertyWrapper(JacquardColumns.ColorPicker)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,

                CommandPath = Property.NameOf(() => this.DummyItem.ParentViewModel.ChangeColorCommand), 
                ButtonTemplate = DataGridCellDataTemplateResource.JacquardColorPickerButtonDataTemplate,
                CanBeNull = false,
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    TranslationToolTipKey = Constants.Literal.Text.ColorTooltipTables,
                    Width = new DataGridLength(34),
                    SortMemberPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsUsed), 
                    CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.ColorInHex)
                }
            });

            //KnittingElement
            this.ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(JacquardColumns.KnittingElement)
            {
                Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.JacquardKnittingActionIdentifierViewModel), 
                
                PopupContentBindingPath = Property.NameOf(() => this.DummyItem.JacquardKeHelper),
                DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementWithTechnologyDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsJacquardKeDropDownOpen),
                CellProperties =
                {
                    HandlePickAction = PickKnittingElement,
                },
                ColumnProperties =
                {
                    TranslationKey = "JacquardTable_KnittingElement",
                    TranslationToolTipKey = "JacquardTable_KnittingElement_ToolTip",
                    CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.JacquardKeHelper.CopyPasteWrapper)
                }
            });

            //Color sequence 1
            this.ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(JacquardColumns.ColorSequence1)
            {
                CustomDataTemplate = DataGridCellDataTemplateResource.JacquardColorSequenceDataTemplate,
                ColumnProperties =
                    {
                        TranslationKey = "JacquardTable_ColorSequence",
                        TranslationToolTipKey = "JacquardTable_ColorSequence_ToolTip"
                    }
            });

            // The following four columns are only created for non-Design projects.
            if (this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Design)
            {
                //Color sequence 2
                this.ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(JacquardColumns.ColorSequence2)
                {
                    CustomDataTemplate = DataGridCellDataTemplateResource.JacquardColorSequence2DataTemplate,
                    CellProperties =
                    {
                        IsVisibleBindingPath = Property.NameOf(() => this.DummyItem.IsVisibleSecondColorSequence),
                    },
                    ColumnProperties =
                    {
                        TranslationKey = "JacquardTable_ColorSequence2",
                        TranslationToolTipKey = "JacquardTable_ColorSequence2_ToolTip"
                    }
                });

                //StitchLengthUsage
                this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(JacquardColumns.StitchLengthUsage) //ComboBoxColumnPropertyWrapper
                {
                    Binding = Property.NameOf(() => this.DummyItem.StitchLengthUsage),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.JacquardStitchLengthUsageTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(() => this.DummyItem.JacquardUseOfStitchLengthViewModel.Items),

                    ColumnProperties =
                    {
                        CanUserSort = false,
                        TranslationKey = Constants.Literal.Text.JacquardTable_StitchLength,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_StitchLength_ToolTip,
                        CopyPasteBindingPath = Property.NameOf<Data.PatternData.Tables.JacquardUseOfStitchLength>(() => this.DummyItem.ItemViewModel.StitchLengthUsage)
                    }
                });

                //OffsetX
                this.ColumnsSource.Add(new NumberColumnPropertyWrapper(JacquardColumns.OffsetX)
                {
                    Binding = Property.NameOf(() => this.DummyItem.OffsetX),
                    DecimalPlaces = 0,
                    CanBeNull = false,
                    MaxValue = ValueRanges.Table_Jacquard_OffsetX_MaxValue,
                    MinValue = ValueRanges.Table_Jacquard_OffsetX_MinValue,
                    StepSize = 1,
                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_Offset_X,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_Offset_X_ToolTip
                    },
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
                });

                //OffsetY
                this.ColumnsSource.Add(new NumberColumnPropertyWrapper(JacquardColumns.OffsetY)
                {
                    Binding = Property.NameOf(() => this.DummyItem.OffsetY),
                    DecimalPlaces = 0,
                    CanBeNull = false,
                    MaxValue = ValueRanges.Table_Jacquard_OffsetY_MaxValue,
                    MinValue = ValueRanges.Table_Jacquard_OffsetY_MinValue,
                    StepSize = 1,
                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_Offset_Y,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_Offset_Y_ToolTip
                    },
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
                });
            }

            // The net back narrower width column is also skipped for Design projects.
            if (this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Design)
            {

            //NetBackNarrowerWidth
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(JacquardColumns.NetBackNarrowerWidth)
                                   {
                                       Binding = Property.NameOf(() => this.DummyItem.NetBackNarrowerWidth),
                                       DecimalPlaces = 0,
                                       CanBeNull = false,
                                       MaxValue = ValueRanges.Table_Jacquard_NetBackNarrowerWidth_MaxValue,
                                       MinValue = ValueRanges.Table_Jacquard_NetBackNarrowerWidth_MinValue,
                                       StepSize = 1,
                                       ColumnProperties =
                                       {
                                           TranslationKey = Constants.Literal.Text.JacquardTable_NetBackNarrowerWidth,
                                           TranslationToolTipKey = Constants.Literal.Text.JacquardTable_NetBackNarrowerWidth_ToolTip
                                       },
                                       CellProperties =
                                       {
                                           HorizontalAlignment = HorizontalAlignment.Center
                                       }
                                   });
            }

            //PictureSide
            IJacquardPictureSideItemViewModel dummyItem4 = null;
            // Created for every project kind. dummyItem4 is never assigned; it only gives the name
            // expression a typed target to read the Value member name from, and the SystemSequence
            // column reuses it.
            this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(JacquardColumns.PictureSide)
            {
                Binding = Property.NameOf(() => this.DummyItem.PictureSide),
                SelectedValuePath = Property.NameOf(() => dummyItem4.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.JacquardPictureSideTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => this.DummyItem.PictureSideItems),
                ColumnProperties =
                {
                    TranslationKey = Constants.Literal.Text.JacquardTable_PictureSide,
                    TranslationToolTipKey = Constants.Literal.Text.JacquardTable_PictureSide_ToolTip
                }
            });

            // The block and intarsia knitting element and color columns and the system sequence
            // column exist only for non-Design projects.
            if (this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Design)
            {
                //BlockJacquardStartKnittingElement
                this.ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(JacquardColumns.BlockJacquardStartKnittingElement)
                {
                    Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.BlockJacquardStartKnittingActionIdentifierViewModel),

                    PopupContentBindingPath = Property.NameOf(() => this.DummyItem.BlockJacquardStartKeHelper),
                    DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                    PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                    IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsNetPickupBlockJacquardDropDownOpen),
                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_BlockJacquard_StartKnittingElement,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_BlockJacquard_StartKnittingElement_Tooltip,
                        CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.BlockJacquardStartKeHelper.CopyPasteWrapper)
                    }
                });

                //BlockJacquardStartColor
                this.ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(JacquardColumns.BlockJacquardStartColor)
                {
                    Binding = string.Empty,

                    PopupContentBindingPath = Property.NameOf(() => this.DummyItem.NetPickupBlockColorSelectionViewModel),
                    IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsNetPickupBlockColorKeyDropDownOpen),
                    CanBeNull = false,
                    DataTemplate = DataGridCellDataTemplateResource.BlockJacquardStartColorDataTemplate,
                    PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                    CellProperties =
                    {
                        ToolTipBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.ColorNetPickupBlockViewModel.IndicatorText),
                        HandlePickAction = PickNetPickupBlockColorKey
                    },
                    ColumnProperties =
                    {
                        CanUserResize = false,
                        CanCopyContent = true,
                        TranslationKey = Constants.Literal.Text.JacquardTable_BlockJacquard_StartColor,
                        CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.NetPickupBlockColorKey)
                    }
                });

                //BlockJacquardEndKnittingElement
                this.ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(JacquardColumns.BlockJacquardEndKnittingElement)
                {
                    Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.BlockJacquardEndKnittingActionIdentifierViewModel),

                    PopupContentBindingPath = Property.NameOf(() => this.DummyItem.BlockJacquardEndKeHelper),
                    DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                    PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                    IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsNetEndBlockJacquardDropDownOpen),

                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_BlockJacquard_EndKnittingElement,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_BlockJacquard_EndKnittingElement_Tooltip,
                        CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.BlockJacquardEndKeHelper.CopyPasteWrapper)
                    },
                });

                //BlockJacquardEndColor
                this.ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(JacquardColumns.BlockJacquardEndColor)
                {
                    Binding = string.Empty,

                    PopupContentBindingPath = Property.NameOf(() => this.DummyItem.NetEndBlockColorSelectionViewModel),
                    IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsNetEndBlockColorKeyDropDownOpen),
                    CanBeNull = false,
                    DataTemplate = DataGridCellDataTemplateResource.BlockJacquardEndColorDataTemplate,
                    PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                    CellProperties =
                    {
                        ToolTipBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.ColorNetEndBlockViewModel.IndicatorText),
                        HandlePickAction = PickNetEndBlockColorKey
                    },
                    ColumnProperties =
                    {
                        CanUserResize = false,
                        CanCopyContent = true,
                        TranslationKey = Constants.Literal.Text.JacquardTable_BlockJacquard_EndColor,
                        CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.NetEndBlockColorKey)
                    }
                });

                //IntarsiaJacquardStartKnittingElement
                this.ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(JacquardColumns.IntarsiaJacquardStartKnittingElement)
                {
                    Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.IntarsiaJacquardStartKnittingActionIdentifierViewModel),

                    PopupContentBindingPath = Property.NameOf(() => this.DummyItem.IntarsiaJacquardStartKeHelper),
                    DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                    PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                    IsDropDownOpenBindingPath = Property.NameOf(() => this.DummyItem.IsNetPickupIntarsiaJacquardDropDownOpen),

                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_IntarsiaJacquard_StartKnittingElement,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_IntarsiaJacquard_StartKnittingElement_Tooltip,
                        CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.IntarsiaJacquardStartKeHelper.CopyPasteWrapper)
                    }
                });

                //SystemSequence
                this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(JacquardColumns.SystemSequence)
                {
                    Binding = Property.NameOf(() => this.DummyItem.JacquardSystemWorkflow),
                    SelectedValuePath = Property.NameOf(() => dummyItem4.Value),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.JacquardSystemSeqeunceTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(() => this.DummyItem.JacquardWorkflows),
                    ColumnProperties =
                    {
                        TranslationKey = Constants.Literal.Text.JacquardTable_SystemSequence,
                        TranslationToolTipKey = Constants.Literal.Text.JacquardTable_SystemSequence_Tooltip,
                    }
                });
            }

            // Every column except the jacquard knitting element and the two block color columns
            // gets the generic PickItem handler; those three keep the handlers set above. The
            // block and intarsia knitting element columns do get PickItem.
            foreach (ColumnPropertyWrapper column in ColumnsSource)
            {
                if ((JacquardColumns)column.ColumnIdentification != JacquardColumns.KnittingElement && 
                    (JacquardColumns)column.ColumnIdentification != JacquardColumns.BlockJacquardEndColor && 
                    (JacquardColumns)column.ColumnIdentification != JacquardColumns.BlockJacquardStartColor)
                {
                    column.CellProperties.HandlePickAction = this.PickItem;
                }
            }
        }

        /// <summary>
        /// Only a click pick counts; it puts the row's jacquard knitting action into the global
        /// status. Objects that are not jacquard rows are ignored.
        /// </summary>
        private static void PickKnittingElement(PickUpType pickUpType, object pickedItem)
        {
            if (pickUpType == PickUpType.Click)
            {
                TableItemJacquardWrapperViewModel tableItemJacquardWrapperViewModel = pickedItem as TableItemJacquardWrapperViewModel;

                if (tableItemJacquardWrapperViewModel != null)
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(tableItemJacquardWrapperViewModel.ItemViewModel.JacquardKnittingActionIdentifierViewModel.KnittingActionViewModel, tableItemJacquardWrapperViewModel.ParentViewModel.PatternProjectDataViewModel);
                }
            }
        }

        /// <summary>
        /// GlobalStatusHelper decides which pick types may pick a color. A row without a net pickup
        /// block color view model leaves the global status untouched.
        /// </summary>
        private static void PickNetPickupBlockColorKey(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                TableItemJacquardWrapperViewModel tableItemJacquardWrapperViewModel = pickedItem as TableItemJacquardWrapperViewModel;

                if (tableItemJacquardWrapperViewModel != null)
                {
                    if (tableItemJacquardWrapperViewModel.ItemViewModel.ColorNetPickupBlockViewModel != null)
                    {
                        GlobalStatusHelper.SetColorToGlobalStatus(tableItemJacquardWrapperViewModel.ItemViewModel.ColorNetPickupBlockViewModel.DataItem);
                    }
                }
            }
        }
        /// <summary>
        /// Same as the pickup variant, for the net end block color.
        /// </summary>
        private static void PickNetEndBlockColorKey(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                TableItemJacquardWrapperViewModel tableItemJacquardWrapperViewModel = pickedItem as TableItemJacquardWrapperViewModel;

                if (tableItemJacquardWrapperViewModel != null)
                {
                    if (tableItemJacquardWrapperViewModel.ItemViewModel.ColorNetEndBlockViewModel != null)
                    {
                        GlobalStatusHelper.SetColorToGlobalStatus(tableItemJacquardWrapperViewModel.ItemViewModel.ColorNetEndBlockViewModel.DataItem);
                    }
                }
            }
        }
        /// <summary>
        /// Marks the groups as stale; the next read of GroupsOfItemsWithSameAttributes rebuilds
        /// them completely.
        /// </summary>
        internal void InvalidateGroupsOfItems()
        {
            this.areGroupsValid = false;
        }

        /// <summary>
        /// Lazy access to the groups: a stale cache is rebuilt before it is returned, so every
        /// reader sees groups for the current rows.
        /// </summary>
        private HashSet<List<ITableItemRefJacquard>> GroupsOfItemsWithSameAttributes
        {
            get
            {
                if (!this.areGroupsValid)
                {
                     this.UpdateGroupsOfItemsWithSameAttributes();
                }
                return this.groupsOfItemsWithSameAttributes;
            }
        }

        /// <summary>
        /// Bringing a row into view also makes it the SelectedItem, so the sequences and usage
        /// lists follow.
        /// </summary>
        protected override void RequestBringIntoView(TableItemJacquardWrapperViewModel itemToSelect)
        {
            base.RequestBringIntoView(itemToSelect);
            this.SelectedItem = itemToSelect;
        }

        /// <summary>
        /// Full rebuild. Each row not yet grouped is searched once, with the initialized business
        /// object or, if it is not initialized, by the table. Every found item is marked done, so a
        /// group is found only once, and only results of two or more are stored. Example: rows A,
        /// B, C where the search for A returns A and C: [A, C] is stored, B alone is dropped, and C
        /// is skipped.
        /// </summary>
        internal void UpdateGroupsOfItemsWithSameAttributes()
        {                        
            this.groupsOfItemsWithSameAttributes.Clear();
            
            if (this.InternalItems.Any())
            {
                ITableRefJacquard table = this.TableBaseViewModel.DataTable;

                HashSet<ITableItemRefJacquard> doneJacquards = new HashSet<ITableItemRefJacquard>();
                foreach (ITableItemRefJacquard item in this.InternalItems.Select(item => item.ItemViewModel.DataItem))
                {
                    if (!doneJacquards.Contains(item))
                    {
                        List<ITableItemRefJacquard> foundItems =
                            this.JacquardBusiness.IsInitialized
                                ? this.JacquardBusiness.FindTableItemsWithSameAttributes(item).ToList()
                                : this.JacquardBusiness.FindTableItemsWithSameAttributes(item, table).ToList();
                        foundItems.ForEach(foundItem => doneJacquards.Add(foundItem));
                        if (foundItems.Count > 1)
                        {
                            this.groupsOfItemsWithSameAttributes.Add(foundItems);
                        }
                    }
                }
            }
            
            this.areGroupsValid = true;
        }

        /// <summary>
        /// Patches the groups after rows were removed or added. If the groups were stale, reading
        /// the property rebuilds them first from InternalItems, which already reflect the change;
        /// added items are then found in their group and removed ones are already gone.
        /// </summary>
        internal void UpdateGroupsOfItemsWithSameAttributes(TableItemJacquardWrapperViewModel[] removeItems, TableItemJacquardWrapperViewModel[] addItems)
        {
            if (removeItems != null && removeItems.Any())
            {
                foreach (TableItemJacquardWrapperViewModel wrapperItem in removeItems)
                {
                    foreach (List<ITableItemRefJacquard> group in this.GroupsOfItemsWithSameAttributes)
                    {
                        // A removed item is taken out of every group it is in.
                        group.Remove(wrapperItem.ItemViewModel.DataItem);
                    }
                }
                
                // ToArray lets groups be removed from the set while iterating; groups left with
                // one item or none no longer count as groups.
                foreach (List<ITableItemRefJacquard> groupToRemove in this.GroupsOfItemsWithSameAttributes.Where(group => group.Count <= 1).ToArray())
                {
                    groupToRemove.Clear();

                    this.GroupsOfItemsWithSameAttributes.Remove(groupToRemove);
                }
            }

            if (addItems != null && addItems.Any())
            {
                ITableRefJacquard table = this.TableBaseViewModel.DataTable;

                foreach (ITableItemRefJacquard item in addItems.Select(wrapper => wrapper.ItemViewModel.DataItem))
                {
                    bool added = false;
                    // An added item already in a group is done. Otherwise it joins the first group
                    // with two or more items whose first item has the same attributes.
                    foreach (List<ITableItemRefJacquard> group in this.GroupsOfItemsWithSameAttributes)
                    {
                        if (group.Contains(item))
                        {
                            added = true;
                            break;
                        }
                        if (group.Count > 1 && !group.Contains(item) && group[0] != item)
                        {
                            if (this.JacquardBusiness.HasSameAttributesStatic(group[0], item))
                            {
                                group.Add(item);
                                added = true;
                                break;
                            }
                        }
                    }
                    // No matching group: the item is searched like in the full rebuild and stored
                    // as a new group if two or more items match.
                    if (!added)
                    {
                        List<ITableItemRefJacquard> foundItems = this.JacquardBusiness.IsInitialized ? this.JacquardBusiness.FindTableItemsWithSameAttributes(item).ToList() : this.JacquardBusiness.FindTableItemsWithSameAttributes(item, table).ToList();
                        if (foundItems.Count > 1)
                        {
                            this.GroupsOfItemsWithSameAttributes.Add(foundItems);
                        }
                    }
                }
            }
        }

        #endregion
        #endregion
        #region PROTECTED
        /// <summary>
        /// The clipboard format identifier is this instance's ToString result.
        /// </summary>
        protected override string GetCopyPasteFormat()
        {
            return this.ToString();
        }

        protected override void CopyDataItemToItem(ITableItemRefJacquard clipboardItem, TableItemJacquardWrapperViewModel wrapperItem)
        {
            //nicht unterstützt
            //Änderungen an der Workflow werden nämlich nicht in die Neuanlage (per Copy) des Jacquards übernommen
            //Fehlerbeschreibung: "PD: Keine Übernahme der Jacquard Arbeitsweise beim Kopieren aus einem anderen Workflow über die Jacquardtabelle"
        }

        /// <summary>
        /// Each new item view model gets a wrapper that knows this control as its parent.
        /// </summary>
        protected override TableItemJacquardWrapperViewModel OnItemAdded(ITableItemJacquardViewModel newItem)//Wird nach OnItemAdded in TableBaseControlViewModel ausgeführt, für die Vorbereitung des Objekt-Eintrages
        {
            return new TableItemJacquardWrapperViewModel(this, newItem);
        }

        /// <summary>
        /// A new list, so reordering it does not reorder InternalItems itself.
        /// </summary>
        protected override IList<TableItemJacquardWrapperViewModel> GetItemsForSorting() //Zur Sortierung der Items über die CopyPaste-Funktion, damit diese in den Richtigen Positionen eingeteilt werden.
        {
            return InternalItems.ToList();
        }

        /// <summary>
        /// Runs after every grid selection change. It first recomputes the combine flag, then picks
        /// the SelectedItem: one selected row gives that row, selected cells that all lie in one
        /// row give that row, cells across several rows or no selection clear it. When the cells
        /// lie in one row that is not a jacquard wrapper, SelectedItem stays unchanged. Finally the
        /// selection is mirrored into the pattern if the toggle is on and not suppressed.
        /// </summary>
        protected override void SelectionChanged()
        {
            ITableItemRefJacquard[] itemsToSelect = SelectedItems.Select(wrapper => wrapper.ItemViewModel.DataItem).ToArray();

            this.allSelectedJacquardItemsHasSameAttributes = false;
            if (itemsToSelect.Length > 1)
            {
                // The reference item is the first entry of the grid's selection list. Example:
                // selected B and C with B first, and the search for B returning B and C, gives
                // true; adding an unequal D gives false.
                ITableItemRefJacquard selectedItem = ((TableItemJacquardWrapperViewModel)this.SelectedDataGridItems[0])?.ItemViewModel.DataItem;
                ITableItemRefJacquard[] correspondendJacItemsInPattern = this.JacquardBusiness.FindTableItemsWithSameAttributes(selectedItem).ToArray();

                this.allSelectedJacquardItemsHasSameAttributes =
                        itemsToSelect.All(item => correspondendJacItemsInPattern.Contains(item));
            }

            if (this.SelectedDataGridItems.Count == 1)
            {
                this.SetSelectedItem(this.SelectedDataGridItems[0] as TableItemJacquardWrapperViewModel);
            }
            else if (this.SelectedDataGridCells.Count > 0)
            {
                List<object> items = this.SelectedDataGridCells.GroupBy(cell => cell.Item).Select(res => res.Key).ToList();
                if (items.Count == 1)
                {
                    if (items.First() is TableItemJacquardWrapperViewModel item)
                    {
                        this.SelectedItem = item;
                    }
                }
                else
                {
                    this.ResetSelectedItem();
                }
            }
            else
            {
                this.ResetSelectedItem();
            }

            if (this.IsSelectSelectedJacquardsInPatternActive && !suppressSelectSelectedJaqcuardsInPattern)
            {
                this.SelectSelectedJacquardsInPattern();
            }
        }

        private void ResetSelectedItem()
        {
            this.SelectedItem = null;
        }

        /// <summary>
        /// A null row or one without an item view model leaves the previous SelectedItem in place.
        /// </summary>
        private void SetSelectedItem(TableItemJacquardWrapperViewModel item)
        {
            if (item?.ItemViewModel != null)
            {
                this.SelectedItem = item;
            }
        }

        /// <summary>
        /// Stores the picked key in the slot chosen by the last GetColorSelectionViewModel call and
        /// closes both color dropdowns of that row. The shared popup is closed even when no row is
        /// targeted.
        /// </summary>
        private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
        {
            if (currentColorSelectionItem != null)
            {
                switch (currentColorSelectionSlot)
                {
                    case JacquardColors.NetPickupColor:
                            currentColorSelectionItem.ItemViewModel.NetPickupBlockColorKey = (Key16)e.Argument.Key;
                        break;
                    case JacquardColors.NetEndColor:
                            currentColorSelectionItem.ItemViewModel.NetEndBlockColorKey = (Key16)e.Argument.Key;
                        break;
                }
                currentColorSelectionItem.IsNetPickupBlockColorKeyDropDownOpen = false;
                currentColorSelectionItem.IsNetEndBlockColorKeyDropDownOpen = false;
            }
            ColorSelectionViewModel.IsDropDownOpen = false;
        }

        /// <summary>
        /// Links a wrapper created outside OnItemAdded back to this control.
        /// </summary>
        protected override void SetParentToItem(TableItemJacquardWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }
        #endregion
        #region PRIVATE
        /// <summary>
        /// Forwards the removed and added wrappers. For a Reset notification both lists are null,
        /// so the groups are not changed by it.
        /// </summary>
        private void OnInternalItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var oldItems = e.OldItems?.OfType<TableItemJacquardWrapperViewModel>().ToArray();
            var newItems = e.NewItems?.OfType<TableItemJacquardWrapperViewModel>().ToArray();
            this.UpdateGroupsOfItemsWithSameAttributes(oldItems, newItems);
        }

        /// <summary>
        /// Same rule as the remove command: an initialized business object and at least one
        /// selected row.
        /// </summary>
        private bool OnSelectJacquardInPatternCommandCanExecute(object obj)
        {
            return this.JacquardBusiness.IsInitialized && this.SelectedItems.Any();
        }

        /// <summary>
        /// Keeps `states` and its subscriptions in step with the single patterns. An added pattern
        /// contributes its design state and, if present, its technic state. A removed pattern drops
        /// every tracked single pattern state that belongs to it; ToArray allows removing from
        /// `states` while iterating. A move changes nothing, and an unknown change type throws.
        /// </summary>
        private void OnSinglePatternsCollectionChanged(object sender, EventArgs<SinglePatternsChangeType, ISinglePatternData> e)
        {
            this.ResetCacheOfSinglePatternDataViewModels();
            switch (e.FirstArgument)
            {
                case SinglePatternsChangeType.Added:
                    {
                        IDesignStateData designState = e.SecondArgument.DesignState;
                        designState.UsedInformation.TableChanged += this.UsedInformationOnTableChanged;
                        this.states.Add(designState);

                        ITechnicStateData technicState = e.SecondArgument.TechnicState;
                        if (technicState is not null)
                        {
                            technicState.UsedInformation.TableChanged += this.UsedInformationOnTableChanged;
                            this.states.Add(technicState);
                        }

                        break;
                    }
                case SinglePatternsChangeType.Removed:
                    foreach (ISinglePatternStateDataBase spState in this.states.OfType<ISinglePatternStateDataBase>().Where(spState => spState.SinglePattern == e.SecondArgument).ToArray())
                    {
                        spState.UsedInformation.TableChanged -= this.UsedInformationOnTableChanged;
                        this.states.Remove(spState);
                    }
                    break;
                case SinglePatternsChangeType.Moved: // Changed (other version): a move adds or removes no state
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            OnPropertyChanged(() => this.SinglePatternDataViewModels);
            OnPropertyChanged(() => this.HasSinglePatternDataViewModels);
        }

        /// <summary>
        /// Pattern element counterpart: an added element's state is subscribed and tracked, a
        /// removed element's state is unsubscribed and dropped, an exchange changes nothing and an
        /// unknown type throws. Only the pattern element list binding is notified.
        /// </summary>
        private void OnPatternElementCollectionChanged(object sender, EventArgs<PatternElementsCollectionChangeType, IPatternElementData> e)
        {
            this.ResetCacheOfPatternElementDataViewModels();
            switch (e.FirstArgument)
            {
                case PatternElementsCollectionChangeType.Added:
                    {
                        IStateDataBase state = e.SecondArgument.StateData;
                        state.UsedInformation.TableChanged += this.UsedInformationOnTableChanged;
                        this.states.Add(state);
                        break;
                    }
                case PatternElementsCollectionChangeType.Removed:
                    foreach (IStateDataBase spState in this.states.Where(state => state == e.SecondArgument.StateData).ToArray())
                    {
                        spState.UsedInformation.TableChanged -= this.UsedInformationOnTableChanged;
                        this.states.Remove(spState);
                    }
                    break;
                case PatternElementsCollectionChangeType.Exchanged: // Changed (other version): the element changed in place
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            OnPropertyChanged(() => this.PatternElementDataViewModels);
        }

        /// <summary>
        /// Pushes a changed configuration default into the matching knitting element helper of
        /// every row; other configuration properties are ignored.
        /// </summary>
        private void OnConfigurationPropertyChanged(object sender, EventArgs<IConfigurationDataViewModel, ConfigurationProperties> e)
        {
            if (e.SecondArgument == ConfigurationProperties.JacquardBlockEndKe)
            {
                this.InternalItems.ForEach(itm => itm.BlockJacquardEndKeHelper.DefaultKeyOrId = e.FirstArgument.JacquardBlockEndKe);
            }
            else if (e.SecondArgument == ConfigurationProperties.JacquardBlockStartKe)
            {
                this.InternalItems.ForEach(itm => itm.BlockJacquardStartKeHelper.DefaultKeyOrId = e.FirstArgument.JacquardBlockStartKe);
            }
            else if (e.SecondArgument == ConfigurationProperties.JacquardIntarsiaStartKe)
            {
                this.InternalItems.ForEach(itm => itm.IntarsiaJacquardStartKeHelper.DefaultKeyOrId = e.FirstArgument.JacquardIntarsiaStartKe);
            }
        }

        /// <summary>
        /// Initializes the business object with the design state of the first single pattern of the
        /// first order that has one. For a project without a pattern collection or patterns, Init
        /// receives null. Presenters that are not an IPatternProjectData leave it uninitialized.
        /// </summary>
        private void InitJacquardBusiness()
        {
            if (this.TableBaseViewModel.DataTable.Presenter is IPatternProjectData patternProjectData)
            {
                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Machine (other version) */ ||
                    patternProjectData.ProjectKind == PatternProjectKind.Pattern ||
                    patternProjectData.ProjectKind == PatternProjectKind.Design)
                {
                    this.JacquardBusiness.Init(patternProjectData.PatternCollection?.Orders
                        .SelectMany(order => order.SinglePatterns).Select(singlePattern => singlePattern.DesignState)
                        .FirstOrDefault());
                }
                else if (false /* patternProjectData.ProjectKind == PatternProjectKind.Knitting (other version) */)
                {
                    IEnumerable<IPatternElementStateData> policies = patternProjectData.PatternElementCollection.PatternElements
                                                                  .Select(pe => pe.StateData);
                    this.JacquardBusiness.Init(policies.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Creates the four shared selector helpers, each with its own folder. The three transition
        /// helpers also show a default entry, which is taken from the configuration when a pattern
        /// collection view model exists; OnConfigurationPropertyChanged later keeps it current.
        /// </summary>
        private void InitKnittingElementSelector()
        {
            this.jacquardKeHelper = new KnittingActionSelectorHelper(this.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Ke, ModuleTypes.Zebra (no such module types here) */ },
                ShowChangeDirectoryEntry = true,
                FolderId = ConstantId.JacquardFolderId
            };

            this.blockJacquardStartKeHelper = new KnittingActionSelectorHelper(this.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Transitions (no such module type here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes>() { /* other version: ModuleSubTypes.BlockTba (no such sub type here) */ },
                ShowChangeDirectoryEntry = true,
                ShowDefaultEntry = true,
                FolderId = ConstantId.JacquardBlockTransitionStartFolderId
            };
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.blockJacquardStartKeHelper.DefaultKeyOrId = this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe;
            }

            this.blockJacquardEndKeHelper = new KnittingActionSelectorHelper(this.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Transitions (no such module type here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes>() { /* other version: ModuleSubTypes.HideTba (no such sub type here) */ },
                ShowChangeDirectoryEntry = true,
                ShowDefaultEntry = true,
                FolderId = ConstantId.JacquardBlockTransitionEndFolderId
            };
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.blockJacquardEndKeHelper.DefaultKeyOrId = this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe;
            }

            this.intarsiaJacquardStartKeHelper = new KnittingActionSelectorHelper(this.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Transitions (no such module type here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes>() { /* other version: ModuleSubTypes.IntarsiaTransistion (no such sub type here) */ },
                ShowChangeDirectoryEntry = true,
                ShowDefaultEntry = true,
                FolderId = ConstantId.JacquardIntarsiaTransitionStartFolderId
            };
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.intarsiaJacquardStartKeHelper.DefaultKeyOrId = this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe;
            }
        }

        /// <summary>
        /// The helper is shared across rows, so its change handlers are cleared before it is handed
        /// out; a caller has to subscribe after calling, and earlier subscribers no longer receive
        /// changes.
        /// </summary>
        internal KnittingActionSelectorHelper GetJacquardKeHelper()
        {
            this.jacquardKeHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return this.jacquardKeHelper;
        }

        internal KnittingActionSelectorHelper GetBlockJacquardStartKeHelper()
        {
            this.blockJacquardStartKeHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return this.blockJacquardStartKeHelper;
        }

        internal KnittingActionSelectorHelper GetBlockJacquardEndKeHelper()
        {
            this.blockJacquardEndKeHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return this.blockJacquardEndKeHelper;
        }

        internal KnittingActionSelectorHelper GetIntarsiaJacquardStartKeHelper()
        {
            this.intarsiaJacquardStartKeHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return this.intarsiaJacquardStartKeHelper;
        }

        /// <summary>
        /// Null marks the single pattern list as stale; the getter rebuilds it on its next read.
        /// </summary>
        private void ResetCacheOfSinglePatternDataViewModels()
        {
            this.cachedSinglePatternDataViewModel = null;
        }
        private void ResetCacheOfPatternElementDataViewModels()
        {
            this.cachedPatternElementDataViewModel = null;
        }

        /// <summary>
        /// Only changes to the jacquard table matter. Both usage caches are dropped and all four
        /// bindings notified, so the lists are rebuilt when the view reads them next.
        /// </summary>
        private void UsedInformationOnTableChanged(object sender, EventArgs<TableKind, Key16, bool> e)
        {
            if (e.FirstArgument == TableKind.Jacquard)
            {
                if (this.cachedSinglePatternDataViewModel != null)
                {
                    this.ResetCacheOfSinglePatternDataViewModels();
                }
                if (this.cachedPatternElementDataViewModel != null)
                {
                    this.ResetCacheOfPatternElementDataViewModels();
                }
                OnPropertyChanged(() => this.SinglePatternDataViewModels);
                OnPropertyChanged(() => this.PatternElementDataViewModels);
                OnPropertyChanged(() => this.HasSinglePatternDataViewModels);
                OnPropertyChanged(() => this.HasPatternElementDataViewModels);
            }
        }

        /// <summary>
        /// Collects every open view that shows state data. Trace.Assert reports a view without
        /// StateData but does not remove it, which is why callers still test StateData for null.
        /// </summary>
        private static IDocumentWindowStateDataViewModelBase[] GetAllOpenStateDataViews()
        {
            //all patterns
            var allStateDataViewsViewModels = ApplicationService.ViewManagerService.GetAllViews().OfType<IDocumentWindowStateDataViewModelBase>().ToArray();
            foreach (IDocumentWindowStateDataViewModelBase designStateDataViewModelBase in allStateDataViewsViewModels)
            {
                System.Diagnostics.Trace.Assert(designStateDataViewModelBase.StateData != null,
                    "(PHX-32270) IDocumentWindowSymbolViewBaseViewModel.StateData is null: " +
                    designStateDataViewModelBase.Title);
            }
            return allStateDataViewsViewModels;
        }

        #region Transactions

        /// <summary>
        /// Marking the groups stale at the start of a paste means that any row change during the
        /// paste reads freshly rebuilt groups.
        /// </summary>
        private void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
        {
            if (e.Argument == TransactionId.CopyPasteTable)
            {
                InvalidateGroupsOfItems();
            }
        }

        /// <summary>
        /// Marking them stale again at the end means the next read rebuilds the groups from the
        /// rows as they are after the paste.
        /// </summary>
        private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            if (e.Argument == TransactionId.CopyPasteTable)
            {
                this.InvalidateGroupsOfItems();
            }
        }

        #endregion
        #endregion
    }
}
