/*
 * Drives a data grid over the stitch-length-second table items. The constructor wraps the base
 * class's InternalItems in a ListCollectionView and sets up its filter, custom sort comparer, and
 * live sorting and filtering. It then builds wrappers for the table's existing Items, creates the
 * columns and sets which ones are visible. ActiveTableFilter decides which predicate the view
 * applies, which main items can be re-sorted, and which filter is switched to when an item to be
 * shown is filtered out. Copy and paste write clipboard data onto main-item or single-pattern
 * wrappers, keyed by one of two format names.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Controls.DataGrid.ColumnDefinition;
using Phx.Components.Controls.DataGrid.HeaderInformation;
using Phx.Components.Controls.DataGrid.RowDetailsDefinition;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Visitor;
using Phx.Components.Infrastructure;
using Phx.Components.Modules.PatternProject.EventPublishers;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.HeaderInformation;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Services.DialogService;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond
{
    #region TableStitchLengthSecondControlViewModel

    /// <summary>
    /// UI-Control für Tabelle für Abhängigen Nps-Wert
    /// </summary>
    [HelpTopic(HelpTopicId.Table_StitchLengthSecond)]
    public sealed class TableStitchLengthSecondControlViewModel :
        TableBaseControlViewModel<ITableRefStitchLengthSecond, ITableItemRefStitchLengthSecond, ITableItemStitchLengthSecondViewModel,
            ITableItemRefNodeStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel,
            TableItemStitchLengthSecondsWrapperViewModel>
    {
        #region Constructor

        /// <summary>
        /// The order of steps matters. The view must exist before the comparer, the live properties
        /// and the item seeding use it. Columns are created after seeding, so that
        /// UpdateColumnVisibility can look for single-pattern wrappers in InternalItems.
        /// IsItemsInitialized is set last.
        /// </summary>
        public TableStitchLengthSecondControlViewModel(ITableStitchLengthSecondViewModel tableBaseViewModel) : base(tableBaseViewModel)
        {
            // ListCollectionView initialisieren mit Einträgen in TableVms;
            // Andernfalls werden mehrere "Leere" Tabellen gerendert wenn gewechselt wird;
            // Zudem ist es zwingend notwendig das mit dem Initialisieren von ListCollectionView ein Sorting angegeben wird
            // Durch diesen "generischeren" Weg wird zusätzlich je nach Filter sortiert, b.iw. nur die verwendeten oder nur die Eigenen, etc.

            ListCollectionView = new ListCollectionView(InternalItems)
            {
                Filter = BaseUsedItemFilter
            };

            // Puts the orders-or-groups comparer on the view that was just assigned. It runs
            // before live sorting is enabled, so the first ordering already uses it.
            UpdateCustomSortComparer();

            // ListCollectionView throws if IsLiveSorting is set while CanChangeLiveSorting is
            // false, so the whole block is guarded.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                // The property paths are built as strings from DummyItem expressions. When any of
                // these values changes on an item, the view re-sorts that item without a full
                // Refresh.
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));

                ListCollectionView.IsLiveSorting = true;
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // A base helper registers the properties whose changes make the view re-run its
                // filter on an item. IsLiveFiltering is then enabled under the same capability
                // guard as sorting.
                AddTestFilterLiveFilterProperties(ListCollectionView);

                ListCollectionView.IsLiveFiltering = true;
            }

            // The NPS index column binds its validation to ParentViewModel.IndexDirectValidation,
            // so this property must be set before the columns are created.
            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;

            // Replays all current table items as a single Add notification, so the base change
            // handler builds their wrappers the same way it does for items added later.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

            CreateColumns();
            UpdateColumnVisibility();

            IsItemsInitialized = true;
        }

        #endregion

        #region Properties

        public Validator IndexDirectValidation { get; }

        public ListCollectionView ListCollectionView { get; }

        #endregion

        #region Methods

        /// <summary>
        /// If the wrapper is hidden by the active filter, the filter is switched before the base
        /// class scrolls to it. OwnOnly and FirmwareOnly swap, and NotUsed picks one of them by the
        /// item's IsFirmware. Example: a firmware item requested while OwnOnly is active switches
        /// to FirmwareOnly. Under None the filter is left as it is.
        /// </summary>
        protected override void RequestBringIntoView(TableItemStitchLengthSecondsWrapperViewModel itemToSelect)
        {
            if (!ListCollectionView.Contains(itemToSelect))
            {
                switch (ActiveTableFilter)
                {
                    case TableFilter.OwnOnly:
                        ActiveTableFilter = TableFilter.FirmwareOnly;
                        break;
                    case TableFilter.FirmwareOnly:
                        ActiveTableFilter = TableFilter.OwnOnly;
                        break;
                    case TableFilter.NotUsed:
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.FirmwareOnly : TableFilter.OwnOnly;
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Columns appear in the order they are added. Later code finds columns by casting
        /// ColumnIdentification back to StitchLengthSecondColumns with First, so the IsFirmware,
        /// SinglePattern, IsShownSubItems and SortIndex columns must stay in this list.
        /// </summary>
        internal override void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(StitchLengthSecondColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(StitchLengthSecondColumns.IsShownSubItems));

            ColumnsSource.Add(CreateColumnIsInGlobalStatusFront(StitchLengthSecondColumns.IsInGlobalStatusFront));
            ColumnsSource.Add(CreateColumnIsInGlobalStatusRear(StitchLengthSecondColumns.IsInGlobalStatusRear));
            ColumnsSource.Add(CreateColumnKey(StitchLengthSecondColumns.Key));

            // NpsIndexEditable is edited here. It may be null when the item is not used in a
            // Sintral function. The cell shows only on main rows, is enabled by CanEditNpsIndex,
            // and sorts by the current node's NpsIndexSortable. The column cannot be hidden from
            // the header menu.
            var nPSIndex = new TextColumnPropertyWrapper(StitchLengthSecondColumns.NpsIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.NpsIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanEditNpsIndex)
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "NPSIndexHeaderTables",
                    TranslationToolTipKey = "NPSIndexTooltipTables",
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.NpsIndexSortable)
                }
            };
            ColumnsSource.Add(nPSIndex);
            ColumnsSource.Add(CreateColumnSinglePattern(StitchLengthSecondColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(StitchLengthSecondColumns.ColorPicker));

            ColumnsSource.Add(CreateColumnIsFirmware(StitchLengthSecondColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // The value is edited with one decimal place in steps of 0.1, kept between the
            // ValueRanges limits. For example, from 2.0 one step up gives 2.1. A null value is
            // allowed only on single-pattern rows.
            var value = new NumberColumnPropertyWrapper(StitchLengthSecondColumns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Value),
                DecimalPlaces = 1,
                MaxValue = ValueRanges.Table_StitchLengthSecond_Value_MaxValue,
                MinValue = ValueRanges.Table_StitchLengthSecond_Value_MinValue,
                StepSize = 0.1,
                StringFormat = "0.0",
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanEditValue)
                },
                ColumnProperties =
                {
                    TranslationKey = "NPSValueHeaderTables",
                    TranslationToolTipKey = "NPSValueTooltipTables"
                }
            };
            ColumnsSource.Add(value);

            ColumnsSource.Add(CreateColumnDescription(StitchLengthSecondColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(StitchLengthSecondColumns.MatchingName));

            ColumnsSource.Add(CreateColumnIsFromTemplate(StitchLengthSecondColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(StitchLengthSecondColumns.IsFavorite));
            ColumnsSource.Add(CreateColumnIsOverwritable(StitchLengthSecondColumns.IsOverwritable));
            ColumnsSource.Add(CreateColumnIsInSetup(StitchLengthSecondColumns.IsInSetup));

            // Every column gets a pick handler. The rear global status column gets PickItemRear,
            // and continue keeps the general PickItem assignment from overwriting it.
            foreach (var columnPropertyWrapper in ColumnsSource)
            {
                if ((StitchLengthSecondColumns)columnPropertyWrapper.ColumnIdentification == StitchLengthSecondColumns.IsInGlobalStatusRear)
                {
                    columnPropertyWrapper.CellProperties.HandlePickAction = PickItemRear;
                    continue;
                }


                columnPropertyWrapper.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// A paste onto a main row takes the NPS index, the item color through PhxClone, the main
        /// node's description and value, and the favorite, overwritable and setup flags. The key
        /// and the firmware flag of the target are left unchanged.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefStitchLengthSecond clipboardItem, TableItemStitchLengthSecondsWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.NpsIndex = clipboardItem.NpsIndex;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.Value = clipboardItem.MainNode.Value;

            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        protected override void CopyItemToSinglePatternItem(ITableItemRefStitchLengthSecond clipboardItem, TableItemStitchLengthSecondsWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            // First throws InvalidOperationException if the clipboard item has no node for this
            // single pattern key. Only that node's description and value are pasted.
            ITableItemRefNodeStitchLengthSecond node = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);

            wrapperItem.CurrentNodeViewModel.Description = node.Description;
            wrapperItem.CurrentNodeViewModel.Value = node.Value;
        }

        /// <summary>
        /// Returns the clipboard format name for each wrapper type, so main rows and single-pattern
        /// rows each paste only their own kind of data. Any other type returns null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableStitchLengthSecondIndex";
                case WrapperType.SinglePatternItem:
                    return "TableStitchLengthSecondIndexRegionNode";
            }

            return null;
        }

        /// <summary>
        /// Only main items from one group take part in re-sorting: the firmware items under
        /// FirmwareOnly, and the own (non-firmware) items under every other filter, including None
        /// and NotUsed.
        /// </summary>
        protected override IList<TableItemStitchLengthSecondsWrapperViewModel> GetItemsForSorting()
        {
            return ActiveTableFilter == TableFilter.FirmwareOnly
                ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList()
                : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
        }

        protected override void OnAddItemCommandExecute()
        {
            // The new item is created through the table view model, marked as a favorite, and then
            // added. A null result from AddItem means nothing is selected.
            ITableItemRefStitchLengthSecond newTableItem = TableBaseViewModel.CreateItem();
            // New entries are always custom and favourite, so they show up under the own filter.
            // newTableItem.ItemType = TableItemStitchLengthSecondType.Custom; (other version)
            newTableItem.IsFavorite = true;

            ITableItemStitchLengthSecondViewModel newItemViewModel = TableBaseViewModel.AddItem(newTableItem);

            if (newItemViewModel is not null)
            {
                // The wrapper is found by Equals on its ItemViewModel. If no wrapper has been
                // built yet, selection is skipped rather than failing.
                TableItemStitchLengthSecondsWrapperViewModel itemToSelect = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

                if (itemToSelect is not null)
                {
                    SelectAndScrollToItem(itemToSelect);
                }
            }
        }

        protected override TableItemStitchLengthSecondsWrapperViewModel OnItemAdded(ITableItemStitchLengthSecondViewModel newItem, ITableItemNodeStitchLengthSecondViewModel currentNode)
        {
            // A wrapper for the item's main node uses the two-argument constructor. Any other node
            // becomes a single-pattern wrapper bound to that node.
            return newItem.MainNodeViewModel == currentNode ? new TableItemStitchLengthSecondsWrapperViewModel(this, newItem) : new TableItemStitchLengthSecondsWrapperViewModel(this, newItem, currentNode);
        }

        protected override void OnResetSortCommandExecute()
        {
            // The comparer is rebuilt before the base reset, so the reset follows the current
            // orders-or-groups mode.
            UpdateCustomSortComparer();

            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemStitchLengthSecondsWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        protected override void UpdateColumnVisibility()
        {
            // Returns while ColumnsSource is still empty, since the First lookups below would
            // throw before CreateColumns has run.
            if (!ColumnsSource.Any())
            {
                return;
            }

            var colIsFirmware = ColumnsSource.First(itm => (StitchLengthSecondColumns)itm.ColumnIdentification == StitchLengthSecondColumns.IsFirmware);
            var colSinglePattern = ColumnsSource.First(itm => (StitchLengthSecondColumns)itm.ColumnIdentification == StitchLengthSecondColumns.SinglePattern);
            var colSubItems = ColumnsSource.First(itm => (StitchLengthSecondColumns)itm.ColumnIdentification == StitchLengthSecondColumns.IsShownSubItems);
            // The sort index column is hidden only under the NotUsed filter.
            ColumnsSource.First(itm => (StitchLengthSecondColumns)itm.ColumnIdentification == StitchLengthSecondColumns.SortIndex).ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.NotUsed;

            colIsFirmware.ColumnProperties.IsVisible = true;
            // The single-pattern and sub-item columns are shown only when at least one
            // single-pattern wrapper exists. The firmware column is always shown.
            colSinglePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            colSubItems.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
        }

        protected override void RestoreSelectedIndex(int moveTo)
        {
            // Returns when the view has not been assigned.
            if (ListCollectionView is null)
            {
                return;
            }

            // Refresh comes first, so that moveTo counts positions in the view as currently
            // filtered and sorted, not indexes into InternalItems.
            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);

            ScrollToItem(ListCollectionView.CurrentItem);
        }

        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        /// <summary>
        /// The comparer follows the pattern collection's IsWorkingWithOrders setting, using the
        /// carriage speed comparers. When there is no pattern collection, it falls back to the
        /// orders comparer. The static SetCustomSort applies it to the view together with
        /// CurrentDataGrid.
        /// </summary>
        protected override void UpdateCustomSortComparer()
        {
            IComparer customSortComparer;

            if (PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                customSortComparer = PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithOrders
                    ? new CarriageSpeedWorkWithOrdersCustomSort()
                    : new CarriageSpeedWorkWithGroupsCustomSort();
            }
            else
            {
                customSortComparer = new CarriageSpeedWorkWithOrdersCustomSort();
            }


            TableBaseControlViewModel.SetCustomSort(ListCollectionView, customSortComparer, CurrentDataGrid);
        }

        protected override int GetSelectedIndex()
        {
            // Gives the position of the view's current item, or 0 when the view is null.
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? default;
        }

        /// <summary>
        /// Maps the active filter to a view predicate. Assigning Filter makes the view filter
        /// again. A filter value not listed here keeps the predicate already in place.
        /// </summary>
        private void UpdateFilter()
        {
            switch(ActiveTableFilter)
            {
                case TableFilter.None:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;
                case TableFilter.OwnOnly:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;
                case TableFilter.FirmwareOnly:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;
                case TableFilter.NotUsed:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;
            }
        }

        /// <summary>
        /// The NotUsed predicate rejects objects that are not wrappers and wrappers whose sub-item
        /// is not visible.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            if (o is not TableItemStitchLengthSecondsWrapperViewModel viewModel)
            {
                return false;
            }

            if (!viewModel.IsSubItemVisible)
            {
                return false;
            }

            if (false /* other version: viewModel.ItemViewModel.ItemType == TableItemStitchLengthSecondType.Standard */)
            {
                return false;
            }

            // A wrapper passes if its item is used, is in setup, or is used in a Sintral function.
            return viewModel.ItemViewModel.IsUsed || viewModel.ItemViewModel.IsInSetup || viewModel.ItemViewModel.IsUsedInSintralFunction;
        }

        #endregion

        #region Nested Type: StitchLengthSecondColumns

        /// <summary>
        /// These values are stored in each column's ColumnIdentification and cast back for lookups.
        /// The order in which they are declared does not set the display order; CreateColumns does.
        /// </summary>
        enum StitchLengthSecondColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatusFront,
            IsInGlobalStatusRear,
            Key,
            NpsIndex,
            SinglePattern,
            ColorPicker,
            IsFirmware,
            Description,
            MatchingName,
            Value,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }

        #endregion
    }

    #endregion
}
