/*
 * Runs a table editor whose wrappers live in a single InternalItems list, shown through two
 * filtered views: ListCollectionView for the index items and SpecialItemsView for the YD item.
 * Both views are live-sorted and live-filtered with one shared custom comparer. The constructor's
 * order matters: wrappers, columns, column visibility, views, sort, and only then the initialized
 * flag. The overrides supply columns, clipboard copy of items or single-pattern nodes, clipboard
 * format names, new index items and wrapper creation, while selection is saved and restored on the
 * normal grid only.
 */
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
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ydi;

/// <summary>
/// The yarn carrier staggering (YDI) table. Its one YD item (type Yd) stands in the special grid,
/// the index items in the normal grid (TableYdiControl names both grids). Written from its callers
/// (the setup editor's Ydi tab, the Ydi tool window, the yarn carrier configuration) after the Yci
/// and Ypi table control view models.
/// </summary>
[HelpTopic(HelpTopicId.TableControl_Ydi)]
public sealed class TableYdiControlViewModel : TableBaseControlViewModel<ITableRefYdi, ITableItemRefYdi, ITableItemYdiViewModel, ITableItemRefNodeYdi, ITableItemNodeYdiViewModel, TableItemYdiWrapperViewModel>
{
    /// <summary>
    /// Column identifiers. Each is stored in its wrapper as ColumnIdentification and cast back in
    /// UpdateColumnVisibility, so both places rely on these exact members.
    /// </summary>
    private enum YdiColumns
    {
        SortIndex,
        IsShownSubItems,
        IsInGlobalStatus,
        Key,
        YdiIndex,
        SinglePattern,
        ColorPicker,
        IsFirmware,
        Description,
        MatchingName,
        IsFavorite,
        IsOverwritable,
        IsInSetup,
    }

    /// <summary>
    /// Each setup step below depends on the one before it; the base constructor has already
    /// supplied TableBaseViewModel.
    /// </summary>
    public TableYdiControlViewModel(ITableYdiViewModel tableBaseViewModel) : base(tableBaseViewModel)
    {
        // The wrappers are built first: the column visibility reads them.
        OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
        // UpdateColumnVisibility needs the columns, since it does nothing while ColumnsSource is
        // empty.
        CreateColumns();
        UpdateColumnVisibility();

        // One source list feeds both views, and the filters split it by ItemType, so no wrapper
        // appears in both grids.
        ListCollectionView = new ListCollectionView(InternalItems) { Filter = ItemsFilter };
        SpecialItemsView = new ListCollectionView(InternalItems) { Filter = SpecialItemsFilter };
        // Needs both views to exist, because it assigns the comparer to each of them.
        UpdateCustomSortComparer();

        foreach (ListCollectionView view in new[] { ListCollectionView, SpecialItemsView })
        {
            if (view.CanChangeLiveSorting)
            {
                // These property paths trigger a live re-sort: changing an item's sort index, or a
                // single-pattern order, group or order-data index, moves the row at once.
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                view.IsLiveSorting = true;
            }

            if (view.CanChangeLiveFiltering)
            {
                // Live filtering re-tests a row when one of the properties added by
                // AddTestFilterLiveFilterProperties changes.
                AddTestFilterLiveFilterProperties(view);
                view.IsLiveFiltering = true;
            }

            // Leaves both views without a current item (position -1), so no row starts selected
            // and GetSelectedIndex returns -1 until the user picks one.
            view.MoveCurrentTo(null);
        }

        // Set last, after the columns, views, sorting and live filtering have been created.
        IsItemsInitialized = true;
    }

    /// <summary>
    /// Gets the view of the index items (the normal grid).
    /// </summary>
    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// Gets the view of the YD item (the special grid).
    /// </summary>
    public ListCollectionView SpecialItemsView { get; }

    public TableDataGridBase TableSpecialItems { get; set; }

    public TableDataGridBase TableNormalItems { get; set; }

