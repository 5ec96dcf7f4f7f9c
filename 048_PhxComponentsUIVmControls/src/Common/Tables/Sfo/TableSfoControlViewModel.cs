/*
 * Presents the supplier (Sfo) table in a data grid: it defines the grid columns, wraps table items
 * into row wrappers and shows them through a ListCollectionView. The view uses a swappable filter,
 * live sorting and a custom sort comparer. The constructor's order matters: existing items are
 * wrapped first, then columns are built, then the view is created and sorted, and only then are
 * commands, the table refresh and the column value ranges set up. Column lookups later cast each
 * column's identification back to the private column enum, so every column added in CreateColumns
 * must carry one of its values. Refresh and remove-unused actions are passed to an IFournisseur
 * service that is resolved from the dependency injection factory on each call.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Sfo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.DataGridEdit;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.DataGridEdit.EditArgs;
    using Phx.Components.UI.BasicControls.Enums;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Resources;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
    using Phx.Components.ViewModelFactory.StaticRepositories;
    using Phx.Interface.Framework.Annotations.LoggingAndHelp.HelpTopic;
    using Phx.Interface.Framework.Annotations.LoggingAndHelp.HelpTopic.Enum;

    /// <summary>
    /// The generic base class arguments fix the table, item, node and wrapper types, so the base's
    /// item handling produces TableItemSfoWrapperViewModel rows.
    /// </summary>
    [HelpTopic(HelpTopicId.MainWindow_Table_Fournisseur)]
    public sealed class TableSfoControlViewModel :
        TableBaseControlViewModel<ITableRefSfo, ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel, TableItemSfoWrapperViewModel>
    {
        /// <summary>
        /// Each value tags exactly one column wrapper through ColumnIdentification. The order of
        /// values here is not the display order, which comes from the Add sequence in
        /// CreateColumns.
        /// </summary>
        private enum SfoColumns
        {
            FournisseurKey,
            FournisseurKeyColor,
            IsShownSubItems,
            Key,
            FournisseurGroup,
            WorkingCorrection,
            LoweringCorrection,
            CommuteCorrection,
            OperationMode,
            REC,
            IsInSetup,
            SinglePattern,
            Description,
        }

        #region Constructors and Destructors

        /// <summary>
        /// When no pattern collection is loaded, this returns before any column, view or command is
        /// created, so ListCollectionView and both commands stay null and IsItemsInitialized is
        /// never set.
        /// </summary>
        public TableSfoControlViewModel(ITableSfoViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
            {
                return;
            }

            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Atc
                || PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PhsWindow */)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineChanged;
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged +=
                    this.OnFeedWheelOnDataChanged;
            }

            // Initialize main items by adding all available.
            this.OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.TableBaseViewModel.Items));

            // Columns must exist before UpdateColumnVisibility runs, because it looks the REC
            // column up in ColumnsSource and does nothing while that collection is empty.
            this.CreateColumns();
            this.UpdateColumnVisibility();

            // The starting filter, BaseUsedItemFilter, is the same predicate UpdateFilter installs
            // for TableFilter.AllItems.
            var collectionView = new System.Windows.Data.ListCollectionView(this.InternalItems) { Filter = this.BaseUsedItemFilter, };
            this.ListCollectionView = collectionView;

            // Live sorting re-sorts a row as soon as one of these properties changes, with no
            // manual Refresh. The property paths are built from the DummyItem expressions, so
            // renaming a property keeps the paths in step.
            if (this.ListCollectionView.CanChangeLiveSorting)
            {
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.TableFournisseurIndex));
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.FournisseurGroup));
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                this.ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                this.ListCollectionView.IsLiveSorting = true;
            }

            // Live filtering re-evaluates a row's filter result when one of the properties
            // registered by the base helper changes.
            if (this.ListCollectionView.CanChangeLiveFiltering)
            {
                this.AddTestFilterLiveFilterProperties(this.ListCollectionView);
                this.ListCollectionView.IsLiveFiltering = true;
            }

            // This step needs ListCollectionView already assigned, because the comparer is
            // installed on that view.
            this.UpdateCustomSortComparer();

            this.IsItemsInitialized = true;

            this.RefreshTableCommand = new ActionCommand(this.OnRefreshTableCommandExecute);
            this.RemoveUnusedEntriesCommand = new ActionCommand(this.OnRemoveUnusedEntriesCommandExecute);

            // Asks the supplier service to update the table data once, then sets the four numeric
            // columns' ranges for the current feed wheel type.
            this.UpdateTable();
            this.UpdateTableMinMaxValues();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigned only in the constructor; afterwards only its Filter is swapped, by
        /// UpdateFilter. It is null when the constructor returned early.
        /// </summary>
        public System.Windows.Data.ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Runs UpdateTable, which hands the whole project data to the supplier service.
        /// </summary>
        public ActionCommand RefreshTableCommand { get; }

        /// <summary>
        /// Runs RemoveUnusedItems, which hands the whole project data to the supplier service.
        /// </summary>
        public ActionCommand RemoveUnusedEntriesCommand { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Ends by handing the shared table teardown to base.Cleanup.
        /// </summary>
        public override void Cleanup()
        {
            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Atc
                    || PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PhsWindow */)
                {
                    PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineChanged;
                    PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged -=
                        this.OnFeedWheelOnDataChanged;
                }
            }

            base.Cleanup();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The comparer is reinstalled before the base reset, so the reset sort order follows the
        /// group or order comparer that matches the current IsWorkingWithOrders state.
        /// </summary>
        protected override void OnResetSortCommandExecute()
        {
            this.UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        /// <summary>
        /// If the current filter hides the requested row, the active filter is changed to one under
        /// which the row can appear. OwnItems and FirmwareItems simply swap with each other
        /// whatever the row is. The setup filter picks the filter by the item's IsFirmware flag,
        /// for example a firmware item switches to FirmwareItems. AllItems and any other value keep
        /// the current filter.
        /// </summary>
        protected override void RequestBringIntoView(TableItemSfoWrapperViewModel itemToSelect)
        {
            if (!this.ListCollectionView.Contains(itemToSelect))
            {
                switch (this.ActiveTableFilter)
                {
                    case TableFilter.OwnItems:
                        this.ActiveTableFilter = TableFilter.FirmwareItems;
                        break;
                    case TableFilter.FirmwareItems:
                        this.ActiveTableFilter = TableFilter.OwnItems;
                        break;
                    case TableFilter.ItemsFilterSetup:
                        this.ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.FirmwareItems : TableFilter.OwnItems;
                        break;
                    default:
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Columns are appended in display order. The name and group columns are read-only and
        /// hidden from the header context menu. The colour column has no translation keys.
        /// </summary>
        internal override void CreateColumns()
        {
            this.ColumnsSource.Add(
                new CustomTemplateColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.FournisseurKey)
                {
                    CustomDataTemplate = DataGridCellDataTemplateResource.TableSfoFournisseurIndexDataTemplate,
                    CellProperties = { CanUserEdit = false },
                    ColumnProperties =
                        {
                            IsAvailableInHeaderContextMenu = false,
                            TranslationKey = "TableSfo_Column_Name",
                            TranslationToolTipKey = "TableSfo_Column_Name_Tooltip"
                        }
                });
            this.ColumnsSource.Add(
                new CustomTemplateColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.FournisseurKeyColor)
                {
                    CustomDataTemplate = DataGridCellDataTemplateResource.TableSfoFournisseurIndexColorDataTemplate,
                    CellProperties = { CanUserEdit = false }
                });
            this.ColumnsSource.Add(this.CreateColumnIsShownSubItems(TableSfoControlViewModel.SfoColumns.IsShownSubItems));
            this.ColumnsSource.Add(this.CreateColumnKey(TableSfoControlViewModel.SfoColumns.Key));
            // SinglePattern is placed right after Key, although the column enum lists it near the
            // end.
            this.ColumnsSource.Add(this.CreateColumnSinglePattern(TableSfoControlViewModel.SfoColumns.SinglePattern));
            this.ColumnsSource.Add(
                new CustomTemplateColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.FournisseurGroup)
                {
                    CustomDataTemplate = DataGridCellDataTemplateResource.TableSfoFournisseurGroupDataTemplate,
                    CellProperties = { CanUserEdit = false },
                    ColumnProperties =
                        {
                            IsAvailableInHeaderContextMenu = false,
                            TranslationKey = "TableSfo_Column_Group",
                            TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
                        }
                });
            // The range set here is the first value only; UpdateTableMinMaxValues overwrites
            // MinValue and MaxValue by feed wheel type. Unlike the next three value columns, this
            // one has no IsEnabledBindingPath, so its cell is not disabled for rows where IsNotAtc
            // is false.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.WorkingCorrection)
                {
                    Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.WorkingCorrection),
                    CanBeNull = true,
                    DecimalPlaces = 1,
                    MaxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue,
                    MinValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue,
                    StepSize = 0.1,
                    StringFormat = "0.0",
                    CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
                    ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "TableSfo_Column_WorkingCorrection",
                            TranslationToolTipKey = "TableSfo_Column_WorkingCorrection_Tooltip"
                        }
                });
            // The cell is editable only while the row's current node reports IsNotAtc as true. The
            // null value is allowed and shown as empty.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.LoweringCorrection)
                {
                    Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.LoweringCorrection),
                    CanBeNull = true,
                    DecimalPlaces = 1,
                    MaxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue,
                    MinValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue,
                    StepSize = 0.1,
                    StringFormat = "0.0",
                    CellProperties =
                        {
                            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                        },
                    ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "TableSfo_Column_LoweringCorrection",
                            TranslationToolTipKey = "TableSfo_Column_LoweringCorrection_Tooltip"
                        }
                });
            // Same enable rule and one-decimal format as the lowering column. Its range is also
            // replaced later per feed wheel type.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.CommuteCorrection)
                {
                    Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CommuteCorrection),
                    DecimalPlaces = 1,
                    CanBeNull = true,
                    MaxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue,
                    MinValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue,
                    StepSize = 0.1,
                    StringFormat = "0.0",
                    CellProperties =
                        {
                            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                        },
                    ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "TableSfo_Column_CommuteCorrection",
                            TranslationToolTipKey = "TableSfo_Column_CommuteCorrection_Tooltip"
                        }
                });
            // Each row binds its own option list through OperationModeItems, so rows can offer
            // different modes. The chosen mode may be null.
            this.ColumnsSource.Add(
                new ComboBoxColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.OperationMode)
                {
                    Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SelectedOperationMode),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.OperationModeSfoComboBoxDataTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OperationModeItems),
                    CanBeNull = true,
                    CellProperties =
                        {
                            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc)
                        },
                    ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "TableSfo_Column_OperationMode",
                            TranslationToolTipKey = "TableSfo_Column_OperationMode_Tooltip"
                        }
                });
            // Integer column with DecimalPlaces 0 and StepSize 1, with no StringFormat set. Its
            // visibility is switched in UpdateColumnVisibility.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(TableSfoControlViewModel.SfoColumns.REC)
                {
                    Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.REC),
                    DecimalPlaces = 0,
                    CanBeNull = true,
                    MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue,
                    MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue,
                    StepSize = 1,
                    CellProperties =
                        {
                            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                        },
                    ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "TableSfo_Column_REC",
                            TranslationToolTipKey = "TableSfo_Column_REC_Tooltip"
                        }
                });
            // Description and IsInSetup are appended last, after REC.
            this.ColumnsSource.Add(this.CreateColumnDescription(TableSfoControlViewModel.SfoColumns.Description));
            this.ColumnsSource.Add(this.CreateColumnIsInSetup(TableSfoControlViewModel.SfoColumns.IsInSetup));
        }

        protected override void CopyItemToMainItem(
            ITableItemRefSfo clipboardItem,
            TableItemSfoWrapperViewModel wrapperItem)
        {
        }

        protected override void CopyItemToSinglePatternItem(
            ITableItemRefSfo clipboardItem,
            TableItemSfoWrapperViewModel wrapperItem,
            ushort singlePatternKey)
        {
        }

        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            return null;
        }

        /// <summary>
        /// Only main items take part, never sub-node rows. The FirmwareItems filter yields firmware
        /// main items, and every other filter (all, own, setup) yields the non-firmware main items.
        /// A new list is returned each time.
        /// </summary>
        protected override IList<TableItemSfoWrapperViewModel> GetItemsForSorting()
        {
            if (this.ActiveTableFilter == TableFilter.FirmwareItems)
            {
                return (from itm in this.InternalItems where itm.IsMainItem && itm.ItemViewModel.IsFirmware select itm).ToList();
            }

            return (from itm in this.InternalItems where itm.IsMainItem && !itm.ItemViewModel.IsFirmware select itm).ToList();
        }

        /// <summary>
        /// The new item is marked as a favourite before it is added. The wrapper is found by
        /// equality against the returned view model among InternalItems. If AddItem returns null or
        /// no wrapper matches, nothing is selected.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = this.TableBaseViewModel.CreateItem();
            newItem.IsFavorite = true; // default value
            var viewModel = this.TableBaseViewModel.AddItem(newItem);

            if (viewModel != null)
            {
                var wrapper = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(viewModel));
                if (wrapper != null)
                {
                    this.SelectAndScrollToItem(wrapper);
                }
            }
        }

        /// <summary>
        /// The item's main node gets the main-row wrapper. Any other node gets a wrapper bound to
        /// that node, which makes it a sub-row under the same item.
        /// </summary>
        protected override TableItemSfoWrapperViewModel OnItemAdded(
            ITableItemSfoViewModel newItem,
            ITableItemNodeSfoViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemSfoWrapperViewModel(this, newItem);
            }

            return new TableItemSfoWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// Removal is enabled if at least one selected wrapper is a main, single-pattern row whose
        /// item is neither referenced nor used in a Sintral function. Objects of other types are
        /// ignored, and an empty selection gives false.
        /// </summary>
        protected override bool OnRemoveItemCommandCanExecute(IList items)
        {
            return
                items.OfType<TableItemSfoWrapperViewModel>()
                    .Any(itm => !itm.ItemViewModel.IsReferenced && !itm.ItemViewModel.IsUsedInSintralFunction && itm.IsMainItem && itm.IsSinglePatternItem);
        }

        /// <summary>
        /// Gives the wrapper this control as its parent, as its constructor does in OnItemAdded.
        /// </summary>
        protected override void SetParentToItem(TableItemSfoWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// REC is hidden when the active feed wheel type is BTSR_CAN and shown for any other type.
        /// Without a pattern collection its visibility is left as it was. The REC lookup with First
        /// is reached only after CreateColumns has run, and CreateColumns always adds REC.
        /// </summary>
        protected override void UpdateColumnVisibility()
        {
            if (this.ColumnsSource.Any())
            {
                var rec = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.REC);

                if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    rec.ColumnProperties.IsVisible = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.BTSR_CAN /* BTSR */;
                }
            }

            base.UpdateColumnVisibility();
        }

        /// <summary>
        /// The group comparer is the default, including when no pattern collection exists. The
        /// order comparer is used only while the collection works with orders.
        /// </summary>
        protected override void UpdateCustomSortComparer()
        {
            IComparer customSortComparer = new TableSfoWorkWithGroupsCustomSort();
            var patternCollectionViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel;
            if (patternCollectionViewModel != null && patternCollectionViewModel.IsWorkingWithOrders)
            {
                customSortComparer = new TableSfoWorkWithOrdersCustomSort();
            }

            TableBaseControlViewModel.SetCustomSort(this.ListCollectionView, customSortComparer, this.CurrentDataGrid);
        }

        /// <summary>
        /// A null view gives 0. If CurrentItem is not in the filtered view, IndexOf returns -1.
        /// </summary>
        protected override int GetSelectedIndex()
        {
            return this.ListCollectionView?.IndexOf(this.ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Refresh runs first so that the position is applied to the re-filtered, re-sorted order.
        /// MoveCurrentToPosition accepts -1 (no current item) but throws for a position at or
        /// beyond the row count.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (this.ListCollectionView == null)
            {
                return;
            }

            this.ListCollectionView.Refresh();
            this.ListCollectionView.MoveCurrentToPosition(moveTo);
            this.ScrollToItem(this.ListCollectionView.CurrentItem);
        }

        protected override void UpdateListCollectionFilter()
        {
            this.UpdateFilter();
        }

        /// <summary>
        /// Each filter value maps to one predicate, and setting Filter makes the view re-filter its
        /// rows. An unlisted value keeps the previous predicate.
        /// </summary>
        private void UpdateFilter()
        {
            switch (this.ActiveTableFilter)
            {
                case TableFilter.AllItems:
                    this.ListCollectionView.Filter = this.BaseUsedItemFilter;
                    break;

                case TableFilter.OwnItems:
                    this.ListCollectionView.Filter = this.BaseOwnItemFilter;
                    break;

                case TableFilter.FirmwareItems:
                    this.ListCollectionView.Filter = this.BaseFirmwareItemFilter;
                    break;

                case TableFilter.ItemsFilterSetup:
                    this.ListCollectionView.Filter = this.ItemsFilterSetup;
                    break;

                default:
                    break;
            }
        }

        private void OnFeedWheelOnDataChanged(object sender, EventArgs<FeedWheelProperties> e)
        {
            if (false /* other version: e.Argument == FeedWheelProperties.FeedWheelTypeClutch
                || e.Argument == FeedWheelProperties.FeedWheelTypeMultigrip
                || e.Argument == FeedWheelProperties.FeedWheelTypeFixed */)
            {
                this.UpdateColumnVisibility();
                this.UpdateTableMinMaxValues();
            }
        }

        /// <summary>
        /// Sets the min and max of the REC and three correction number columns from the active feed
        /// wheel type. The casts hold because CreateColumns builds all four as
        /// NumberColumnPropertyWrapper.
        /// </summary>
        private void UpdateTableMinMaxValues()
        {
            // This branch is taken for every feed wheel type except LGL_CAN. It is also taken when
            // there is no pattern collection, because the null-conditional chain then yields null,
            // which is unequal to LGL_CAN. The ranges are written only after the null check below.
            if (true /* other version: this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.MultiGrip */
                && this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.LGL_CAN /* LGL */)
            {
                if (this.ColumnsSource.Any())
                {
                    var rec = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.REC);
                    var commuteCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.CommuteCorrection);
                    var workingCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.WorkingCorrection);
                    var loweringCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.LoweringCorrection);

                    // Any type other than LGL_CAN, including BTSR_CAN, gets the Memminger ranges
                    // for all four columns here.
                    if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        ((NumberColumnPropertyWrapper)rec).MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        ((NumberColumnPropertyWrapper)rec).MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;

                        ((NumberColumnPropertyWrapper)commuteCorrection).MaxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)commuteCorrection).MinValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue;

                        ((NumberColumnPropertyWrapper)workingCorrection).MaxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)workingCorrection).MinValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue;

                        ((NumberColumnPropertyWrapper)loweringCorrection).MaxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)loweringCorrection).MinValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue;
                    }
                }
            }
            else if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.LGL_CAN /* LGL */)
            {
                if (this.ColumnsSource.Any())
                {
                    var rec = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.REC);
                    var commuteCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.CommuteCorrection);
                    var workingCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.WorkingCorrection);
                    var loweringCorrection = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.LoweringCorrection);

                    // LGL_CAN gets LGL ranges for the three correction columns, while REC keeps
                    // the Memminger range.
                    if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        ((NumberColumnPropertyWrapper)rec).MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        ((NumberColumnPropertyWrapper)rec).MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;

                        ((NumberColumnPropertyWrapper)commuteCorrection).MaxValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)commuteCorrection).MinValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MinValue;

                        ((NumberColumnPropertyWrapper)workingCorrection).MaxValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)workingCorrection).MinValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MinValue;

                        ((NumberColumnPropertyWrapper)loweringCorrection).MaxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue;
                        ((NumberColumnPropertyWrapper)loweringCorrection).MinValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MinValue;
                    }
                }
            }
            else if (this.ColumnsSource.Any())
            {
                var rec = this.ColumnsSource.First(itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.REC);
                var commuteCorrection = this.ColumnsSource.First(
                    itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.CommuteCorrection);
                var workingCorrection = this.ColumnsSource.First(
                    itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.WorkingCorrection);
                var loweringCorrection = this.ColumnsSource.First(
                    itm => (TableSfoControlViewModel.SfoColumns)itm.ColumnIdentification == TableSfoControlViewModel.SfoColumns.LoweringCorrection);

                if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    ((NumberColumnPropertyWrapper)rec).MaxValue = ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue;
                    ((NumberColumnPropertyWrapper)rec).MinValue = ValueRanges.Table_Fournisseur_BTSR_REC_MinValue;

                    ((NumberColumnPropertyWrapper)commuteCorrection).MaxValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue;
                    ((NumberColumnPropertyWrapper)commuteCorrection).MinValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue;

                    ((NumberColumnPropertyWrapper)workingCorrection).MaxValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue;
                    ((NumberColumnPropertyWrapper)workingCorrection).MinValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue;

                    ((NumberColumnPropertyWrapper)loweringCorrection).MaxValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue;
                    ((NumberColumnPropertyWrapper)loweringCorrection).MinValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue;
                }
            }
        }

        private void OnRefreshTableCommandExecute()
        {
            this.UpdateTable();
        }

        private void OnRemoveUnusedEntriesCommandExecute()
        {
            this.RemoveUnusedItems();
        }

        /// <summary>
        /// The service instance is resolved anew on every call and receives the whole project data,
        /// not only this table.
        /// </summary>
        private void UpdateTable()
        {
            DependencyInjectionFactory.GetInstance<Business.IFournisseur>().UpdateTableSfo(this.PatternProjectDataViewModel.PatternProjectData);
        }

        /// <summary>
        /// Resolves the same service type and asks it to drop the unused entries from the project
        /// data.
        /// </summary>
        private void RemoveUnusedItems()
        {
            DependencyInjectionFactory.GetInstance<Business.IFournisseur>().RemoveUnusedItemsInTableSfoI(this.PatternProjectDataViewModel.PatternProjectData);
        }

        /// <summary>
        /// Objects that are not wrappers are rejected. A wrapper passes when its sub-row is visible
        /// and its item is used, in setup, or used in a Sintral function; for example, a visible
        /// row with IsUsed false but IsInSetup true is shown.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            var wrapper = o as TableItemSfoWrapperViewModel;
            if (wrapper == null)
            {
                return false;
            }

            return wrapper.IsSubItemVisible && (wrapper.ItemViewModel.IsUsed || wrapper.ItemViewModel.IsInSetup || wrapper.ItemViewModel.IsUsedInSintralFunction);
        }

        private void OnMachineChanged(object sender, EventArgs e)
        {
            this.UpdateColumnVisibility();
        }
        #endregion
    }
}
