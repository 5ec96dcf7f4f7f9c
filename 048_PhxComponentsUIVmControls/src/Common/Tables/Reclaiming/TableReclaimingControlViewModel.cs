using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Reclaiming
{
    /// <summary>
    /// The reclaiming (PNP) table: per entry an index (or a direct value) and the value, with a row
    /// per single pattern that has its own value. Views, sorting and global status as in the other
    /// parameter tables (the NPS table is its twin).
    /// </summary>
    [HelpTopic(HelpTopicId.TableControl_Reclaiming)]
    public sealed class TableReclaimingControlViewModel :
        TableBaseControlViewModel<ITableRefReclaiming, ITableItemRefReclaiming, ITableItemReclaimingViewModel,
            ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel,
            TableItemReclaimingsWrapperViewModel>
    {
        public TableReclaimingControlViewModel(ITableReclaimingViewModel tableBaseViewModel) : base(tableBaseViewModel)
        {
            // The used view comes first; the sort is set before any row is added.
            ListCollectionView = new ListCollectionView(InternalItems) { Filter = BaseUsedItemFilter };
            UpdateCustomSortComparer();

            if (ListCollectionView.CanChangeLiveSorting)
            {
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;

            // The items already there get their wrappers the way later ones do, before the columns
            // (whose visibility looks for single-pattern rows).
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

            CreateColumns();
            UpdateColumnVisibility();

            IsItemsInitialized = true;
        }

        public Validator IndexDirectValidation { get; }

        public ListCollectionView ListCollectionView { get; }

        protected override void RequestBringIntoView(TableItemReclaimingsWrapperViewModel itemToSelect)
        {
            // A row the own or firmware view hides is shown by the other one; from the setup view
            // the one of its kind is chosen.
            if (!ListCollectionView.Contains(itemToSelect))
            {
                switch (ActiveTableFilter)
                {
                    case TableFilter.Own:
                        ActiveTableFilter = TableFilter.Standard;
                        break;
                    case TableFilter.Standard:
                        ActiveTableFilter = TableFilter.Own;
                        break;
                    case TableFilter.Setup:
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Standard : TableFilter.Own;
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        internal override void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(ReclaimingColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(ReclaimingColumns.IsShownSubItems));

            ColumnsSource.Add(CreateColumnIsInGlobalStatusFront(ReclaimingColumns.IsInGlobalStatusFront));
            ColumnsSource.Add(CreateColumnIsInGlobalStatusRear(ReclaimingColumns.IsInGlobalStatusRear));
            ColumnsSource.Add(CreateColumnKey(ReclaimingColumns.Key));

            ColumnsSource.Add(new TextColumnPropertyWrapper(ReclaimingColumns.PnpIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.PnpIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    ToolTipBindingPath = Property.NameOf(() => DummyItem.IndexToolTip)
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "PNPIndexHeaderTables",
                    TranslationToolTipKey = "IndexLineTableHeader",
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.PnpIndexSortable)
                }
            });
            ColumnsSource.Add(CreateColumnSinglePattern(ReclaimingColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(ReclaimingColumns.ColorPicker));
            ColumnsSource.Add(CreateColumnIsFirmware(ReclaimingColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // The range is the node's own (ValueRangeMinimum/Maximum); a single-pattern row may be
            // empty, then the main row's value holds.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ReclaimingColumns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Value),
                DecimalPlaces = 1,
                MinValueBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.ValueRangeMinimum),
                MaxValueBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.ValueRangeMaximum),
                StepSize = 0.1,
                StringFormat = "0.0",
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = "PNPValueHeaderTables",
                    TranslationToolTipKey = "PNPValueTooltipTables"
                }
            });

            ColumnsSource.Add(CreateColumnDescription(ReclaimingColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(ReclaimingColumns.MatchingName));
            ColumnsSource.Add(CreateColumnIsFromTemplate(ReclaimingColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(ReclaimingColumns.IsFavorite));
            ColumnsSource.Add(CreateColumnIsOverwritable(ReclaimingColumns.IsOverwritable));
            ColumnsSource.Add(CreateColumnIsInSetup(ReclaimingColumns.IsInSetup));

            // The rear status column picks into the rear status, every other column into the front.
            foreach (var column in ColumnsSource)
            {
                column.CellProperties.HandlePickAction = (ReclaimingColumns)column.ColumnIdentification == ReclaimingColumns.IsInGlobalStatusRear ? PickItemRear : PickItem;
            }
        }

        /// <summary>
        /// The colour is cloned so the row does not share the clipboard item's colour.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefReclaiming clipboardItem, TableItemReclaimingsWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.PnpIndex = clipboardItem.PnpIndex;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.Value = clipboardItem.MainNode.Value;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Throws when the clipboard item has no node of that single pattern: a single-pattern row
        /// only takes the node of the same single pattern.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefReclaiming clipboardItem, TableItemReclaimingsWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var node = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.Description = node.Description;
            wrapperItem.CurrentNodeViewModel.Value = node.Value;
        }

        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableReclaimingIndex";
                case WrapperType.SinglePatternItem:
                    return "TableReclaimingIndexRegionNode";
            }

            return null;
        }

        /// <summary>
        /// Firmware and own entries are sorted apart: the firmware view sorts the firmware ones,
        /// every other view the own ones.
        /// </summary>
        protected override IList<TableItemReclaimingsWrapperViewModel> GetItemsForSorting()
        {
            return ActiveTableFilter == TableFilter.Standard
                ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList()
                : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
        }

        protected override TableItemReclaimingsWrapperViewModel OnItemAdded(ITableItemReclaimingViewModel newItem, ITableItemNodeReclaimingViewModel currentNode)
        {
            return newItem.MainNodeViewModel == currentNode ? new TableItemReclaimingsWrapperViewModel(this, newItem) : new TableItemReclaimingsWrapperViewModel(this, newItem, currentNode);
        }

        protected override void OnResetSortCommandExecute()
        {
            // The comparer is set again first (work with orders or groups may have changed).
            UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemReclaimingsWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        protected override void UpdateColumnVisibility()
        {
            // Called before CreateColumns too, when there are no columns yet.
            if (!ColumnsSource.Any())
            {
                return;
            }

            // Sort indices mean nothing in the setup view.
            ColumnsSource.First(itm => (ReclaimingColumns)itm.ColumnIdentification == ReclaimingColumns.SortIndex).ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

            var isTemplateEditor = IsUserTemplateEditor;
            ColumnsSource.First(itm => (ReclaimingColumns)itm.ColumnIdentification == ReclaimingColumns.IsFirmware).ColumnProperties.IsVisible = !isTemplateEditor;
            ColumnsSource.First(itm => (ReclaimingColumns)itm.ColumnIdentification == ReclaimingColumns.IsFromTemplate).ColumnProperties.IsVisible = isTemplateEditor && ActiveTableFilter == TableFilter.Standard;

            // The single-pattern columns show only while there is a single-pattern row.
            var hasSinglePatternItems = InternalItems.Any(itm => itm.IsSinglePatternItem);
            ColumnsSource.First(itm => (ReclaimingColumns)itm.ColumnIdentification == ReclaimingColumns.SinglePattern).ColumnProperties.IsVisible = hasSinglePatternItems;
            ColumnsSource.First(itm => (ReclaimingColumns)itm.ColumnIdentification == ReclaimingColumns.IsShownSubItems).ColumnProperties.IsVisible = hasSinglePatternItems;
        }

        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (ListCollectionView is null)
            {
                return;
            }

            // The position counts in the current filtered and sorted order.
            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);
            ScrollToItem(ListCollectionView.CurrentItem);
        }

        protected override void UpdateListCollectionFilter()
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.Used:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;
                case TableFilter.Own:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;
                case TableFilter.Standard:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;
                case TableFilter.Setup:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;
            }
        }

        protected override void UpdateCustomSortComparer()
        {
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        protected override int GetSelectedIndex()
        {
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// The setup view: shown rows that the pattern, the setup or a Sintral function uses.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            if (o is not TableItemReclaimingsWrapperViewModel item || !item.IsSubItemVisible)
            {
                return false;
            }

            return item.ItemViewModel.IsUsed || item.ItemViewModel.IsInSetup || item.ItemViewModel.IsUsedInSintralFunction;
        }

        /// <summary>
        /// Columns are found again by casting ColumnIdentification, so each value names one column.
        /// </summary>
        private enum ReclaimingColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatusFront,
            IsInGlobalStatusRear,
            Key,
            PnpIndex,
            SinglePattern,
            ColorPicker,
            IsFirmware,
            Value,
            Description,
            MatchingName,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }
    }
}
