/*
 * Presents take-down auxiliary table items in a data grid and manages how they are filtered,
 * sorted, edited and pasted. Each item from the table base view model becomes a wrapper in
 * InternalItems: one wrapper for the main row and one for each single-pattern sub-row. A
 * ListCollectionView over InternalItems does the filtering and custom sorting, and UpdateFilter
 * swaps its predicate whenever ActiveTableFilter changes. The constructor steps must run in order:
 * configure the view, register the existing items, create the columns, then set column visibility.
 * Column visibility needs InternalItems already filled and ColumnsSource already built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.Collections;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary
{
    [HelpTopic(HelpTopicId.TableTakeDownAuxiliaryControl)]
    public class TableTakeDownAuxiliaryControlViewModel : TableBaseControlViewModel<ITableRefTakeDownAuxiliary, ITableItemRefTakeDownAuxiliary, ITableItemTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary,
    ITableItemNodeTakeDownAuxiliaryViewModel, TableItemTakeDownAuxiliarysWrapperViewModel>
    {
        /// <summary>
        /// Tags each column so UpdateColumnVisibility can find it again by casting
        /// ColumnIdentification back to this enum. ColumnsSource receives columns in the order of
        /// the Add calls in CreateColumns, which differs from the order here. For example,
        /// IsFirmware is listed here before ColorPicker but is added after it.
        /// </summary>
        private enum TakeDownAuxiliaryColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatus,
            Key,
            WPFIndex,
            SinglePattern,
            IsFirmware,
            ColorPicker,
            Description,
            MatchingName,
            TakeDownAuxiliaryOpenInstruction,
            RotationSpeed,
            Pressure,
            SystemNumber,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }

        /// <summary>
        /// Builds the view, validator, wrappers and columns, and sets IsItemsInitialized only once
        /// all of them exist.
        /// </summary>
        public TableTakeDownAuxiliaryControlViewModel(ITableTakeDownAuxiliaryViewModel tableBaseViewModel) : base(tableBaseViewModel)
        {
            // The view starts with BaseUsedItemFilter, the same predicate UpdateFilter assigns for
            // TableFilter.UsedItems.
            var lcv = new ListCollectionView(InternalItems) { Filter = BaseUsedItemFilter, CustomSort = CustomSort };
            ListCollectionView = lcv;

            // With live sorting, rows move as soon as any listed sort-index property changes,
            // without a manual Refresh. The paths come from DummyItem lambdas, so they follow
            // property renames.
            if (ListCollectionView.CanChangeLiveSorting)
            {

                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
            }

            // Live filtering makes rows appear or disappear when the properties registered by
            // AddTestFilterLiveFilterProperties change.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            // Assigned before CreateColumns because the WPFIndex column validates against
            // ParentViewModel.IndexDirectValidation.
            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;

            // Replays every item already in TableBaseViewModel.Items as a single Add change, so
            // the same change handler builds the initial wrappers. It must precede
            // UpdateColumnVisibility, which checks InternalItems for single-pattern rows.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, changedItems: (IList)TableBaseViewModel.Items));

            CreateColumns();

            UpdateColumnVisibility();

            IsItemsInitialized = true;
        }

        public Validator IndexDirectValidation { get; }
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// If the target row is hidden by the current filter, switches the filter before the base
        /// class selects it. OnlyFirmware and AllOfTable swap with each other. Under Setup, a
        /// firmware item leads to OnlyFirmware and any other item leads to AllOfTable. Under
        /// UsedItems, or any other filter, the filter stays as it is.
        /// </summary>
        protected override void RequestBringIntoView(TableItemTakeDownAuxiliarysWrapperViewModel itemToSelect)
        {
            if (!ListCollectionView.Contains(itemToSelect))
            {
                switch (ActiveTableFilter)
                {
                    case TableFilter.OnlyFirmware:
                        ActiveTableFilter = TableFilter.AllOfTable;
                        break;
                    case TableFilter.AllOfTable:
                        ActiveTableFilter = TableFilter.OnlyFirmware;
                        break;
                    case TableFilter.Setup:
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.OnlyFirmware : TableFilter.AllOfTable;
                        break;
                }
            }
            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Adds the columns to ColumnsSource. IsInGlobalStatus gets a column only outside the user
        /// template editor, so that enum value can have no column. UpdateColumnVisibility relies on
        /// the five columns it looks up always being added here.
        /// </summary>
        internal sealed override void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(TakeDownAuxiliaryColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(TakeDownAuxiliaryColumns.IsShownSubItems));
            if (!IsUserTemplateEditor)
            {
                ColumnsSource.Add(CreateColumnIsInGlobalStatus(TakeDownAuxiliaryColumns.IsInGlobalStatus));
            }
            ColumnsSource.Add(CreateColumnKey(TakeDownAuxiliaryColumns.Key));
            // Index column: edits bind to WPFIndexEditable, but sorting uses WPFIndexSortable on
            // the current node. Cells show only on main rows, and are enabled only while the item
            // is used in a Sintral function. Whether a cell may be null is bound to
            // IsNotUsedInSintralFunction.
            ColumnsSource.Add(new TextColumnPropertyWrapper(TakeDownAuxiliaryColumns.WPFIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.WPFIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBinding = new Binding
                    {
                        Path = new System.Windows.PropertyPath(
                    Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction))
                    }
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "WPlusFHeaderTables",
                    TranslationToolTipKey = "WPlusFTooltipTables",
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.WPFIndexSortable)
                }
            });

            ColumnsSource.Add(CreateColumnSinglePattern(TakeDownAuxiliaryColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(TakeDownAuxiliaryColumns.ColorPicker));
            ColumnsSource.Add(CreateColumnIsFirmware(TakeDownAuxiliaryColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // This null local only serves to name the Value property for SelectedValuePath.
            IWmnTypeItemViewModel? dummyItem = null;
            // Combo column for the open instruction. Each row gets its own choices from
            // TakeDownAuxiliaryOpenInstructionItems, and the value is nullable only on
            // single-pattern rows.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(TakeDownAuxiliaryColumns.TakeDownAuxiliaryOpenInstruction)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.TakeDownAuxiliaryOpenInstruction),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownAuxiliaryOpenInstructionComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.TakeDownAuxiliaryOpenInstructionItems),
                SelectedValuePath = Property.NameOf(() => dummyItem!.Value),
                ColumnProperties =
                {
                    TranslationKey = "TakeDownAuxiliaryOpenInstruction_Column",
                    TranslationToolTipKey = "TakeDownAuxiliaryOpenInstruction_Column_ToolTip"
                }
            });
            // Integer input with step 1 and bounds from ValueRanges; empty is allowed. The main
            // node's RotationSpeed is offered as the default only while editing. For example, a
            // sub-row left empty shows nothing, but when edited it starts from the main node's
            // value.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownAuxiliaryColumns.RotationSpeed)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.RotationSpeed),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.RotationSpeed),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownAuxiliary_Wplus_MaxValue,
                MinValue = ValueRanges.Table_TakeDownAuxiliary_Wplus_MinValue,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                },
                ColumnProperties = {
                    TranslationKey = "WPlusEqualsHeaderTables",
                    TranslationToolTipKey = "WPlusEqualsTooltipTables"
                }
            });
            // Same pattern as the rotation speed column, using the Pressure value and the main
            // node's Pressure as the default.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownAuxiliaryColumns.Pressure)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Pressure),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Pressure),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownAuxiliary_WplusP_MaxValue,
                MinValue = ValueRanges.Table_TakeDownAuxiliary_WplusP_MinValue,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                },
                ColumnProperties = {
                    TranslationKey = "WPlusPHeaderTables",
                    TranslationToolTipKey = "WPlusPTooltipTables"
                }
            });
            // Same pattern again for SystemNumber, with its own ValueRanges bounds.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownAuxiliaryColumns.SystemNumber)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SystemNumber),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.SystemNumber),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownAuxiliary_WplusC_MaxValue,
                MinValue = ValueRanges.Table_TakeDownAuxiliary_WplusC_MinValue,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                },
                ColumnProperties = {
                    TranslationKey = "WPlusCHeaderTables",
                    TranslationToolTipKey = "WPlusCTooltipTables"
                }
            });
            ColumnsSource.Add(CreateColumnDescription(TakeDownAuxiliaryColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(TakeDownAuxiliaryColumns.MatchingName));
            ColumnsSource.Add(CreateColumnIsFromTemplate(TakeDownAuxiliaryColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(TakeDownAuxiliaryColumns.IsFavorite));
            ColumnsSource.Add(CreateColumnIsOverwritable(TakeDownAuxiliaryColumns.IsOverwritable));
            ColumnsSource.Add(CreateColumnIsInSetup(TakeDownAuxiliaryColumns.IsInSetup));

            // Runs after every Add so that each column, including the optional IsInGlobalStatus
            // column, sends pick actions to PickItem.
            foreach (var item in ColumnsSource)
            {
                item.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Pasting onto a main row copies item-level fields (index, color, favorite, overwritable,
        /// in-setup) and the clipboard item's MainNode values into the wrapper's current node.
        /// ItemColor is the only field passed through PhxClone.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefTakeDownAuxiliary clipboardItem, TableItemTakeDownAuxiliarysWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.WPFIndex = clipboardItem.WPFIndex;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.Pressure = clipboardItem.MainNode.Pressure;
            wrapperItem.CurrentNodeViewModel.RotationSpeed = clipboardItem.MainNode.RotationSpeed;
            wrapperItem.CurrentNodeViewModel.SystemNumber = clipboardItem.MainNode.SystemNumber;
            wrapperItem.CurrentNodeViewModel.TakeDownAuxiliaryOpenInstruction = clipboardItem.MainNode.TakeDownAuxiliaryOpenInstruction;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Pasting onto a sub-row copies only node values, taken from the clipboard node whose
        /// SinglePatternKey.Key equals singlePatternKey. Item-level fields stay unchanged. If no
        /// node has that key, First throws InvalidOperationException.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefTakeDownAuxiliary clipboardItem, TableItemTakeDownAuxiliarysWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var singlePattern = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.Description = singlePattern.Description;
            wrapperItem.CurrentNodeViewModel.Pressure = singlePattern.Pressure;
            wrapperItem.CurrentNodeViewModel.RotationSpeed = singlePattern.RotationSpeed;
            wrapperItem.CurrentNodeViewModel.SystemNumber = singlePattern.SystemNumber;
            wrapperItem.CurrentNodeViewModel.TakeDownAuxiliaryOpenInstruction = singlePattern.TakeDownAuxiliaryOpenInstruction;
        }

        /// <summary>
        /// Separate clipboard format names keep main-row and sub-row contents apart. Any other
        /// wrapper type gets null.
        /// </summary>
        protected override string? GetCopyPasteFormat(WrapperType wrapperType)
        {
            return wrapperType switch
            {
                WrapperType.MainItem => "TableTakeDownAuxiliaryIndex",
                WrapperType.SinglePatternItem => "TableTakeDownAuxiliaryIndexRegionNode",
                _ => null,
            };
        }

        /// <summary>
        /// Returns only main rows. Under OnlyFirmware these are the firmware items; under every
        /// other filter, including UsedItems and Setup, they are the non-firmware items.
        /// </summary>
        protected override IList<TableItemTakeDownAuxiliarysWrapperViewModel> GetItemsForSorting()
        {
            if (ActiveTableFilter == TableFilter.OnlyFirmware)
            {
                return InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList();
            }
            return InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
        }

        /// <summary>
        /// New items start as favorites. After AddItem, the wrapper is found by matching its
        /// ItemViewModel to the returned view model, then selected and scrolled to. If AddItem
        /// returns null or no wrapper matches, nothing is selected.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var item = TableBaseViewModel.CreateItem();
            // item.ItemType = TableItemTakeDownAuxiliaryType.RegionalItem; (other version)
            item.IsFavorite = true;
            var newItemViewModel = TableBaseViewModel.AddItem(item);
            if (newItemViewModel != null)
            {
                var wrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                if (wrapper != null)
                {
                    SelectAndScrollToItem(wrapper);
                }
            }
        }

        /// <summary>
        /// The main node gets a wrapper without a node argument, which makes it the main row. Any
        /// other node gets a wrapper bound to that node, which makes it a single-pattern sub-row.
        /// </summary>
        protected override TableItemTakeDownAuxiliarysWrapperViewModel OnItemAdded(ITableItemTakeDownAuxiliaryViewModel newItem, ITableItemNodeTakeDownAuxiliaryViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemTakeDownAuxiliarysWrapperViewModel(this, newItem);
            }
            return new TableItemTakeDownAuxiliarysWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// The comparer is applied to the view before the base reset runs.
        /// </summary>
        protected override void OnResetSortCommandExecute()
        {
            UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemTakeDownAuxiliarysWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// The Any guard skips all work while ColumnsSource is empty. Once columns exist, each
        /// First call expects its column to be present. SortIndex is hidden under the Setup filter.
        /// In the user template editor, IsFirmware is hidden and IsFromTemplate shows only under
        /// OnlyFirmware. Otherwise IsFirmware is shown and IsFromTemplate is hidden.
        /// </summary>
        protected sealed override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                var columnIsFirmware = ColumnsSource.First(itm => (TakeDownAuxiliaryColumns)itm.ColumnIdentification == TakeDownAuxiliaryColumns.IsFirmware);
                var columnSinglePattern = ColumnsSource.First(itm => (TakeDownAuxiliaryColumns)itm.ColumnIdentification == TakeDownAuxiliaryColumns.SinglePattern);
                var columnIsShownSubItem = ColumnsSource.First(itm => (TakeDownAuxiliaryColumns)itm.ColumnIdentification == TakeDownAuxiliaryColumns.IsShownSubItems);
                var columnSortIndex = ColumnsSource.First(itm => (TakeDownAuxiliaryColumns)itm.ColumnIdentification == TakeDownAuxiliaryColumns.SortIndex);
                var columnIsFromTemplate = ColumnsSource.First(itm => (TakeDownAuxiliaryColumns)itm.ColumnIdentification == TakeDownAuxiliaryColumns.IsFromTemplate);
                columnSortIndex.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

                if (IsUserTemplateEditor)
                {
                    columnIsFirmware.ColumnProperties.IsVisible = false;
                    columnIsFromTemplate.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.OnlyFirmware;
                }
                else
                {
                    columnIsFirmware.ColumnProperties.IsVisible = true;
                    columnIsFromTemplate.ColumnProperties.IsVisible = false;
                }
                // Both sub-row columns appear only if at least one single-pattern row exists in
                // InternalItems, whether or not the current filter shows it.
                columnSinglePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                columnIsShownSubItem.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            }
        }

        /// <summary>
        /// moveTo is a position in the filtered, sorted view, so Refresh comes first to bring that
        /// order up to date. Every wrapper is unselected so only the new current row stays
        /// selected. If moveTo is -1 or equal to the view's count, CurrentItem is null and the
        /// selection is left as it was.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (ListCollectionView == null)
            {
                return;
            }

            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);
            ScrollToItem(ListCollectionView.CurrentItem);
            if (ListCollectionView.CurrentItem is TableItemTakeDownAuxiliarysWrapperViewModel currentItem)
            {
                foreach (var item in InternalItems)
                {
                    item.UnSelect();
                }

                currentItem.SetIsSelected();
            }
        }

        /// <summary>
        /// The filter here is chosen from ActiveTableFilter through UpdateFilter.
        /// </summary>
        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        /// <summary>
        /// The sort work is delegated to the static helper, which receives the current data grid
        /// together with the view and CustomSort.
        /// </summary>
        protected override void UpdateCustomSortComparer()
        {
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        /// <summary>
        /// Gives the view's index of its current item. The 0 fallback applies only when there is no
        /// view.
        /// </summary>
        protected override int GetSelectedIndex()
        {
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Setup filter: keeps only wrappers with IsSubItemVisible whose item is used, is in setup,
        /// or is used in a Sintral function. Anything else, including objects that are not
        /// wrappers, is rejected.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            if (o is TableItemTakeDownAuxiliarysWrapperViewModel item && item.IsSubItemVisible)
            {
                if (false /* other version: item.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.GlobalItem */)
                {
                    return false;
                }

                return item.ItemViewModel.IsUsed || item.ItemViewModel.IsInSetup || item.ItemViewModel.IsUsedInSintralFunction;
            }
            return false;
        }

        /// <summary>
        /// Assigning Filter makes the view re-evaluate every row. A filter value not handled below
        /// leaves the previous predicate in place.
        /// </summary>
        private void UpdateFilter()
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.UsedItems:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;
                case TableFilter.AllOfTable:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;
                case TableFilter.OnlyFirmware:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;
                case TableFilter.Setup:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;
            }
        }
    }
}