    internal override void CreateColumns()
    {
        ColumnsSource.Add(CreateColumnSortIndexColumn(YdiColumns.SortIndex));
        ColumnsSource.Add(CreateColumnIsShownSubItems(YdiColumns.IsShownSubItems));
        ColumnsSource.Add(CreateColumnIsInGlobalStatus(YdiColumns.IsInGlobalStatus));
        ColumnsSource.Add(CreateColumnKey(YdiColumns.Key));
        // The YD index column accepts whole numbers from 1 upward in steps of 1. Its cell appears
        // only on main-item rows, is editable only when the item is used in a Sintral function,
        // and may be empty when it is not. The column sorts on YdiIndexSortable instead of
        // YdiIndex and does not appear in the header context menu.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(YdiColumns.YdiIndex)
        {
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.YdiIndex),
            DecimalPlaces = 0,
            CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
            MinValue = 1,
            StepSize = 1,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                IsEnabledBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction),
            },
            ColumnProperties =
            {
                TranslationKey = "YDIndexHeaderTables",
                TranslationToolTipKey = "IndexLineTableHeader",
                IsAvailableInHeaderContextMenu = false,
                SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.YdiIndexSortable),
            },
        });
        ColumnsSource.Add(CreateColumnSinglePattern(YdiColumns.SinglePattern));
        ColumnsSource.Add(CreateColumnColorPicker(YdiColumns.ColorPicker));
        ColumnsSource.Add(CreateColumnIsFirmware(YdiColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));
        ColumnsSource.Add(CreateColumnDescription(YdiColumns.Description));
        ColumnsSource.Add(CreateColumnMatchingName(YdiColumns.MatchingName));
        ColumnsSource.Add(CreateColumnIsFavorite(YdiColumns.IsFavorite));
        ColumnsSource.Add(CreateColumnIsOverwritable(YdiColumns.IsOverwritable));
        ColumnsSource.Add(CreateColumnIsInSetup(YdiColumns.IsInSetup));

        // Placed after all additions so every column, including those built by the base helpers,
        // routes its pick action to PickItem.
        foreach (ColumnPropertyWrapper wrapper in ColumnsSource)
        {
            wrapper.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// The index goes over only between index items; the node (description and track positions)
    /// is copied as a whole.
    /// </summary>
    protected override void CopyItemToMainItem(ITableItemRefYdi clipboardItem, TableItemYdiWrapperViewModel wrapperItem)
    {
        // Example: pasting the YD item onto an index item copies the color, the node and the
        // flags, but keeps the target's YdiIndex.
        if (clipboardItem.ItemType == TableItemYdiType.Index && wrapperItem.ItemViewModel.ItemType == TableItemYdiType.Index)
        {
            wrapperItem.ItemViewModel.YdiIndex = clipboardItem.YdiIndex;
        }

        // Assigns the PhxClone result, not the clipboard item's color object.
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        // The clipboard main node overwrites the wrapper's current node.
        clipboardItem.MainNode.CopyTo(wrapperItem.CurrentNodeViewModel.NodeItem);
        wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
        wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
        wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
    }

    protected override void CopyItemToSinglePatternItem(ITableItemRefYdi clipboardItem, TableItemYdiWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        // Takes the clipboard node for singlePatternKey; if the clipboard item has none, First
        // throws InvalidOperationException.
        clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey).CopyTo(wrapperItem.CurrentNodeViewModel.NodeItem);
    }

    /// <summary>
    /// Returns the clipboard format for a main-item or single-pattern wrapper, and null for any
    /// other kind.
    /// </summary>
    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return ClipboardDefinitions.CF_Table_TableItemYdi_Index;
            case WrapperType.SinglePatternItem:
                return ClipboardDefinitions.CF_Table_TableItemYdi_IndexRegionNode;
            default:
                return null;
        }
    }

    /// <summary>
    /// Includes visible wrappers of both types, since one comparer sorts both views.
    /// </summary>
    protected override IList<TableItemYdiWrapperViewModel> GetItemsForSorting() => InternalItems.Where(itm => itm.IsSubItemVisible).ToList();

    /// <summary>
    /// New items are index items (the table holds one YD item) and favorites, so the normal grid
    /// shows them.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        ITableItemRefYdi newItem = TableBaseViewModel.CreateItem();
        newItem.ItemType = TableItemYdiType.Index;
        newItem.IsFavorite = true;

        // A null result from AddItem selects nothing. Otherwise the wrapper is matched by Equals
        // on its item view model and is found only if it is already in InternalItems when AddItem
        // returns.
        ITableItemYdiViewModel newItemViewModel = TableBaseViewModel.AddItem(newItem);
        TableItemYdiWrapperViewModel newItemWrapper = newItemViewModel == null ? null : InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
        if (newItemWrapper != null)
        {
            SelectAndScrollToItem(newItemWrapper);
        }
    }

    /// <summary>
    /// A main-item wrapper is made only when currentNode is the very same object as the item's main
    /// node; every other node gets a wrapper bound to that node.
    /// </summary>
    protected override TableItemYdiWrapperViewModel OnItemAdded(ITableItemYdiViewModel newItem, ITableItemNodeYdiViewModel currentNode)
    {
        if (ReferenceEquals(newItem.MainNodeViewModel, currentNode))
        {
            return new TableItemYdiWrapperViewModel(this, newItem);
        }

        return new TableItemYdiWrapperViewModel(this, newItem, currentNode);
    }

    protected override void SetParentToItem(TableItemYdiWrapperViewModel newWrapper)
    {
        // Gives the wrapper this control view model as its parent.
        newWrapper.SetParent(this);
    }

    protected override void UpdateColumnVisibility()
    {
        // No lookup runs before the columns exist, since First would throw on an empty
        // ColumnsSource.
        if (ColumnsSource.Any())
        {
            bool hasSinglePatternItems = InternalItems.Any(itm => itm.IsSinglePatternItem);
            // The Setup filter hides the sort index column.
            ColumnsSource.First(itm => (YdiColumns)itm.ColumnIdentification == YdiColumns.SortIndex).ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;
            // With no single-pattern wrapper present, both the single-pattern column and the
            // sub-item toggle column are hidden; one such wrapper shows both.
            ColumnsSource.First(itm => (YdiColumns)itm.ColumnIdentification == YdiColumns.SinglePattern).ColumnProperties.IsVisible = hasSinglePatternItems;
            ColumnsSource.First(itm => (YdiColumns)itm.ColumnIdentification == YdiColumns.IsShownSubItems).ColumnProperties.IsVisible = hasSinglePatternItems;
        }

        base.UpdateColumnVisibility();
    }

    protected override void UpdateCustomSortComparer()
    {
        // Assigns one comparer for the current data grid to both views, keeping their order
        // consistent.
        SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        SetCustomSort(SpecialItemsView, CustomSort, CurrentDataGrid);
    }

    protected override void OnResetSortCommandExecute()
    {
        // Reapplies the comparer to both views, then lets the base reset the sort.
        UpdateCustomSortComparer();
        base.OnResetSortCommandExecute();
    }

    /// <summary>
    /// Reads only the normal grid: the current row's index, -1 with no current row, and 0 when the
    /// view is not created yet.
    /// </summary>
    protected override int GetSelectedIndex() => ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;

    protected override void RestoreSelectedIndex(int moveTo)
    {
        if (ListCollectionView == null)
        {
            return;
        }

        // The refresh makes moveTo refer to the current filter and sort order. Values outside -1
        // to Count make MoveCurrentToPosition throw ArgumentOutOfRangeException.
        ListCollectionView.Refresh();
        ListCollectionView.MoveCurrentToPosition(moveTo);
        ScrollToItem(ListCollectionView.CurrentItem);
    }

    protected override void UpdateListCollectionFilter()
    {
        // Re-runs both filters; the null checks cover a call that comes before the views are made.
        ListCollectionView?.Refresh();
        SpecialItemsView?.Refresh();
    }

    /// <summary>
    /// Normal grid: visible wrappers of Index type only.
    /// </summary>
    private bool ItemsFilter(object o) => o is TableItemYdiWrapperViewModel item && item.IsSubItemVisible && item.ItemViewModel.ItemType == TableItemYdiType.Index;

    /// <summary>
    /// Special grid: visible wrappers of Yd type only; a wrapper of any other type shows in neither
    /// grid.
    /// </summary>
    private bool SpecialItemsFilter(object o) => o is TableItemYdiWrapperViewModel item && item.IsSubItemVisible && item.ItemViewModel.ItemType == TableItemYdiType.Yd;
}
