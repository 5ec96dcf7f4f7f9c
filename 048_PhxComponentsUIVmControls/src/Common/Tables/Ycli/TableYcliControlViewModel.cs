/*
 * Drives a table editor with two grids over one wrapper list: InternalItems is filtered into
 * ListCollectionView for the index items and into SpecialItemsView for the direct item, and both
 * views share one custom comparer with live sorting and live filtering. The constructor has to
 * build the wrappers, then the columns, then the column visibility, then the views and their sort,
 * and only after that flag the items as initialized. The base-class overrides supply the columns,
 * clipboard copy of whole items or single-pattern nodes, the clipboard formats, adding new index
 * items and creating wrappers. Saving and restoring the selection use the normal grid alone.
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
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli;

/// <summary>
/// The yarn carrier correction (YCLI) table. Its one direct item (type Direct, the table's Ycl) stands
/// in the special grid, the index items in the normal grid (TableYcliControl names both grids). Written from its callers
/// (the setup editor's Ycli tab, the Ycli tool window, the yarn carrier configuration) after the Yci
/// and Ypi table control view models.
/// </summary>
[HelpTopic(HelpTopicId.TableControl_Ycli)]
public sealed class TableYcliControlViewModel : TableBaseControlViewModel<ITableRefYcli, ITableItemRefYcli, ITableItemYcliViewModel, ITableItemRefNodeYcli, ITableItemNodeYcliViewModel, TableItemYcliWrapperViewModel>
{
    /// <summary>
    /// Identifies each column. The value given to a column wrapper is read back as
    /// ColumnIdentification and cast to this enum when visibility is set, so CreateColumns and
    /// UpdateColumnVisibility must change together.
    /// </summary>
    private enum YcliColumns
    {
        SortIndex,
        IsShownSubItems,
        IsInGlobalStatus,
        Key,
        YcliIndex,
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
    /// Sets up in a fixed order because each step reads what the previous one built;
    /// TableBaseViewModel is already available from the base constructor.
    /// </summary>
    public TableYcliControlViewModel(ITableYcliViewModel tableBaseViewModel) : base(tableBaseViewModel)
    {
        // The wrappers are built first: the column visibility reads them.
        OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
        // The columns must exist before UpdateColumnVisibility, which does nothing while
        // ColumnsSource is empty.
        CreateColumns();
        UpdateColumnVisibility();

        // Both views wrap the same InternalItems, and their filters exclude each other by
        // ItemType, so a wrapper appears in at most one grid.
        ListCollectionView = new ListCollectionView(InternalItems) { Filter = ItemsFilter };
        SpecialItemsView = new ListCollectionView(InternalItems) { Filter = SpecialItemsFilter };
        // Runs only at this point because it sets the comparer on both views, and both must
        // already exist.
        UpdateCustomSortComparer();

        foreach (ListCollectionView view in new[] { ListCollectionView, SpecialItemsView })
        {
            if (view.CanChangeLiveSorting)
            {
                // With live sorting, a row is re-sorted when one of these property paths changes.
                // Editing an item's sort index or a single-pattern order, group or order-data
                // index therefore moves the row without a manual refresh.
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                view.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                view.IsLiveSorting = true;
            }

            if (view.CanChangeLiveFiltering)
            {
                // Live filtering lets a row leave or join a view when a filtered property changes;
                // AddTestFilterLiveFilterProperties decides which properties those are.
                AddTestFilterLiveFilterProperties(view);
                view.IsLiveFiltering = true;
            }

            // Clears the current item (position -1), so neither grid starts with a selected row
            // and GetSelectedIndex returns -1 until a row is picked.
            view.MoveCurrentTo(null);
        }

        // Set only once the columns, views, sorting and live filtering are all in place.
        IsItemsInitialized = true;
    }

    /// <summary>
    /// Gets the view of the index items (the normal grid).
    /// </summary>
    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// Gets the view of the direct item (the special grid).
    /// </summary>
    public ListCollectionView SpecialItemsView { get; }

    public TableDataGridBase TableSpecialItems { get; set; }

    public TableDataGridBase TableNormalItems { get; set; }

    internal override void CreateColumns()
    {
        ColumnsSource.Add(CreateColumnSortIndexColumn(YcliColumns.SortIndex));
        ColumnsSource.Add(CreateColumnIsShownSubItems(YcliColumns.IsShownSubItems));
        ColumnsSource.Add(CreateColumnIsInGlobalStatus(YcliColumns.IsInGlobalStatus));
        ColumnsSource.Add(CreateColumnKey(YcliColumns.Key));
        // The main index column takes whole numbers only: no decimals, minimum 1, step 1. The cell
        // shows only on main-item rows, can be edited only when the item is used in a Sintral
        // function, and may stay empty when it is not. The column sorts by YcliIndexSortable
        // rather than the bound YcliIndex, and it is left out of the header context menu.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliColumns.YcliIndex)
        {
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.YcliIndex),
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
                TranslationKey = "Tables_YCLI_Column_MainIndex",
                TranslationToolTipKey = "Tables_YCLI_Column_MainIndex_ToolTip",
                IsAvailableInHeaderContextMenu = false,
                SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.YcliIndexSortable),
            },
        });
        ColumnsSource.Add(CreateColumnSinglePattern(YcliColumns.SinglePattern));
        ColumnsSource.Add(CreateColumnColorPicker(YcliColumns.ColorPicker));
        ColumnsSource.Add(CreateColumnIsFirmware(YcliColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));
        ColumnsSource.Add(CreateColumnDescription(YcliColumns.Description));
        ColumnsSource.Add(CreateColumnMatchingName(YcliColumns.MatchingName));
        ColumnsSource.Add(CreateColumnIsFavorite(YcliColumns.IsFavorite));
        ColumnsSource.Add(CreateColumnIsOverwritable(YcliColumns.IsOverwritable));
        ColumnsSource.Add(CreateColumnIsInSetup(YcliColumns.IsInSetup));

        // Runs after every column has been added, so each column, including those from the base
        // helpers, sends its pick action to PickItem; a column added after this loop would not get
        // it.
        foreach (ColumnPropertyWrapper wrapper in ColumnsSource)
        {
            wrapper.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// The index goes over only between index items; the node (description and yarn carrier values)
    /// is copied as a whole.
    /// </summary>
    protected override void CopyItemToMainItem(ITableItemRefYcli clipboardItem, TableItemYcliWrapperViewModel wrapperItem)
    {
        // Example: pasting an index item onto the direct item copies the color, the node and the
        // flags, but leaves the direct item's YcliIndex unchanged.
        if (clipboardItem.ItemType == TableItemYcliType.Index && wrapperItem.ItemViewModel.ItemType == TableItemYcliType.Index)
        {
            wrapperItem.ItemViewModel.YcliIndex = clipboardItem.YcliIndex;
        }

        // The target receives the result of PhxClone, not the clipboard item's own color object.
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        // Overwrites the node the wrapper currently shows with the clipboard item's main node.
        clipboardItem.MainNode.CopyTo(wrapperItem.CurrentNodeViewModel.NodeItem);
        wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
        wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
        wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
    }

    protected override void CopyItemToSinglePatternItem(ITableItemRefYcli clipboardItem, TableItemYcliWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        // Picks the clipboard node whose single-pattern key equals singlePatternKey; First throws
        // InvalidOperationException when the clipboard item has no node for that key.
        clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey).CopyTo(wrapperItem.CurrentNodeViewModel.NodeItem);
    }

    /// <summary>
    /// Maps the wrapper kind to its clipboard format name; any kind other than main item or
    /// single-pattern item gets null.
    /// </summary>
    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return ClipboardDefinitions.CF_Table_TableItemYcli_Index;
            case WrapperType.SinglePatternItem:
                return ClipboardDefinitions.CF_Table_TableItemYcli_IndexRegionNode;
            default:
                return null;
        }
    }

    /// <summary>
    /// The sort covers every visible wrapper, index and direct alike, because both views use the
    /// same comparer.
    /// </summary>
    protected override IList<TableItemYcliWrapperViewModel> GetItemsForSorting() => InternalItems.Where(itm => itm.IsSubItemVisible).ToList();

    /// <summary>
    /// New items are index items (the table holds one direct item) and favorites, so the normal grid
    /// shows them.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        ITableItemRefYcli newItem = TableBaseViewModel.CreateItem();
        newItem.ItemType = TableItemYcliType.Index;
        newItem.IsFavorite = true;

        // AddItem may return null, and then nothing is selected. Otherwise the wrapper is found by
        // Equals on its item view model, which works only if the wrapper is already in
        // InternalItems when AddItem returns.
        ITableItemYcliViewModel newItemViewModel = TableBaseViewModel.AddItem(newItem);
        TableItemYcliWrapperViewModel newItemWrapper = newItemViewModel == null ? null : InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
        if (newItemWrapper != null)
        {
            SelectAndScrollToItem(newItemWrapper);
        }
    }

    /// <summary>
    /// The check uses reference equality, so only the item's own main node gets a main-item
    /// wrapper; any other node, even one that compares equal, gets a wrapper bound to that node.
    /// </summary>
    protected override TableItemYcliWrapperViewModel OnItemAdded(ITableItemYcliViewModel newItem, ITableItemNodeYcliViewModel currentNode)
    {
        if (ReferenceEquals(newItem.MainNodeViewModel, currentNode))
        {
            return new TableItemYcliWrapperViewModel(this, newItem);
        }

        return new TableItemYcliWrapperViewModel(this, newItem, currentNode);
    }

    protected override void SetParentToItem(TableItemYcliWrapperViewModel newWrapper)
    {
        // Points the wrapper back at this control view model.
        newWrapper.SetParent(this);
    }

    protected override void UpdateColumnVisibility()
    {
        // Skipped while there are no columns yet, because the First lookups below would throw on
        // an empty list.
        if (ColumnsSource.Any())
        {
            bool hasSinglePatternItems = InternalItems.Any(itm => itm.IsSinglePatternItem);
            // The sort index column is hidden under the Setup filter.
            ColumnsSource.First(itm => (YcliColumns)itm.ColumnIdentification == YcliColumns.SortIndex).ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;
            // Both single-pattern columns show only when at least one wrapper is a single-pattern
            // item; a table of main items only hides both.
            ColumnsSource.First(itm => (YcliColumns)itm.ColumnIdentification == YcliColumns.SinglePattern).ColumnProperties.IsVisible = hasSinglePatternItems;
            ColumnsSource.First(itm => (YcliColumns)itm.ColumnIdentification == YcliColumns.IsShownSubItems).ColumnProperties.IsVisible = hasSinglePatternItems;
        }

        base.UpdateColumnVisibility();
    }

    protected override void UpdateCustomSortComparer()
    {
        // Gives both views the same comparer for the current data grid, so the two grids sort
        // alike.
        SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        SetCustomSort(SpecialItemsView, CustomSort, CurrentDataGrid);
    }

    protected override void OnResetSortCommandExecute()
    {
        // The comparer is put back on both views before the base reset runs.
        UpdateCustomSortComparer();
        base.OnResetSortCommandExecute();
    }

    /// <summary>
    /// Only the normal grid counts. The result is the current row's position in ListCollectionView,
    /// -1 when no row is current, and 0 only when the view does not exist yet.
    /// </summary>
    protected override int GetSelectedIndex() => ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;

    protected override void RestoreSelectedIndex(int moveTo)
    {
        if (ListCollectionView == null)
        {
            return;
        }

        // Refreshes first so the position is measured against the present filter and sort.
        // MoveCurrentToPosition throws ArgumentOutOfRangeException outside -1 to Count, and -1
        // leaves nothing selected before the scroll.
        ListCollectionView.Refresh();
        ListCollectionView.MoveCurrentToPosition(moveTo);
        ScrollToItem(ListCollectionView.CurrentItem);
    }

    protected override void UpdateListCollectionFilter()
    {
        // Re-applies both filters; the null checks cover a call made before the constructor has
        // created the views.
        ListCollectionView?.Refresh();
        SpecialItemsView?.Refresh();
    }

    /// <summary>
    /// The normal grid takes only visible wrappers whose item is of Index type.
    /// </summary>
    private bool ItemsFilter(object o) => o is TableItemYcliWrapperViewModel item && item.IsSubItemVisible && item.ItemViewModel.ItemType == TableItemYcliType.Index;

    /// <summary>
    /// The special grid takes only visible wrappers of Direct type, so a wrapper whose type is
    /// neither Index nor Direct appears in neither grid.
    /// </summary>
    private bool SpecialItemsFilter(object o) => o is TableItemYcliWrapperViewModel item && item.IsSubItemVisible && item.ItemViewModel.ItemType == TableItemYcliType.Direct;
}
