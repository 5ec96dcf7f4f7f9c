/*
 * Presents column-cycle table items as a WPF data-grid view model: wrappers built from the
 * underlying table view model are collected in InternalItems and shown through a filtered,
 * custom-sorted ListCollectionView. The constructor wires the view (live sorting, live filtering),
 * fills the wrappers, builds the grid's column descriptions and then sets their visibility, in
 * that order. The active table filter picks the row predicate and also drives which columns are
 * shown and which filter is switched to when a hidden row must be brought into view. Overrides of
 * the base table class supply the copy/paste formats, the field-by-field paste logic, the rows
 * that take part in sorting, and the creation of wrappers for main and single-pattern items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Contracts.Common;
using Phx.Components.CustomDataTypes.Common;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Cycles;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Views.Tables;
using Phx.Components.ViewModelFactory.Base.Undo;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Framework;
using Phx.Framework.ServiceRegistry.HelpTopicRegistry;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles
{
    [HelpTopic(HelpTopicId.DialogTablesRSCycleSwitch)]
    public sealed class TableColumnCycleControlViewModel : TableBaseControlViewModel<ITableRefColumnCycle,
            ITableItemRefColumnCycle,
            ITableItemColumnCycleViewModel,
            ITableItemRefNodeColumnCycle,
            ITableItemNodeColumnCycleViewModel,
            TableItemColumnCyclesWrapperViewModel>
    {
        /// <summary>
        /// Identifies each grid column; UpdateColumnVisibility finds a column by casting its
        /// ColumnIdentification back to this enum, so each value used there must match a column
        /// added in CreateColumns. Declaration order is not grid order, since CreateColumns adds
        /// MatchingName before SizeModification and IsFromTemplate before IsFavorite.
        /// </summary>
        private enum ColumnCycleColumns
        {
            SortIndex = 0,
            IsShownSubItems,
            IsInGlobalStatus,
            Key,
            SinglePattern,
            ColorPicker,
            IsFirmware,
            Value,
            MinValue,
            MaxValue,
            CycleBehavior,
            Description,
            SizeModification,
            IsFavorite,
            IsFromTemplate,
            MatchingName,
        }

        public TableColumnCycleControlViewModel(ITableColumnCycleViewModel tableBaseViewModel) : base(tableBaseViewModel)
        {
            // The view starts with the base "used items" predicate, which is the same one
            // UpdateFilter assigns for TableFilter.All.
            ListCollectionView displayItems = new ListCollectionView(InternalItems)
            {
                Filter = BaseUsedItemFilter
            };
            ListCollectionView = displayItems;

            // The custom sort is applied before live sorting is switched on, so the initial order
            // already uses the table's comparer.
            UpdateCustomSortComparer();

            // Live sorting re-sorts a row when one of these nested sort-index properties changes
            // on it, so moving an item, its group or its order re-positions the row without a
            // manual Refresh.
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
                // Live filtering re-evaluates the filter when the properties registered by the
                // base class change, so rows appear or disappear as their state changes.
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;
            // Raises an Add notification carrying all current base items, so the shared change
            // handler builds the wrappers for existing items the same way it does for later
            // additions.
            OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
            CreateColumns();
            // Must follow CreateColumns; UpdateColumnVisibility does nothing while ColumnsSource
            // is empty and otherwise expects each column it looks up to exist.
            UpdateColumnVisibility();
            // Set last, after items and columns are in place.
            IsItemsInitialized = true;
        }

        /// <summary>
        /// Adds the column descriptions in display order; the global-status column is only added
        /// outside the user template editor. Every column finally gets PickItem as its pick
        /// handler.
        /// </summary>
        internal override void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn((ColumnCycleColumns.SortIndex)));
            ColumnsSource.Add(CreateColumnIsShownSubItems(ColumnCycleColumns.IsShownSubItems));
            if (!IsUserTemplateEditor)
            {
                ColumnsSource.Add(CreateColumnIsInGlobalStatus(ColumnCycleColumns.IsInGlobalStatus));
            }
            ColumnsSource.Add(CreateColumnKey(ColumnCycleColumns.Key));
            ColumnsSource.Add(CreateColumnSinglePattern(ColumnCycleColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(ColumnCycleColumns.ColorPicker));
            ColumnsSource.Add(CreateColumnIsFirmware(ColumnCycleColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));
            // The cell edits the current node's value; while editing, an empty cell falls back to
            // the main node's value, and null is allowed only on single-pattern rows. Whole
            // numbers within the SetupRanges cycle limits, step 1, and the cell is enabled only
            // for repeatable-piece items.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColumnCycleColumns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Value),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Value),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                MaxValue = SetupRanges.Table_Cycle_Value_MaxValue,
                MinValue = SetupRanges.Table_Cycle_Value_MinValue,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsRepeatablePiece)
                },
                ColumnProperties =
                {
                    TranslationKey = "RSValueHeaderTables"
                }
            });
            // Behavior is item-level, so the combo box is both shown and enabled only on main
            // rows; each row supplies its own list of behavior types and the selection is stored
            // through the items' Value member.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColumnCycleColumns.CycleBehavior)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.CycleBehavior),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.CycleBehaviorComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.CycleBehaviorTypeItems),
                SelectedValuePath = "Value",
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "RSBehaviorHeaderTables",
                    TranslationToolTipKey = "RSBehaviorTooltipTables",
                    Width = new System.Windows.Controls.DataGridLength(128),
                }
            });
            // Unlike the Value column, the limits here come per row from bindings
            // (MinRangeMinimum..MinRangeMaximum), so the allowed range can differ between items;
            // null is not accepted.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColumnCycleColumns.MinValue)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.MinValue),
                CanBeNull = false,
                MaxValueBindingPath = Property.NameOf(() => DummyItem.MinRangeMaximum),
                MinValueBindingPath = Property.NameOf(() => DummyItem.MinRangeMinimum),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "minHeaderTables",
                    TranslationToolTipKey = "minTooltipTables"
                }
            });
            // Same pattern as the minimum column, bounded by MaxRangeMinimum..MaxRangeMaximum on
            // each row.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColumnCycleColumns.MaxValue)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.MaxValue),
                CanBeNull = false,
                MaxValueBindingPath = Property.NameOf(() => DummyItem.MaxRangeMaximum),
                MinValueBindingPath = Property.NameOf(() => DummyItem.MaxRangeMinimum),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "maxHeaderTables",
                    TranslationToolTipKey = "maxTooltipTables"
                }
            });
            ColumnsSource.Add(CreateColumnDescription(ColumnCycleColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(ColumnCycleColumns.MatchingName));
            ColumnsSource.Add(new TextColumnPropertyWrapper(ColumnCycleColumns.SizeModification)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SizeModificationText),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                },
                ColumnProperties =
                {
                    TranslationKey = "TableColumnCycle_SizeModification_SizeModification_Label",
                    TranslationToolTipKey = "TableColumnCycle_SizeModification_ToolTip",
                },
            });
            ColumnsSource.Add(CreateColumnIsFromTemplate(ColumnCycleColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(ColumnCycleColumns.IsFavorite));

            // Runs after all columns are added, so every column, including the helper-built ones,
            // routes pick actions to PickItem.
            foreach (var columnWrapper in ColumnsSource)
            {
                columnWrapper.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Resolved from the factory on every access, not cached.
        /// </summary>
        public static IColumnCycleBehaviorTypeViewModel CycleBehaviorTypeViewModel => Factory.GetColumnCycleBehaviorTypeViewModel();

        public ListCollectionView ListCollectionView { get; }

        public BasicControls.Validation.Validator IndexDirectValidation { get; }
        /// <summary>
        /// Builds a fresh list on each read with the 99 names "#1" through "#99"; the loop stops
        /// before 100.
        /// </summary>
        public IEnumerable<string> PossibleCounterNames
        {
            get
            {
                var counters = new List<string>();

                for (var i = 1; i < 100; i++)
                {
                    counters.Add("#" + i);
                }
                return counters;
            }
        }

        /// <summary>
        /// When the target row is hidden by the current filter, the filter is switched first so the
        /// base call can find it. Own and Firmware swap with each other; Setup picks Firmware or
        /// Own from the item's IsFirmware flag; All and any other filter are left unchanged.
        /// Example: with Own active and a firmware item requested, the filter becomes Firmware,
        /// then the base scrolls to the item.
        /// </summary>
        protected override void RequestBringIntoView(TableItemColumnCyclesWrapperViewModel itemToSelect)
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
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware
                            ? TableFilter.Firmware
                            : TableFilter.Own;
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Pastes a main-item clipboard entry onto an existing wrapper: item-level fields plus the
        /// clipboard main node's description, value and size-modification text, which go to the
        /// wrapper's current node.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefColumnCycle clipboardItem, TableItemColumnCyclesWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.RSIndex = clipboardItem.RSIndex;
            wrapperItem.ItemViewModel.CounterName = clipboardItem.CounterName;
            // Assigns the result of PhxClone rather than the clipboard's own color object.
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.Value = clipboardItem.MainNode.Value;
            wrapperItem.CurrentNodeViewModel.SizeModificationText = clipboardItem.MainNode.SizeModificationText;
            wrapperItem.ItemViewModel.CycleBehavior = clipboardItem.CycleBehavior;
            wrapperItem.ItemViewModel.MinValue = clipboardItem.MinValue;
            wrapperItem.ItemViewModel.MaxValue = clipboardItem.MaxValue;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// First throws InvalidOperationException if the clipboard item has no node with the given
        /// single-pattern key.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefColumnCycle clipboardItem, TableItemColumnCyclesWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var node = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.Description = node.Description;
            wrapperItem.CurrentNodeViewModel.Value = node.Value;
            wrapperItem.CurrentNodeViewModel.SizeModificationText = node.SizeModificationText;
        }

        /// <summary>
        /// Main rows and single-pattern rows use separate clipboard formats; any other wrapper type
        /// yields null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableCycleCycleSwitch";
                case WrapperType.SinglePatternItem:
                    return "TableCycleCycleSwitchRegionNode";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only main, firmware rows of type CycleSwitch or Counter are returned for sorting;
        /// single-pattern rows and non-firmware items are left out.
        /// </summary>
        protected override IList<TableItemColumnCyclesWrapperViewModel> GetItemsForSorting()
        {
            return InternalItems.Where(itm =>
            {
                return itm.IsMainItem
                       && itm.ItemViewModel.IsFirmware
                       && (false /* other version: itm.ItemViewModel.ItemType == TableItemColumnCycleType.ValueInterval */ ||
                           itm.ItemViewModel.ItemType == TableItemColumnCycleType.CycleSwitch /* Cycle */ ||
                           itm.ItemViewModel.ItemType == TableItemColumnCycleType.Counter);
            }).ToList();
        }

        /// <summary>
        /// Creates a cycle-switch item marked as favorite, adds it through the table view model,
        /// then finds the matching wrapper by reference to its item view model and selects and
        /// scrolls to it. If AddItem returns null or no wrapper matches, nothing is selected.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = TableBaseViewModel.CreateItem();
            newItem.ItemType = TableItemColumnCycleType.CycleSwitch /* Cycle */;
            newItem.IsFavorite = true;
            if (newItem.ItemType == TableItemColumnCycleType.Counter)
            {
                newItem.CounterName = PossibleCounterNames.First();
            }
            var newItemViewModel = TableBaseViewModel.AddItem(newItem);
            if (newItemViewModel != null)
            {
                var itemWrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                if (itemWrapper != null)
                {
                    SelectAndScrollToItem(itemWrapper);
                }
            }
        }

        /// <summary>
        /// A node that is the item's main node yields a main-row wrapper; any other node yields a
        /// single-pattern row wrapper bound to that node.
        /// </summary>
        protected override TableItemColumnCyclesWrapperViewModel OnItemAdded(ITableItemColumnCycleViewModel newItem, ITableItemNodeColumnCycleViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemColumnCyclesWrapperViewModel(this, newItem);
            }
            return new TableItemColumnCyclesWrapperViewModel(this, newItem, currentNode);

        }

        protected override void OnResetSortCommandExecute()
        {
            // The custom comparer is re-applied before the base reset runs, so the reset ends with
            // the table's own ordering rather than a column sort the user picked.
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemColumnCyclesWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Column visibility depends on the active filter, the editor mode and the current rows.
        /// Example: with the Firmware filter outside the template editor, SortIndex is shown,
        /// MatchingName hidden, IsFirmware shown and IsFromTemplate hidden; with the Setup filter,
        /// SortIndex is hidden and MatchingName shown.
        /// </summary>
        protected override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                // First throws if a column is absent, so each enum value looked up here must have
                // been added by CreateColumns; IsInGlobalStatus, which may be skipped, is not
                // looked up.
                var isFirmwareColumn = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.IsFirmware);
                var singlePatternKeyColumn = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.SinglePattern);
                // Despite the variable name, this is the IsShownSubItems column; it and the
                // single-pattern column are shown only while at least one single-pattern row
                // exists.
                var sortIndexColumn = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.IsShownSubItems);
                var sortIndexColumn2 = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.SortIndex);
                var fromTemplateColumn = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.IsFromTemplate);

                sortIndexColumn2.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

                var replacementColumn = ColumnsSource.First(itm => (ColumnCycleColumns) itm.ColumnIdentification == ColumnCycleColumns.MatchingName);
                replacementColumn.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Firmware;
                // In the template editor the firmware flag column is hidden and the from-template
                // column appears only under the Firmware filter; elsewhere the firmware flag is
                // always shown and from-template never.
                if (IsUserTemplateEditor)
                {
                    isFirmwareColumn.ColumnProperties.IsVisible = false;
                    fromTemplateColumn.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.Firmware;
                }
                else
                {
                    isFirmwareColumn.ColumnProperties.IsVisible = true;
                    fromTemplateColumn.ColumnProperties.IsVisible = false;
                }

                singlePatternKeyColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                // The single-pattern column width is reset to 125 on every visibility update,
                // whether or not it is shown.
                singlePatternKeyColumn.ColumnProperties.Width = new DataGridLength(125);
                sortIndexColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            }
        }

        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        /// <summary>
        /// Refresh makes the view apply the current filter and sort before positioning, so moveTo
        /// is an index in the rows as now displayed.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            // No work while the view is not yet assigned.
            if (ListCollectionView == null) return;
            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);
            ScrollToItem(ListCollectionView.CurrentItem);
        }

        protected override void UpdateCustomSortComparer()
        {
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        protected override int GetSelectedIndex()
        {
            // Gives 0 when the view is missing; otherwise the index of the current item within the
            // filtered, sorted view.
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Setup view predicate: the row's sub-item must be visible and the item must be used, in
        /// setup, or used in a Sintral function.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            // Rows that are not column-cycle wrappers are excluded from the Setup view.
            if (!(o is TableItemColumnCyclesWrapperViewModel itemCyclesWrapperViewModel))
            {
                return false;
            }

            return itemCyclesWrapperViewModel.IsSubItemVisible
            && (itemCyclesWrapperViewModel.ItemViewModel.IsUsed
                || itemCyclesWrapperViewModel.ItemViewModel.IsInSetup
                || itemCyclesWrapperViewModel.ItemViewModel.IsUsedInSintralFunction
            );
        }

        /// <summary>
        /// Assigning ListCollectionView.Filter makes the view re-filter. An unrecognised filter
        /// value keeps the current predicate.
        /// </summary>
        private void UpdateFilter()
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.All:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;

                case TableFilter.Own:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;

                case TableFilter.Firmware:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;

                case TableFilter.Setup:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;

                default:
                    break;
            }
        }
    }
}
