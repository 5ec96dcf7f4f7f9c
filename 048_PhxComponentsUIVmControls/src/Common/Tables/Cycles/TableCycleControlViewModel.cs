/*
 * Shows the cycle table items of one kind in a WPF data grid: counters, or cycle switches together
 * with Direct items. It wraps the base table's InternalItems in a ListCollectionView, turns on
 * live sorting and live filtering where the view allows it, and picks one of four filter
 * predicates whenever ActiveTableFilter changes. The constructor must run in a set order:
 * IndexType, view, sort comparer, item wrappers, columns, then column visibility, because each
 * step reads what the earlier steps built. Columns are built once in CreateColumns and then shown
 * or hidden by UpdateColumnVisibility. SetSelectedItem copies grid selection into the wrapper
 * items and can clear the sibling counter or cycle table in the setup editor.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table.TableItem.Container;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Framework;

#endregion Using Directives

namespace Phx.Components.UI.VmControls.Common.Tables.Cycles
{
    [HelpTopic(HelpTopicId.HowTo_CreateEditCounterAndRSTables)]
    public sealed class TableCycleControlViewModel : TableBaseControlViewModel<ITableRefCycle, ITableItemRefCycle, ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel, TableItemCyclesWrapperViewModel>
    {
        #region Private Fields

        /// <summary>
        /// Identifies each column through ColumnIdentification; UpdateColumnVisibility casts the
        /// identification back to this enum to find columns, so the declaration order here does not
        /// decide the order of columns in the grid.
        /// </summary>
        private enum CycleColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatus,
            Key,
            RsIndex,
            CounterName,
            SinglePattern,
            ColorPicker,
            IsFirmware,
            Value,
            MinValue,
            MaxValue,
            CycleBehavior,
            Description,
            MatchingName,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }

        /// <summary>
        /// Guard against re-entry: while SetSelectedItem is updating wrapper selection, any nested
        /// selection change it causes returns at once instead of recursing.
        /// </summary>
        private bool isSelectionChanging;

        #endregion Private Fields

        #region Public Constructors

        public TableCycleControlViewModel(ITableCycleViewModel tableBaseViewModel, TableItemCycleType indexType)
            : base(tableBaseViewModel)
        {
            // Must be set before the view exists, because ItemsFilter, CreateColumns and
            // UpdateColumnVisibility all branch on IndexType.
            IndexType = indexType;

            // Starts with ItemsFilter, the same predicate UpdateFilter assigns for
            // TableFilter.AllItems, until UpdateFilter swaps in another one.
            ListCollectionView = new ListCollectionView(InternalItems) { Filter = ItemsFilter };
            // Needs the ListCollectionView created on the previous line, since the custom sort is
            // applied to that view.
            UpdateCustomSortComparer();

            // Live sorting re-sorts a row whenever one of the listed properties changes, so edited
            // sort indices move rows without a manual Refresh.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                // Property paths are taken from DummyItem expressions; they cover the item's own
                // SortIndex plus the order, group and in-group sort indices of the current node's
                // single-pattern data.
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
            }

            // Live filtering re-runs the filter for rows whose listed properties change, so a row
            // leaves or enters the view as its flags change.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            // Exposed so the RS index column can bind its validation to
            // ParentViewModel.IndexDirectValidation.
            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;
            // Replays every existing table item as one Add event so that wrapper rows exist before
            // the columns are built and visibility is computed; UpdateColumnVisibility reads
            // InternalItems to decide whether single-pattern columns appear.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
            CreateColumns();

            // Runs after CreateColumns; called while ColumnsSource is still empty it does nothing.
            UpdateColumnVisibility();
            IsItemsInitialized = true;
        }

        #endregion Public Constructors

        /// <summary>
        /// Static and resolved through the factory on every access rather than cached.
        /// </summary>
        public static ICycleBehaviorTypeViewModel CycleBehaviorTypeViewModel => Factory.GetCycleBehaviorTypeViewModel();
        public Validator IndexDirectValidation { get; }
        public TableItemCycleType IndexType { get; }
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Builds a new list on each get: "#1" through "#99" (99 entries, since the loop stops
        /// below 100), then "#137" and "=^=", for 101 names in all. The first entry, "#1", is the
        /// default name given to new counters.
        /// </summary>
        public IEnumerable<string> PossibleCounterNames
        {
            get
            {
                var counterList = new List<string>();
                for (var i = 1; i < 100; i++)
                {
                    counterList.Add("#" + i);
                }

                counterList.Add("#137");
                counterList.Add("=^=");
                return counterList;
            }
        }

        /// <inheritdoc />
        protected override void SelectionChanged()
        {
            // Selection is not mirrored into the wrappers while the view is in the middle of
            // adding a new row.
            if (!ListCollectionView.IsAddingNew)
            {
                SetSelectedItem();
            }
        }

        /// <inheritdoc />
        protected override void RequestBringIntoView(TableItemCyclesWrapperViewModel itemToSelect)
        {
            // Changes the filter only when the target is hidden by the current filter and its type
            // equals IndexType. A Direct item in the cycle-switch view therefore never switches
            // the filter. For example, a hidden firmware item requested while FirmwareParameter is
            // active switches to CurrentPattern, and under Setup the new filter follows the item's
            // IsFirmware flag. Under AllItems the filter stays as it is.
            if (!ListCollectionView.Contains(itemToSelect) && itemToSelect.ItemViewModel.ItemType == IndexType)
            {
                switch (ActiveTableFilter)
                {
                    case TableFilter.FirmwareParameter:
                        ActiveTableFilter = TableFilter.CurrentPattern;
                        break;

                    case TableFilter.CurrentPattern:
                        ActiveTableFilter = TableFilter.FirmwareParameter;
                        break;

                    case TableFilter.Setup:
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.FirmwareParameter : TableFilter.CurrentPattern;
                        break;
                }
            }

            // The base call runs in every case, after any filter change, so the item is looked up
            // in the updated view.
            base.RequestBringIntoView(itemToSelect);
        }

        internal override void CreateColumns()
        {
            // The sequence of Add calls sets the order of ColumnsSource; the columns that
            // UpdateColumnVisibility looks up are all added unconditionally, so its First lookups
            // find a match.
            ColumnsSource.Add(CreateColumnSortIndexColumn(CycleColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(CycleColumns.IsShownSubItems));
            // The global-status column does not exist at all in the user template editor;
            // UpdateColumnVisibility never looks it up, so its absence is harmless there.
            if (!IsUserTemplateEditor)
            {
                ColumnsSource.Add(CreateColumnIsInGlobalStatus(CycleColumns.IsInGlobalStatus));
            }

            ColumnsSource.Add(CreateColumnKey(CycleColumns.Key));

            // The RS index column edits RSIndexEditable, may be left empty only when
            // IsNotUsedInSintralFunction is true, and validates through this view model's
            // IndexDirectValidation. It is visible only on main rows, enabled only when
            // IsUsedInSintralFunction is true, and sorts by the current node's RSIndexSortable.
            var rsIndexColumnPropertyWrapper = new TextColumnPropertyWrapper(CycleColumns.RsIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.RSIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction)) }
                },
                ColumnProperties =
                {
                    TranslationKey = "RSHeaderTables",
                    TranslationToolTipKey = "RSTooltipTables",
                    IsAvailableInHeaderContextMenu = false,
                    Width = new DataGridLength(55),
                    CanUserResize = false,
                    SortMemberPath = Property.NameOf<uint?>(() => DummyItem.CurrentNodeViewModel.RSIndexSortable)
                }
            };
            ColumnsSource.Add(rsIndexColumnPropertyWrapper);

            // The counter name combo lists PossibleCounterNames through ParentViewModel and is
            // shown only on main rows; UpdateColumnVisibility shows it only in the counter view,
            // whereas the RS index column shows only in the cycle-switch view.
            var counterNameColumn = new ComboBoxColumnPropertyWrapper(CycleColumns.CounterName)
            {
                Binding = Property.NameOf(() => DummyItem.CounterName),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.CycleCounterComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.PossibleCounterNames),
                CellProperties = { IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
                ColumnProperties =
                {
                    TranslationKey = "NumberSignHeaderTables",
                    TranslationToolTipKey = "NumberSignTooltipTables",
                    IsAvailableInHeaderContextMenu = false,
                    Width = new DataGridLength(55),
                    CanUserResize = false
                }
            };
            ColumnsSource.Add(counterNameColumn);

            ColumnsSource.Add(CreateColumnSinglePattern(CycleColumns.SinglePattern));

            ColumnsSource.Add(CreateColumnColorPicker(CycleColumns.ColorPicker));
            // The firmware flag column binds directly to the item's IsFirmware; the user template
            // editor hides it.
            ColumnsSource.Add(CreateColumnIsFirmware(CycleColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // The value column edits the current node's Value as whole numbers in steps of 1,
            // bounded by the SetupRanges cycle limits. It may be empty only on single-pattern
            // rows. Its default comes from the main node's Value and applies only in edit mode.
            // The tooltip key depends on whether this view shows cycle switches or counters.
            var valueColumnPropertyWrapper = new NumberColumnPropertyWrapper(CycleColumns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Value),
                DecimalPlaces = 0,
                StepSize = 1,
                MinValue = SetupRanges.Table_Cycle_Value_MinValue,
                MaxValue = SetupRanges.Table_Cycle_Value_MaxValue,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Value),
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
                ColumnProperties =
                {
                    TranslationKey = "RSValueHeaderTables",
                    TranslationToolTipKey = IndexType == TableItemCycleType.CycleSwitch ? "RSValueTooltipTables" : "CounterValueToolTipTables"
                },
                OnlyUseDefaultValueInEditMode = true,
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem))
            };

            ColumnsSource.Add(valueColumnPropertyWrapper);

            // With SelectedValuePath "Value", the combo writes the chosen entry's Value into
            // CycleBehavior rather than the entry itself; it is shown and enabled only on main
            // rows.
            var cycleBehaviorColumnPropertyWrapper = new ComboBoxColumnPropertyWrapper(CycleColumns.CycleBehavior)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.CycleBehavior),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.CycleBehaviorComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.CycleBehaviorTypeItems),
                SelectedValuePath = "Value",
                CellProperties =
                {
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "RSBehaviorHeaderTables",
                    TranslationToolTipKey = "RSBehaviorTooltipTables",
                    Width = new DataGridLength(StyleHelper.ColumnWidth128)
                }
            };
            ColumnsSource.Add(cycleBehaviorColumnPropertyWrapper);

            // Bounds for MinValue come per row from MinRangeMinimum and MinRangeMaximum, so the
            // allowed range can differ between rows; the cell may not be empty.
            var minValuePropertyWrapper = new NumberColumnPropertyWrapper(CycleColumns.MinValue)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.MinValue),
                MaxValueBindingPath = Property.NameOf(() => DummyItem.MinRangeMaximum),
                MinValueBindingPath = Property.NameOf(() => DummyItem.MinRangeMinimum),
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right, IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
                ColumnProperties =
                {
                    TranslationKey = "minHeaderTables", TranslationToolTipKey = "minTooltipTables"
                },
                CanBeNull = false
            };

            ColumnsSource.Add(minValuePropertyWrapper);

            // Same layout as the minimum column, with per-row bounds from MaxRangeMinimum and
            // MaxRangeMaximum.
            var maxValuewrapper = new NumberColumnPropertyWrapper(CycleColumns.MaxValue)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.MaxValue),
                MaxValueBindingPath = Property.NameOf(() => DummyItem.MaxRangeMaximum),
                MinValueBindingPath = Property.NameOf(() => DummyItem.MaxRangeMinimum),
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right, IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
                ColumnProperties =
                {
                    TranslationKey = "maxHeaderTables", TranslationToolTipKey = "maxTooltipTables"
                },
                CanBeNull = false
            };

            ColumnsSource.Add(maxValuewrapper);

            ColumnsSource.Add(CreateColumnDescription(CycleColumns.Description));

            ColumnsSource.Add(CreateColumnMatchingName(CycleColumns.MatchingName));

            ColumnsSource.Add(CreateColumnIsFromTemplate(CycleColumns.IsFromTemplate));

            ColumnsSource.Add(CreateColumnIsFavorite(CycleColumns.IsFavorite));

            ColumnsSource.Add(CreateColumnIsOverwritable(CycleColumns.IsOverwritable));

            // Counters get no setup column; this matches ItemsFilterSetup, which rejects every row
            // in the counter view.
            if (IndexType != TableItemCycleType.Counter)
            {
                ColumnsSource.Add(CreateColumnIsInSetup(CycleColumns.IsInSetup));
            }

            // Runs after all columns are added, so every column, including those built by the base
            // helpers, routes its pick action to PickItem.
            foreach (var column in ColumnsSource)
            {
                column.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Pasting onto a main row copies the item-level fields and the clipboard's main-node
        /// Description and Value into the wrapper's current node. Key, sort index and firmware flag
        /// are not copied.
        /// </summary>
        protected override void CopyItemToMainItem
        (ITableItemRefCycle clipboardItem, TableItemCyclesWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.RSIndex = clipboardItem.RSIndex;
            wrapperItem.ItemViewModel.CounterName = clipboardItem.CounterName;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.Value = clipboardItem.MainNode.Value;
            wrapperItem.ItemViewModel.CycleBehavior = clipboardItem.CycleBehavior;
            wrapperItem.ItemViewModel.MinValue = clipboardItem.MinValue;
            wrapperItem.ItemViewModel.MaxValue = clipboardItem.MaxValue;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Only Description and Value of the node whose SinglePatternKey matches are copied; First
        /// throws InvalidOperationException when the clipboard item has no node for that key.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefCycle clipboardItem, TableItemCyclesWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var node = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.Description = node.Description;
            wrapperItem.CurrentNodeViewModel.Value = node.Value;
        }

        /// <summary>
        /// The result does not depend on IndexType, so counter and cycle-switch tables share these
        /// clipboard formats. Any other wrapper type gets null.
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

        /// <inheritdoc />
        protected override IList<TableItemCyclesWrapperViewModel> GetItemsForSorting()
        {
            // Returns main rows only, split by firmware: firmware items when FirmwareParameter is
            // active, non-firmware items for every other filter. The cycle-switch view also
            // includes Direct items. For example, under CurrentPattern the counter view returns
            // non-firmware main counters. Any other IndexType gets an empty list.
            switch (IndexType)
            {
                case TableItemCycleType.Counter:
                    return ActiveTableFilter == TableFilter.FirmwareParameter
                        ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware && itm.ItemViewModel.ItemType == IndexType).ToList()
                        : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware && itm.ItemViewModel.ItemType == IndexType).ToList();

                case TableItemCycleType.CycleSwitch:
                    return ActiveTableFilter == TableFilter.FirmwareParameter
                        ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware && (itm.ItemViewModel.ItemType == TableItemCycleType.Direct || itm.ItemViewModel.ItemType == IndexType)).ToList()
                        : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware && (itm.ItemViewModel.ItemType == TableItemCycleType.Direct || itm.ItemViewModel.ItemType == IndexType)).ToList();
            }

            return Enumerable.Empty<TableItemCyclesWrapperViewModel>().ToList();
        }

        /// <inheritdoc />
        protected override void OnAddItemCommandExecute()
        {
            // A new item takes this view's type and starts as a favorite; counters also get the
            // first possible name, "#1".
            var newItem = TableBaseViewModel.CreateItem();
            newItem.ItemType = IndexType;
            newItem.IsFavorite = true;

            if (newItem.ItemType == TableItemCycleType.Counter)
            {
                newItem.CounterName = PossibleCounterNames.First();
            }

            // AddItem may return null, in which case nothing is selected. Otherwise the matching
            // wrapper is found by Equals on its item view model and scrolled into view.
            var newItemViewModel = TableBaseViewModel.AddItem(newItem);
            if (newItemViewModel != null)
            {
                var itemToSelect = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                if (itemToSelect != null)
                {
                    SelectAndScrollToItem(itemToSelect);
                }
            }
        }

        /// <inheritdoc />
        protected override TableItemCyclesWrapperViewModel OnItemAdded(ITableItemCycleViewModel newItem, ITableItemNodeCycleViewModel currentNode)
        {
            // A wrapper built for the main node uses the two-argument constructor; any other node
            // produces a single-pattern row bound to that node.
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemCyclesWrapperViewModel(this, newItem);
            }

            return new TableItemCyclesWrapperViewModel(this, newItem, currentNode);
        }

        /// <inheritdoc />
        protected override void OnResetSortCommandExecute()
        {
            // The custom sort is applied to the view again before the base reset runs.
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
            base.OnResetSortCommandExecute();
        }

        /// <inheritdoc />
        protected override void SetParentToItem(TableItemCyclesWrapperViewModel newWrapper)
        {
            // Reattaches a wrapper to this view model, for example one not created by OnItemAdded.
            newWrapper.SetParent(this);
        }

        protected override void UpdateColumnVisibility()
        {
            // Skipped while no columns exist, such as when the base class calls this before
            // CreateColumns. After that, each First finds its column, because CreateColumns always
            // adds these eight.
            if (ColumnsSource.Any())
            {
                var rs = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.RsIndex);
                var counter = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.CounterName);
                var isFirmware = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.IsFirmware);
                var single = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.SinglePattern);
                var subItem = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.IsShownSubItems);
                var sort = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.SortIndex);
                var template = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.IsFromTemplate);
                var matching = ColumnsSource.First(itm => (CycleColumns)itm.ColumnIdentification == CycleColumns.MatchingName);
                // Matching names are hidden only in the firmware view.
                matching.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.FirmwareParameter;
                // RS index and counter name exclude each other: counters show their name, cycle
                // switches show their RS index.
                if (IndexType == TableItemCycleType.Counter)
                {
                    rs.ColumnProperties.IsVisible = false;
                    counter.ColumnProperties.IsVisible = true;
                }
                else
                {
                    rs.ColumnProperties.IsVisible = true;
                    counter.ColumnProperties.IsVisible = false;
                }

                // The sort index column is hidden in the Setup filter.
                sort.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;
                // In the user template editor, the firmware flag is hidden and the template column
                // shows only under FirmwareParameter; elsewhere the firmware flag shows and the
                // template column is hidden.
                if (IsUserTemplateEditor)
                {
                    isFirmware.ColumnProperties.IsVisible = false;
                    template.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.FirmwareParameter;
                }
                else
                {
                    isFirmware.ColumnProperties.IsVisible = true;
                    template.ColumnProperties.IsVisible = false;
                }

                // Scans all InternalItems, not only the filtered view, so the single-pattern and
                // sub-item columns appear as soon as any wrapper is a single-pattern row.
                single.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                single.ColumnProperties.Width = new DataGridLength(StyleHelper.ColumnWidth125);
                subItem.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            }
        }

        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        protected override void RestoreSelectedIndex(int moveTo)
        {
            // Can be reached before the view exists, so a null view is ignored.
            if (ListCollectionView == null)
            {
                return;
            }

            // Refresh first so that moveTo is applied to the current filtered and sorted order.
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
            // Falls back to 0 only when the view is null; when the view has no current item, the
            // result comes from IndexOf.
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Setup filter: only rows with IsSubItemVisible pass. In the counter view nothing passes;
        /// in the cycle-switch view Direct and Counter items are dropped. A remaining row passes if
        /// it is used, in setup, or used in a Sintral function.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            if (o is TableItemCyclesWrapperViewModel itm && itm.IsSubItemVisible)
            {
                switch (IndexType)
                {
                    case TableItemCycleType.CycleSwitch:
                        if (itm.ItemViewModel.ItemType == TableItemCycleType.Direct || itm.ItemViewModel.ItemType == TableItemCycleType.Counter)
                        {
                            return false;
                        }

                        break;

                    case TableItemCycleType.Counter:
                        return false;
                }

                return itm.ItemViewModel.IsUsed
                       || itm.ItemViewModel.IsInSetup
                       || itm.ItemViewModel.IsUsedInSintralFunction;
            }

            return false;
        }

        /// <summary>
        /// AllItems predicate: the cycle-switch view accepts CycleSwitch and Direct items, the
        /// counter view only Counter items. Any other IndexType leaves itmValid false and rejects
        /// everything before the base filter is asked.
        /// </summary>
        private bool ItemsFilter(object o)
        {
            if (!(o is TableItemCyclesWrapperViewModel itm))
            {
                return false;
            }

            var itmValid = false;
            switch (IndexType)
            {
                case TableItemCycleType.CycleSwitch:
                    itmValid = itm.ItemViewModel.ItemType == IndexType || itm.ItemViewModel.ItemType == TableItemCycleType.Direct;
                    break;

                case TableItemCycleType.Counter:
                    itmValid = itm.ItemViewModel.ItemType == IndexType;
                    break;
            }

            return itmValid && BaseUsedItemFilter(o);
        }

        /// <summary>
        /// Same type check as ItemsFilter, combined with BaseOwnItemFilter for the CurrentPattern
        /// filter.
        /// </summary>
        private bool ItemsFilterOwn(object o)
        {
            if (!(o is TableItemCyclesWrapperViewModel itm))
            {
                return false;
            }

            var itmValid = false;
            switch (IndexType)
            {
                case TableItemCycleType.CycleSwitch:
                    itmValid = itm.ItemViewModel.ItemType == IndexType || itm.ItemViewModel.ItemType == TableItemCycleType.Direct;
                    break;

                case TableItemCycleType.Counter:
                    itmValid = itm.ItemViewModel.ItemType == IndexType;
                    break;
            }

            return itmValid && BaseOwnItemFilter(o);
        }

        /// <summary>
        /// Same type check as ItemsFilter, combined with BaseFirmwareItemFilter for the
        /// FirmwareParameter filter.
        /// </summary>
        private bool ItemsFilterFirmware(object o)
        {
            if (!(o is TableItemCyclesWrapperViewModel itm))
            {
                return false;
            }

            var itmValid = false;
            switch (IndexType)
            {
                case TableItemCycleType.CycleSwitch:
                    itmValid = itm.ItemViewModel.ItemType == IndexType || itm.ItemViewModel.ItemType == TableItemCycleType.Direct;
                    break;

                case TableItemCycleType.Counter:
                    itmValid = itm.ItemViewModel.ItemType == IndexType;
                    break;
            }

            return itmValid && BaseFirmwareItemFilter(o);
        }

        private void UpdateFilter()
        {
            // Assigning Filter makes the view re-evaluate every row; a filter value not listed
            // here keeps the predicate already set.
            switch (ActiveTableFilter)
            {
                case TableFilter.AllItems:
                    ListCollectionView.Filter = ItemsFilter;
                    break;

                case TableFilter.CurrentPattern:
                    ListCollectionView.Filter = ItemsFilterOwn;
                    break;

                case TableFilter.FirmwareParameter:
                    ListCollectionView.Filter = ItemsFilterFirmware;
                    break;

                case TableFilter.Setup:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;
            }
        }

        private void SetSelectedItem()
        {
            // Template editors skip selection mirroring entirely.
            if (IsTemplateEditor)
            {
                return;
            }

            if (isSelectionChanging)
            {
                return;
            }

            isSelectionChanging = true;
            // Any modifier state other than Control alone counts as a plain click; for example,
            // Ctrl+Shift also clears the sibling table.
            var totalUnselect = Keyboard.Modifiers != ModifierKeys.Control;
            // Rows selected as whole rows and rows that own any selected cell are merged, and
            // Distinct removes a row counted both ways.
            var selectedItems = SelectedDataGridItems.OfType<TableItemCyclesWrapperViewModel>().ToList();
            var selectedCells = SelectedDataGridCells.GroupBy(cell => cell.Item).Select(group => group.Key).OfType<TableItemCyclesWrapperViewModel>().ToList();
            selectedItems.AddRange(selectedCells);
            selectedItems = selectedItems.Distinct().ToList();

            // Every wrapper outside the merged selection is unselected, including wrappers the
            // current filter hides.
            foreach (var itm in InternalItems)
            {
                if (!selectedItems.Contains(itm))
                {
                    itm.UnSelect();
                }
            }

            if (selectedItems.Any())
            {
                foreach (var itm in selectedItems)
                {
                    // Marks the selection without triggering a further update, which, together
                    // with the guard flag, keeps this from looping.
                    itm?.SetIsSelectedWithoutUpdate();
                }

                // After a plain click in the setup editor, the other table is cleared: the
                // cycle-switch view clears the counter table, and any other view clears the cycle
                // table. Its wrappers are unselected and its selected cells removed.
                if (totalUnselect)
                {
                    if (ApplicationService.ToolWindowManagerService?.ToolWindowSetupEditorViewModel.ContentViewModel is SetupEditor.SetupEditorViewModel setupEditorVm)
                    {
                        if (IndexType == TableItemCycleType.CycleSwitch)
                        {
                            setupEditorVm.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.InternalItems.ForEach(x => x.UnSelect());
                            setupEditorVm.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.SelectedDataGridCells.Clear();
                        }
                        else
                        {
                            setupEditorVm.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.InternalItems.ForEach(x => x.UnSelect());
                            setupEditorVm.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.SelectedDataGridCells.Clear();
                        }
                    }
                }
            }

            // Cleared only at the end, so nested calls made during the update above return early.
            isSelectionChanging = false;
        }
    }
}
