/*
 * Presents the carriage speed parameter table: it wraps the base table's items into row wrappers
 * held in InternalItems, defines the grid columns, and shows the rows through a ListCollectionView
 * that filters by the active table filter and sorts with a custom comparer. The constructor's
 * order matters. Items are loaded before columns are created, and column visibility depends on
 * both. The collection view must exist before the comparer is set, because
 * UpdateCustomSortComparer and the filter methods act on ListCollectionView. Overrides handle
 * pasting clipboard data into main or single-pattern rows, adding new items, bringing rows into
 * view and opening help.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;

public sealed class TableCarriageSpeedControlViewModel :
    TableBaseControlViewModel<
        ITableRefCarriageSpeed,
        ITableItemRefCarriageSpeed,
        ITableItemCarriageSpeedViewModel,
        ITableItemRefNodeCarriageSpeed,
        ITableItemNodeCarriageSpeedViewModel,
        TableItemCarriageSpeedsWrapperViewModel>
{
    /// <summary>
    /// UpdateColumnVisibility finds columns by casting ColumnIdentification back to this enum, so
    /// each column built in CreateColumns needs its own member; the grid's column order comes from
    /// CreateColumns, not from this list.
    /// </summary>
    private enum CarriageSpeedColumns
    {
        SortIndex,
        IsShownSubItems,
        IsInGlobalStatus,
        Key,
        MsecIndex,
        SinglePattern,
        ColorPicker,
        IsFirmware,
        Speed,
        Description,
        MatchingName,
        IsFavorite,
        IsOverwritable,
        IsInSetup,
        IsFromTemplate
    }

    public TableCarriageSpeedControlViewModel(
        ITableCarriageSpeedViewModel tableBaseViewModel) : base(
        tableBaseViewModel)
    {
        // This get-only property can only be set here; the MSEC index column reaches it through
        // each row's ParentViewModel.IndexDirectValidation, so all rows share the table view
        // model's validator.
        IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;
        // Feeds all current base items through the same change handler used for later changes, as
        // one Add notification, so that InternalItems holds wrappers before columns and the view
        // are built.
        OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
        CreateColumns();
        // Runs after the items are loaded, because the single-pattern and sub-item columns are
        // shown only when InternalItems contains a single-pattern row.
        UpdateColumnVisibility();

        // The view starts with the used-items filter; UpdateFilter later replaces the predicate to
        // match ActiveTableFilter.
        var collview = new ListCollectionView(InternalItems);
        collview.Filter = BaseUsedItemFilter;
        ListCollectionView = collview;
        // Must come after ListCollectionView is assigned, since the comparer is applied to that
        // view.
        UpdateCustomSortComparer();
        if (ListCollectionView.CanChangeLiveSorting)
        {
            // With live sorting, a row is re-sorted as soon as any listed property changes, such
            // as its own sort index or its pattern's position in an order or group, without a
            // manual Refresh.
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                    .SortIndexInOrder));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                    .SortIndexInGroup));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                    .TableItemSinglePatternGroupViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                    .OrderDataViewModel.SortIndex));


            // Live sorting is enabled only when the view supports it; otherwise changed sort
            // values take effect on the next Refresh.
            ListCollectionView.IsLiveSorting = true;
        }

        if (ListCollectionView.CanChangeLiveFiltering)
        {
            // Registers the properties the filter predicates read, so that rows enter or leave the
            // view when those values change.
            AddTestFilterLiveFilterProperties(ListCollectionView);
            ListCollectionView.IsLiveFiltering = true;
        }

        IsItemsInitialized = true;

    }

    public Validator IndexDirectValidation { get; }

    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// If the target row is hidden by the current filter, the filter is switched before the base
    /// class scrolls to the row. Used and Firmware swap with each other. Setup picks Firmware for
    /// firmware items and Used for all others. Any other filter, such as Owner, is left unchanged.
    /// Example: requesting a firmware item while Used is active switches the filter to Firmware.
    /// </summary>
    protected override void RequestBringIntoView(TableItemCarriageSpeedsWrapperViewModel itemToSelect)
    {
        if (!ListCollectionView.Contains(itemToSelect))
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.Used:
                    ActiveTableFilter = TableFilter.Firmware;
                    break;
                case TableFilter.Firmware:
                    ActiveTableFilter = TableFilter.Used;
                    break;
                case TableFilter.Setup:
                    ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Firmware : TableFilter.Used;
                    break;
            }
        }

        base.RequestBringIntoView(itemToSelect);
    }

    #region IHelpProvider

    protected override void ShowHelpCommandExecute()
    {
        // Local help is prepared before the browser is started with a topic address.
        DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelp();

        if (false /* other version: PatternProjectDataViewModel.ProjectKind is PatternProjectKind.MachinePattern or PatternProjectKind.OrderPattern */)
        {
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.UserControlTools_TableParameterEditor_SetupCarriageSpeed));
        }
        else if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MacroSetup */)
        {
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Macro_Functions_Tools_Parameter_Setup_Carriage_Speed));
        }
        else
        {
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.UserControlTools_TableParameterEditor_CarriageSpeed));
        }
    }

    #endregion

    #region Columns

    /// <summary>
    /// The global status column is skipped in the user template editor, so the column count depends
    /// on the mode. The columns that UpdateColumnVisibility looks up with First are added in both
    /// modes.
    /// </summary>
    internal override void CreateColumns()
    {
        ColumnsSource.Add(CreateColumnSortIndexColumn(CarriageSpeedColumns.SortIndex));
        ColumnsSource.Add(CreateColumnIsShownSubItems(CarriageSpeedColumns.IsShownSubItems));
        if (!IsUserTemplateEditor)
        {
            ColumnsSource.Add(CreateColumnIsInGlobalStatus(CarriageSpeedColumns.IsInGlobalStatus));
        }

        ColumnsSource.Add(CreateColumnKey(CarriageSpeedColumns.Key));

        // MSEC index column. It edits MsecIndexEditable, and whether the value may be empty
        // follows IsNotUsedInSintralFunction. The cell is shown only on main rows and is enabled
        // by CanEditIndex. Validation goes through the shared IndexDirectValidation. The column
        // sorts by MsecIndexSortable rather than by the edited value. It cannot be hidden from the
        // header context menu.
        var currentMessageColumn = new TextColumnPropertyWrapper(CarriageSpeedColumns.MsecIndex)
        {
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.MsecIndexEditable),
            CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
            ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                IsEnabledBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.CanEditIndex))}
            },
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                TranslationKey = "MSECIndexHeaderTables",
                TranslationToolTipKey = "MSECIndexTooltipTables",
                SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MsecIndexSortable)
            }
        };

        ColumnsSource.Add(currentMessageColumn);

        ColumnsSource.Add(CreateColumnSinglePattern(CarriageSpeedColumns.SinglePattern));

        ColumnsSource.Add(CreateColumnColorPicker(CarriageSpeedColumns.ColorPicker));

        ColumnsSource.Add(CreateColumnIsFirmware(CarriageSpeedColumns.IsFirmware,
            Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

        // Speed column with two decimals. It edits the current node's speed within that node's
        // minimum, maximum and increment. Single-pattern rows may be left empty. The main node's
        // speed serves as the default value, but only in edit mode.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(CarriageSpeedColumns.Speed)
				{
					Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Speed),
					DecimalPlaces = 2,
					DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Speed),
					OnlyUseDefaultValueInEditMode = true,
					CanBeNullBinding = new Binding(Property.NameOf(()=>DummyItem.IsSinglePatternItem)),
					MaxValueBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.ValueRangeMaximumSpeed),
					MinValueBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.ValueRangeMinimumSpeed),
					StepSizeBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.ValueRangeIncrement)
					,
					StringFormat = "0.00",
					CellProperties =
					{
						HorizontalAlignment = HorizontalAlignment.Right,
					},
					ColumnProperties =
					{
						TranslationKey = "SpeedUnitHeaderTables",
						TranslationToolTipKey = "SpeedUnitTooltipTables"
					}
				});

        ColumnsSource.Add(CreateColumnDescription(CarriageSpeedColumns.Description));

        ColumnsSource.Add(CreateColumnMatchingName(CarriageSpeedColumns.MatchingName));

        ColumnsSource.Add(CreateColumnIsFromTemplate(CarriageSpeedColumns.IsFromTemplate));

        ColumnsSource.Add(CreateColumnIsFavorite(CarriageSpeedColumns.IsFavorite));

        ColumnsSource.Add(CreateColumnIsOverwritable(CarriageSpeedColumns.IsOverwritable));

        ColumnsSource.Add(CreateColumnIsInSetup(CarriageSpeedColumns.IsInSetup));

        // Notwendig damit PickActions auf allen Spalten vorhanden sind
        foreach (var itm in ColumnsSource)
        {
            // Any column added after this loop would lack the pick handler, so the loop must stay
            // after the last Add.
            itm.CellProperties.HandlePickAction = PickItem;
        }
    }

    #endregion

    /// <summary>
    /// Pastes a clipboard main item onto a main row: its color, the main node's description and
    /// speed, and the favorite, overwritable and setup flags. Speed is written to the node's
    /// NodeItem, while description goes through the node view model.
    /// </summary>
    protected override void CopyItemToMainItem(ITableItemRefCarriageSpeed clipboardItem,
        TableItemCarriageSpeedsWrapperViewModel wrapperItem)
    {
        if (clipboardItem.ItemType == wrapperItem.ItemViewModel.ItemType && false /* other version: wrapperItem.ItemViewModel.ItemType == TableItemCarriageSpeedType.Normal */)
        {
            wrapperItem.ItemViewModel.MsecIndex = clipboardItem.MsecIndex;
        }

        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
        wrapperItem.CurrentNodeViewModel.NodeItem.Speed = clipboardItem.MainNode.Speed;

        wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
        wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
        wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
    }

    protected override void CopyItemToSinglePatternItem(ITableItemRefCarriageSpeed clipboardItem,
        TableItemCarriageSpeedsWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        // First throws if the clipboard item has no node with this single-pattern key. Only
        // description and speed are copied, and the row's color and flags stay as they are.
        ITableItemRefNodeCarriageSpeed srcNode = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
        wrapperItem.CurrentNodeViewModel.Description = srcNode.Description;
        wrapperItem.CurrentNodeViewModel.NodeItem.Speed = srcNode.Speed;
    }

    /// <summary>
    /// Main rows and single-pattern rows use separate clipboard format names; any other WrapperType
    /// yields null.
    /// </summary>
    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return "TableCarriageSpeedIndex";
            case WrapperType.SinglePatternItem:
                return "TableCarriageSpeedIndexRegionNode";
        }

        return default;
    }

    protected override IList<TableItemCarriageSpeedsWrapperViewModel> GetItemsForSorting()
    {
        if (ActiveTableFilter == TableFilter.Firmware)
        {
            return InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware && false /* other version: (itm.ItemViewModel.ItemType == TableItemCarriageSpeedType.Normal ||
                                                                                                 itm.ItemViewModel.ItemType == TableItemCarriageSpeedType.Caption) */)
                .ToList();
        }

        // Outside the firmware filter, only main rows of non-firmware items are returned for
        // sorting; single-pattern rows are excluded.
        return InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
    }

    #region Commands/Actions

    /// <summary>
    /// Creates a new data item, marks it as favorite and adds it through the base table view model.
    /// It then looks for the wrapper whose ItemViewModel equals the returned view model, to select
    /// it and scroll to it. If AddItem returns null or no matching wrapper exists yet, nothing is
    /// selected.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        ITableItemRefCarriageSpeed newTableItem = TableBaseViewModel.CreateItem();
        // newTableItem.ItemType = TableItemCarriageSpeedType.Normal; (other version)
        newTableItem.IsFavorite = true;
        var newItemViewModel = TableBaseViewModel.AddItem(newTableItem);
        if (newItemViewModel != null)
        {
            TableItemCarriageSpeedsWrapperViewModel newWrapper =
                InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
            if (newWrapper != null)
            {
                SelectAndScrollToItem(newWrapper);
            }
        }
    }

    /// <summary>
    /// The comparison is by reference. The item's main node gets a main-row wrapper, and any other
    /// node gets a single-pattern row wrapper bound to that node.
    /// </summary>
    protected override TableItemCarriageSpeedsWrapperViewModel OnItemAdded(ITableItemCarriageSpeedViewModel newItem,
        ITableItemNodeCarriageSpeedViewModel currentNode)
    {
        if (newItem.MainNodeViewModel == currentNode)
        {
            return new TableItemCarriageSpeedsWrapperViewModel(this, newItem);
        }

        return new TableItemCarriageSpeedsWrapperViewModel(this, newItem, currentNode);
    }

    protected override void OnResetSortCommandExecute()
    {
        // The comparer is rebuilt before the base reset, so a switch between working with orders
        // and working with groups is applied.
        UpdateCustomSortComparer();
        base.OnResetSortCommandExecute();
    }

    protected override void SetParentToItem(TableItemCarriageSpeedsWrapperViewModel newWrapper)
    {
        newWrapper.SetParent(this);
    }

    #endregion

    #region UpdateMethode

    protected override void UpdateColumnVisibility()
    {
        // Returns without changes while no columns exist, because the First lookups below would
        // throw on an empty ColumnsSource.
        if (ColumnsSource.Any())
        {
            var isFirmwareColVM = ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.IsFirmware);
            var singlePatternColVM = ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.SinglePattern);
            var showSubItemsColVM = ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.IsShownSubItems);
            var sortIndexColVM = ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.SortIndex);
            var fromTemplateColVM = ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.IsFromTemplate);

            // The sort index column is hidden under the Setup filter, and the matching name column
            // is hidden under the Firmware filter.
            sortIndexColVM.ColumnProperties.IsVisible = ActiveTableFilter!=TableFilter.Setup;


            ColumnsSource.First(itm => (CarriageSpeedColumns)itm.ColumnIdentification == CarriageSpeedColumns.MatchingName).ColumnProperties.IsVisible =
                ActiveTableFilter != TableFilter.Firmware;



            // In the user template editor, the firmware column is hidden and the from-template
            // column appears only under the Firmware filter. Elsewhere the firmware column is
            // always shown and the from-template column is always hidden.
            if (IsUserTemplateEditor)
            {
                isFirmwareColVM.ColumnProperties.IsVisible = false;
                fromTemplateColVM.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.Firmware;
            }
            else
            {
                isFirmwareColVM.ColumnProperties.IsVisible = true;
                fromTemplateColVM.ColumnProperties.IsVisible = false;
            }
            // Both columns depend on InternalItems rather than the filtered view: they appear when
            // at least one single-pattern row exists anywhere.
            showSubItemsColVM.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            singlePatternColVM.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
        }
    }

    protected override void RestoreSelectedIndex(int moveTo)
    {
        // Covers calls made before the constructor has assigned ListCollectionView.
        if (ListCollectionView == null)
        {
            return;
        }

        // Refresh reapplies the filter and sort first, so moveTo is read as a position in the
        // current visible order.
        ListCollectionView.Refresh();
        ListCollectionView.MoveCurrentToPosition(moveTo);
        ScrollToItem(ListCollectionView.CurrentItem);
    }

    protected override void UpdateListCollectionFilter()
    {
        UpdateFilter();
    }

    /// <summary>
    /// Uses the orders comparer only when a pattern collection exists and works with orders. With
    /// no collection, or with groups, it uses the groups comparer. The comparer is applied to both
    /// the view and the current grid.
    /// </summary>
    protected override void UpdateCustomSortComparer()
    {
        IComparer comparer;
        IPatternCollectionViewModel patternCollectionViewModel = PatternProjectDataViewModel.PatternCollectionViewModel;
        if (patternCollectionViewModel != null && patternCollectionViewModel.IsWorkingWithOrders)
        {
            comparer = new CarriageSpeedWorkWithOrdersCustomSort();
        }
        else
        {
            comparer = new CarriageSpeedWorkWithGroupsCustomSort();
        }

        SetCustomSort(ListCollectionView, comparer, CurrentDataGrid);
    }

    /// <summary>
    /// Returns the current item's position in the filtered, sorted view, or 0 while the view does
    /// not yet exist.
    /// </summary>
    protected override int GetSelectedIndex() => ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;

    /// <summary>
    /// Setup filter. It rejects objects that are not row wrappers and rows whose sub-item is
    /// hidden. Among the rest, it keeps items that are used, in setup, or used in a Sintral
    /// function.
    /// </summary>
    private bool ItemsFilterSetup(object o)
    {
        if (o is not TableItemCarriageSpeedsWrapperViewModel temp)
        {
            return false;
        }

        if (!temp.IsSubItemVisible)
        {
            return false;
        }
        if (false /* other version: temp.ItemViewModel.ItemType == TableItemCarriageSpeedType.Caption */)
        {
            return false;
        }

        return temp.ItemViewModel.IsUsed || temp.ItemViewModel.IsInSetup || temp.ItemViewModel.IsUsedInSintralFunction;
    }

    #endregion

    /// <summary>
    /// Assigning Filter makes the view re-filter at once. A filter value not listed here keeps the
    /// current predicate.
    /// </summary>
    private void UpdateFilter()
    {
        switch (ActiveTableFilter)
        {
            case TableFilter.Used:
                ListCollectionView.Filter = BaseUsedItemFilter;
                break;
            case TableFilter.Owner:
                ListCollectionView.Filter = BaseOwnItemFilter;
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
