/*
 * Presents a table of Ypi reference items as sortable and filterable rows with editable grid
 * columns, on top of the generic table base view model. The constructor wraps the base's
 * InternalItems in a ListCollectionView, sets its custom comparer and live sorting and filtering,
 * seeds the rows, then builds the columns and their visibility. ActiveTableFilter drives several
 * members together: UpdateFilter picks the row predicate, GetItemsForSorting picks which main
 * items can be reordered, and UpdateColumnVisibility hides the sort index column in Setup.
 * RequestBringIntoView may change that filter so a hidden row can be shown. The copy overrides
 * write clipboard values into either a main-item wrapper or a single-pattern node wrapper.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data.PatternData.References;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.Base;
using Phx.Components.Data.PatternData.Tables.Base.Refs;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BaseControls;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition.Base;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.CompareTable;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ypi;

/// <summary>
/// Implementing Abschnitts-Ypirepository
/// </summary>
[HelpTopic(HelpTopicId.YPITable)]
public sealed class TableYpiControlViewModel : TableBaseControlViewModel<ITableRefYpi, ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel, TableItemYpiWrapperViewModel>
{
    /// <summary>
    /// The order of steps matters: ListCollectionView must be assigned before
    /// UpdateCustomSortComparer, which passes it to SetCustomSort. The rows are seeded before
    /// CreateColumns and UpdateColumnVisibility, because visibility depends on whether
    /// InternalItems holds single-pattern items. The starting predicate is ItemsFilter, the one
    /// UpdateFilter uses for Compare, until UpdateListCollectionFilter is called.
    /// </summary>
    public TableYpiControlViewModel(ITableYpiViewModel tableBaseViewModel)
        : base(tableBaseViewModel)
    {
        var combinedItemsCollection = new ListCollectionView(InternalItems);
        combinedItemsCollection.Filter = ItemsFilter;

        ListCollectionView = combinedItemsCollection;

        UpdateCustomSortComparer();

        if (ListCollectionView.CanChangeLiveSorting)
        {
            // Each path is built from an expression on DummyItem. A change to any of these sort
            // keys on a row re-sorts it in place, without a full Refresh. The keys cover the
            // item's own index and the order, group and single-pattern indexes that the two
            // comparers use.
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<ushort>(() => DummyItem.ItemViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<ushort>(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<int>(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<int>(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<ushort>(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
            ListCollectionView.IsLiveSorting = true;
        }

        if (ListCollectionView.CanChangeLiveFiltering)
        {
            // The base adds the properties whose changes make the view re-run the current filter
            // predicate on the affected row.
            AddTestFilterLiveFilterProperties(ListCollectionView);
            ListCollectionView.IsLiveFiltering = true;
        }

        // fake item added to update items source
        OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
        CreateColumns();
        UpdateColumnVisibility();
        // This is set last, after the rows and columns exist.
        IsItemsInitialized = true;
    }

    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// If the target row is hidden by the current filter, the filter changes before the base brings
    /// the row into view. Own and Firmware swap with each other. Setup picks Firmware or Own from
    /// the item's IsFirmware flag. For example, a firmware item requested while Setup is active
    /// switches the table to Firmware. Compare, or any other value, is left unchanged.
    /// </summary>
    protected override void RequestBringIntoView(TableItemYpiWrapperViewModel itemToSelect)
    {
        if (!ListCollectionView.Contains(itemToSelect))
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.Own:
                    ActiveTableFilter = TableFilter.Firmware;
                    break;
                case TableFilter.Firmware:
                    ActiveTableFilter = TableFilter.Own;
                    break;
                case TableFilter.Setup:
                    ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Firmware : TableFilter.Own;
                    break;
            }
        }

        base.RequestBringIntoView(itemToSelect);
    }

    /// <summary>
    /// Adds the columns in display order, each tagged with a YpiColumns value.
    /// UpdateColumnVisibility later looks columns up by that tag.
    /// </summary>
    internal override void CreateColumns()
    {
        ColumnsSource.Add(CreateColumnSortIndexColumn(YpiColumns.SortIndex));
        ColumnsSource.Add(CreateColumnIsShownSubItems(YpiColumns.IsShownSubItems));
        ColumnsSource.Add(CreateColumnIsInGlobalStatus(YpiColumns.IsInGlobalStatus));
        ColumnsSource.Add(CreateColumnKey(YpiColumns.Key));

        // The Ypi index takes whole numbers from 1 to 99. It may be left empty only while
        // IsNotUsedInSintralFunction is true. The cell shows only on main items and is editable
        // only when IsIndexEditable is set. Sorting uses YpiIndexSortable rather than the shown
        // value. By .NET numeric format sections, "0;;Q" prints positive and negative values as
        // integers and prints zero as the literal Q.
        NumberColumnPropertyWrapper ypiIndexColumn = new(YpiColumns.YpiIndex)
        {
            Binding = Property.NameOf<ushort?>(() => DummyItem.ItemViewModel.YpiIndex),
            DecimalPlaces = 0,
            CanBeNullBinding = new Binding(Property.NameOf<bool>(() => DummyItem.IsNotUsedInSintralFunction)),
            MaxValue = 99,
            MinValue = 1,
            StepSize = 1,
            StringFormat = "0;;Q",
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsVisibleBindingPath = Property.NameOf<bool>(() => DummyItem.IsMainItem),
                IsEnabledBinding = new Binding
                {
                    Path = new System.Windows.PropertyPath(Property.NameOf<bool>(() => DummyItem.IsIndexEditable)),
                },
            },
            ColumnProperties =
            {
                TranslationKey = "YPIIndexHeaderTables",
                TranslationToolTipKey = "YPIIndexTooltipTables",
                IsAvailableInHeaderContextMenu = false,
                SortMemberPath = Property.NameOf<uint?>(() => DummyItem.CurrentNodeViewModel.YpiIndexSortable),
            },
        };

        // This column is left out of the header context menu, so the user cannot hide it from
        // there.
        ColumnsSource.Add(ypiIndexColumn);

        ColumnsSource.Add(CreateColumnSinglePattern(YpiColumns.SinglePattern));
        ColumnsSource.Add(CreateColumnColorPicker(YpiColumns.ColorPicker));
        ColumnsSource.Add(CreateColumnIsFirmware(YpiColumns.IsFirmware, Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsFirmware)));

        // Fixed bounds come from ValueRanges, with one decimal place and steps of 0.1. The value
        // may be empty for single-pattern rows. Editing follows IsEditable.
        NumberColumnPropertyWrapper engagingWidthToLeftColumn = new(YpiColumns.EngagingWidthLeft)
        {
            Binding = Property.NameOf<double?>(() => DummyItem.CurrentNodeViewModel.EngagingWidthLeft),
            DecimalPlaces = 1,
            CanBeNullBinding = new Binding(Property.NameOf<bool>(() => DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue,
            MinValue = ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue,
            StepSize = 0.1,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf<bool>(() => DummyItem.IsEditable),
            },
            ColumnProperties =
            {
                TranslationKey = "EngagingWidthLeftHeaderTables",
                TranslationToolTipKey = "EngagingWidthLeftTooltipTables",
            },
        };
        ColumnsSource.Add(engagingWidthToLeftColumn);

        // Unlike the engaging widths, the bounds here are bound to each row's AutarcLowestPosition
        // and AutarcHighestPosition. Each row therefore gets its own allowed range instead of a
        // constant one.
        NumberColumnPropertyWrapper heightOffsetToLeftColumn = new(YpiColumns.HeightOffsetToLeft)
        {
            Binding = Property.NameOf<double?>(() => DummyItem.CurrentNodeViewModel.HeightOffsetToLeft),
            DecimalPlaces = 1,
            CanBeNullBinding = new Binding(Property.NameOf<bool>(() => DummyItem.IsSinglePatternItem)),
            MinValueBindingPath = Property.NameOf<double>(() => DummyItem.CurrentNodeViewModel.AutarcLowestPosition),
            MaxValueBindingPath = Property.NameOf<double>(() => DummyItem.CurrentNodeViewModel.AutarcHighestPosition),
            StepSize = 0.1,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf<bool>(() => DummyItem.IsEditable),
            },
            ColumnProperties =
            {
                TranslationKey = "HeightOffsetToLeftHeaderTables",
                TranslationToolTipKey = "HeightOffsetToLeftTooltipTables",
            },
        };
        ColumnsSource.Add(heightOffsetToLeftColumn);

        // This mirrors the left engaging width, using the right-side bounds from ValueRanges.
        NumberColumnPropertyWrapper engagingWidthToRightColumn = new(YpiColumns.EngagingWidthRight)
        {
            Binding = Property.NameOf<double?>(() => DummyItem.CurrentNodeViewModel.EngagingWidthRight),
            DecimalPlaces = 1,
            CanBeNullBinding = new Binding(Property.NameOf<bool>(() => DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_Ypi_MeshWidthToRight_MaxValue,
            MinValue = ValueRanges.Table_Ypi_MeshWidthToRight_MinValue,
            StepSize = 0.1,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf<bool>(() => DummyItem.IsEditable),
            },
            ColumnProperties =
            {
                TranslationKey = "EngagingWidthRightHeaderTables",
                TranslationToolTipKey = "EngagingWidthRightTooltipTables",
            },
        };
        ColumnsSource.Add(engagingWidthToRightColumn);

        // This mirrors the left height offset, with the same per-row bounds.
        NumberColumnPropertyWrapper heightOffsetToRightColumn = new(YpiColumns.HeightOffsetToRight)
        {
            Binding = Property.NameOf<double?>(() => DummyItem.CurrentNodeViewModel.HeightOffsetToRight),
            DecimalPlaces = 1,
            CanBeNullBinding = new Binding(Property.NameOf<bool>(() => DummyItem.IsSinglePatternItem)),
            MinValueBindingPath = Property.NameOf<double>(() => DummyItem.CurrentNodeViewModel.AutarcLowestPosition),
            MaxValueBindingPath = Property.NameOf<double>(() => DummyItem.CurrentNodeViewModel.AutarcHighestPosition),
            StepSize = 0.1,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf<bool>(() => DummyItem.IsEditable),
            },
            ColumnProperties =
            {
                TranslationKey = "HeightOffsetToRightHeaderTables",
                TranslationToolTipKey = "HeightOffsetToRightTooltipTables",
            },
        };
        ColumnsSource.Add(heightOffsetToRightColumn);

        ColumnsSource.Add(CreateColumnDescription(YpiColumns.Description));
        ColumnsSource.Add(CreateColumnMatchingName(YpiColumns.MatchingName));
        ColumnsSource.Add(CreateColumnIsFavorite(YpiColumns.IsFavorite));
        ColumnsSource.Add(CreateColumnIsOverwritable(YpiColumns.IsOverwritable));
        ColumnsSource.Add(CreateColumnIsInSetup(YpiColumns.IsInSetup));

        // Every column created above, including those from the base helpers, routes pick actions
        // in its cells to PickItem.
        foreach (ColumnPropertyWrapper w in ColumnsSource)
        {
            w.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// UpdateColumnVisibility casts each column's ColumnIdentification to this enum. Every column
    /// added in CreateColumns therefore carries one of these values.
    /// </summary>
    [SuppressMessage("ReSharper", "UnassignedField.Local", Justification = "All needed fields are viewmodel controlled")]
    [SuppressMessage("ReSharper", "NotAccessedField.Local", Justification = "All needed fields are viewmodel controlled")]
    private enum YpiColumns
    {
        SortIndex,
        IsShownSubItems,
        IsInGlobalStatus,
        Key,
        YpiIndex,
        SinglePattern,
        ColorPicker,
        IsFirmware,
        EngagingWidthLeft,
        HeightOffsetToLeft,
        EngagingWidthRight,
        HeightOffsetToRight,
        Description,
        MatchingName,
        IsFavorite,
        IsOverwritable,
        IsInSetup,
        IsFromTemplate,
    }

    /// <summary>
    /// Copies item-level values and the clipboard item's main-node values into the target row. Key
    /// and sort index are not copied. ItemColor goes through PhxClone, while the other values are
    /// assigned directly.
    /// </summary>
    protected override void CopyItemToMainItem(ITableItemRefYpi clipboardItem, TableItemYpiWrapperViewModel wrapperItem)
    {
        wrapperItem.ItemViewModel.YpiIndex = clipboardItem.YpiIndex;
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
        wrapperItem.CurrentNodeViewModel.NodeItem.EngagingWidthLeft = clipboardItem.MainNode.EngagingWidthLeft;
        wrapperItem.CurrentNodeViewModel.NodeItem.EngagingWidthRight = clipboardItem.MainNode.EngagingWidthRight;
        wrapperItem.CurrentNodeViewModel.NodeItem.HeightOffsetToLeft = clipboardItem.MainNode.HeightOffsetToLeft;
        wrapperItem.CurrentNodeViewModel.NodeItem.HeightOffsetToRight = clipboardItem.MainNode.HeightOffsetToRight;
        wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
        wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
        wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
    }

    /// <summary>
    /// Looks up the clipboard node whose single-pattern key matches. First throws
    /// InvalidOperationException if the clipboard item has no such node. Only node-level values are
    /// copied; item-level values such as index, color and flags stay as they are.
    /// </summary>
    protected override void CopyItemToSinglePatternItem(ITableItemRefYpi clipboardItem, TableItemYpiWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        ITableItemRefNodeYpi clipboardNode = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
        wrapperItem.CurrentNodeViewModel.Description = clipboardNode.Description;
        wrapperItem.CurrentNodeViewModel.NodeItem.EngagingWidthLeft = clipboardNode.EngagingWidthLeft;
        wrapperItem.CurrentNodeViewModel.NodeItem.EngagingWidthRight = clipboardNode.EngagingWidthRight;
        wrapperItem.CurrentNodeViewModel.NodeItem.HeightOffsetToLeft = clipboardNode.HeightOffsetToLeft;
        wrapperItem.CurrentNodeViewModel.NodeItem.HeightOffsetToRight = clipboardNode.HeightOffsetToRight;
    }

    /// <summary>
    /// Separate format names keep main-item and node clipboard data apart. Any other wrapper type
    /// gets null.
    /// </summary>
    protected override string? GetCopyPasteFormat(WrapperType wrapperType)
    {
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return "TableYpiIndex";
            case WrapperType.SinglePatternItem:
                return "TableYpiIndexRegionNode";
            default:
                return null;
        }
    }

    /// <summary>
    /// Only main items can be reordered. Under Firmware these are the firmware items; under every
    /// other filter they are the non-firmware items.
    /// </summary>
    protected override IList<TableItemYpiWrapperViewModel> GetItemsForSorting()
    {
        return ActiveTableFilter == TableFilter.Firmware
            ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList()
            : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
    }

    /// <summary>
    /// The new item is marked as a favorite before AddItem is called. Its wrapper is then found by
    /// Equals against the returned view model and selected. If AddItem returns null or no wrapper
    /// matches, nothing is selected.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        ITableItemRefYpi newItemRef = TableBaseViewModel.CreateItem();
        newItemRef.IsFavorite = true;
        ITableItemYpiViewModel? newItemViewModel = TableBaseViewModel.AddItem(newItemRef);
        if (newItemViewModel != null)
        {
            TableItemYpiWrapperViewModel? newItemWrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
            if (newItemWrapper != null)
            {
                this.SelectAndScrollToItem(newItemWrapper);
            }
        }
    }

    /// <summary>
    /// The wrapper constructor is chosen by whether currentNode is the item's main node. A node
    /// that is not the main node must be non-null, because it is passed with the null-forgiving
    /// operator.
    /// </summary>
    protected override TableItemYpiWrapperViewModel OnItemAdded(ITableItemYpiViewModel newItem, ITableItemNodeYpiViewModel? currentNode)
    {
        if (ReferenceEquals(newItem.MainNodeViewModel, currentNode))
        {
            return new TableItemYpiWrapperViewModel(this, newItem);
        }

        return new TableItemYpiWrapperViewModel(this, newItem, currentNode!);
    }

    /// <summary>
    /// The comparer is rebuilt before the base reset, because the grouping mode it depends on may
    /// have changed since the last build.
    /// </summary>
    protected override void OnResetSortCommandExecute()
    {
        UpdateCustomSortComparer();
        base.OnResetSortCommandExecute();
    }

    protected override void SetParentToItem(TableItemYpiWrapperViewModel newWrapper)
    {
        newWrapper.SetParent(this);
    }

    /// <summary>
    /// With no columns yet, nothing happens. Otherwise each First call throws if its column is
    /// missing. The IsShownSubItems and SinglePattern columns appear only while at least one row is
    /// a single-pattern item.
    /// </summary>
    protected override void UpdateColumnVisibility()
    {
        if (ColumnsSource.Any())
        {
            ColumnPropertyWrapper isFfirmwareColumn = ColumnsSource.First(itm => (YpiColumns)itm.ColumnIdentification == YpiColumns.IsFirmware);
            ColumnPropertyWrapper singlePatternColumn = ColumnsSource.First(itm => (YpiColumns)itm.ColumnIdentification == YpiColumns.SinglePattern);
            ColumnPropertyWrapper isShownSubItemsColumn = ColumnsSource.First(itm => (YpiColumns)itm.ColumnIdentification == YpiColumns.IsShownSubItems);
            ColumnsSource.First(itm => (YpiColumns)itm.ColumnIdentification == YpiColumns.SortIndex).ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

            isFfirmwareColumn.ColumnProperties.IsVisible = true;
            isShownSubItemsColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            singlePatternColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
        }
    }

    /// <summary>
    /// Refresh re-applies the filter and sort first, so moveTo is taken as a position in the
    /// current order. The view then scrolls to whatever item is current at that position.
    /// </summary>
    protected override void RestoreSelectedIndex(int moveTo)
    {
        if (ListCollectionView == null)
        {
            return;
        }

        ListCollectionView.Refresh();
        ListCollectionView.MoveCurrentToPosition(moveTo);
        this.ScrollToItem(ListCollectionView.CurrentItem);
    }

    protected override void UpdateListCollectionFilter()
    {
        UpdateFilter();
    }

    /// <summary>
    /// A null collection or a null IsWorkingWithGroups counts as not working with groups, which
    /// selects the orders comparer.
    /// </summary>
    protected override void UpdateCustomSortComparer()
    {
        IComparer? sorter;
        if (PatternProjectDataViewModel.PatternCollectionViewModel?.IsWorkingWithGroups == true)
        {
            sorter = new YpiCompererWorkWithGroups();
        }
        else
        {
            sorter = new YpiCompererWorkWithOrders();
        }

        TableBaseControlViewModel.SetCustomSort(ListCollectionView, sorter, CurrentDataGrid);
    }

    /// <summary>
    /// Returns 0 when no view exists. Otherwise it returns the current item's position in the view.
    /// </summary>
    protected override int GetSelectedIndex()
    {
        return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
    }

    /// <summary>
    /// Setup predicate: the row's sub-item must be visible, and the item must be used, in the
    /// setup, or used in a Sintral function. Favorite and firmware status play no part.
    /// </summary>
    private bool ItemsFilterSetup(object o)
    {
        // ReSharper disable once SuspiciousTypeConversion.Global
        if (o is not TableItemYpiWrapperViewModel itm)
        {
            return false;
        }

        return itm.IsSubItemVisible && (itm.ItemViewModel.IsUsed || itm.ItemViewModel.IsInSetup || itm.ItemViewModel.IsUsedInSintralFunction);
    }

    /// <summary>
    /// Compare predicate, also the starting one. Any non-firmware row with a visible sub-item
    /// passes. A firmware row passes only if it is used, used in a Sintral function, a favorite or
    /// in the setup. An unused, non-favorite firmware item outside the setup is hidden.
    /// </summary>
    private bool ItemsFilter(object o)
    {
        // ReSharper disable once SuspiciousTypeConversion.Global
        if (o is not TableItemYpiWrapperViewModel itm)
        {
            return false;
        }

        if (!itm.IsSubItemVisible)
        {
            return false;
        }

        if (itm.ItemViewModel.IsUsed || itm.ItemViewModel.IsUsedInSintralFunction || itm.ItemViewModel.IsFavorite || itm.ItemViewModel.IsInSetup || !itm.ItemViewModel.IsFirmware)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Own predicate: it keeps the non-firmware rows whose sub-item is visible.
    /// </summary>
    private bool ItemsFilterOwn(object o)
    {
        // ReSharper disable once SuspiciousTypeConversion.Global
        if (o is not TableItemYpiWrapperViewModel itm)
        {
            return false;
        }

        if (!itm.IsSubItemVisible)
        {
            return false;
        }

        return !itm.ItemViewModel.IsFirmware;
    }

    /// <summary>
    /// Swaps the view's predicate to match ActiveTableFilter; Firmware uses the base's firmware
    /// filter. A filter value not listed here leaves the current predicate in place.
    /// </summary>
    private void UpdateFilter()
    {
        switch (ActiveTableFilter)
        {
            case TableFilter.Compare:
                ListCollectionView.Filter = ItemsFilter;
                break;
            case TableFilter.Own:
                ListCollectionView.Filter = ItemsFilterOwn;
                break;
            case TableFilter.Firmware:
                ListCollectionView.Filter = BaseFirmwareItemFilter;
                break;
            case TableFilter.Setup:
                ListCollectionView.Filter = ItemsFilterSetup;
                break;
        }
    }
}
