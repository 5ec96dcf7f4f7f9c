/*
 * Presents table items of type ITableItemRefYci in two grids that share one wrapper list,
 * InternalItems: a normal grid showing Index items and a special grid showing Direct items, each a
 * filtered, live-sorted ListCollectionView. The constructor builds the wrappers from the base
 * table view model, creates the columns, preselects the first Direct item, creates both views and
 * then derives SpecialColumnsSource from ColumnsSource, so its steps must keep that order.
 * SetSelectedItem merges row and cell selection from the grids and feeds the detail view, which is
 * enabled only when exactly one item is selected. Copy/paste, add, remove, sort and filter
 * behaviour is supplied by overriding hooks of the generic base table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.DataModel;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Yci.DetailView;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci
{
    /// <summary>
    /// Ties this view model to a help topic identifier.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Yci_Table__e00a4cc5_71e3_47e5_aa94_acc66bdef188)]
    public sealed class TableYciControlViewModel : TableBaseControlViewModel<ITableRefYci, ITableItemRefYci, ITableItemYciViewModel, ITableItemRefNodeYci, ITableItemNodeYciViewModel, TableItemYciWrapperViewModel>
    {
        #region Fields

        // ReSharper disable InconsistentNaming
        private enum YciColumns
        {
            /// <summary>
            /// Column identifiers; every wrapper is created with one of these and its
            /// ColumnIdentification is cast back to YciColumns when looking a column up, so this
            /// order need not match the display order (CreateColumns adds YciIndex after Key).
            /// </summary>
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatus,
            YciIndex,
            Key,
            SinglePattern,
            ColorPicker,
            Description,
            MatchingName,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFirmware,
            IsFromTemplate

        }
        // ReSharper restore InconsistentNaming

        private bool isSelectionChanging;

        /// <summary>
        /// Only special columns for Special items, because this is a different DataGrid
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> SpecialColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

        /// <summary>
        /// Only normal columns for sub items, because this is a different DataGrid
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> SubColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

        #endregion
        #region Constructor

        /// <summary>
        /// The order of steps matters: the detail view must exist before SetSelectedItem, the items
        /// must exist before column visibility is computed, and both views must exist before the
        /// sort comparer and live properties are set on them.
        /// </summary>
        public TableYciControlViewModel(ITableYciViewModel tableBaseViewModel) : base(tableBaseViewModel)
        {
            if (false /* other version: PatternProjectDataViewModel.ProjectKind is PatternProjectKind.ProjectWithMachine or PatternProjectKind.StandAloneMachine */)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineChanged; 
            }

            // Created before SetSelectedItem below, which calls UpdateDataSource and sets
            // IsEnabled on it.
            DetailViewViewModel = new YciDetailViewControlViewModel(this, null);

            // Passes every existing item through the same change handler used for later additions,
            // so InternalItems holds wrappers before the lookups below.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

            CreateColumns();

            // Must follow CreateColumns, because UpdateColumnVisibility does nothing to these
            // columns while ColumnsSource is empty.
            UpdateColumnVisibility();

            // Preselects the first Direct item, if there is one; with no Direct item, nothing is
            // preselected here.
            TableItemYciWrapperViewModel selectedItemWrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.ItemType == TableItemYciType.Direct);
            if (selectedItemWrapper != null)
            {
                selectedItemWrapper.IsSelectedInternal = true;
            }

            SetSelectedItem();

            // Create the ListCollectionView.
            ListCollectionView yciCollectionView = new ListCollectionView(InternalItems)
            {
                Filter = ItemsFilter
            };

            // The normal grid's view shows only Index items (see ItemsFilter) and shares
            // InternalItems with the special view.
            ListCollectionView = yciCollectionView;

            // Create the ListCollectionView.
            ListCollectionView specialItemsView = new ListCollectionView(InternalItems)
            {
                Filter = SpecialItemsFilter
            };

            // The special grid's view shows only Direct items (see SpecialItemsFilter), over the
            // same InternalItems.
            SpecialItemsView = specialItemsView;


            // Must run after both views are assigned, because it passes ListCollectionView and
            // SpecialItemsView to SetCustomSort; earlier, both would still be null.
            UpdateCustomSortComparer();

            if (ListCollectionView.CanChangeLiveSorting)
            {
                // Live sorting re-sorts an item as soon as one of these properties changes, such
                // as an edited SortIndex or the sort index of its order or group; the paths come
                // from Property.NameOf on DummyItem, so they follow renames.
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // Live filtering re-runs the filter when the listed properties change, so an item
                // moves in or out of the view without a manual refresh.
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            // Starts with no current item, so GetSelectedIndex yields IndexOf(null), which is -1,
            // until the user picks a row.
            ListCollectionView.MoveCurrentTo(null);

            if (SpecialItemsView.CanChangeLiveSorting)
            {
                SpecialItemsView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                SpecialItemsView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                SpecialItemsView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                SpecialItemsView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                SpecialItemsView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                SpecialItemsView.IsLiveSorting = true;
            }

            if (SpecialItemsView.CanChangeLiveFiltering)
            {
                AddTestFilterLiveFilterProperties(SpecialItemsView);
                SpecialItemsView.IsLiveFiltering = true;
            }

            SpecialItemsView.MoveCurrentTo(null);

            // Builds the special grid's columns from clones of the normal ones, leaving out
            // MatchingName; the YciIndex clone gets different translation keys and cannot be
            // edited, and its enabled binding is removed.
            foreach (ColumnPropertyWrapper column in ColumnsSource)
            {
                ColumnPropertyWrapper newWrapper = column.PhxClone();
                if ((YciColumns)newWrapper.ColumnIdentification == YciColumns.YciIndex)
                {
                    newWrapper.ColumnProperties.TranslationKey = "Tables_YC_Column_MainIndex";
                    newWrapper.ColumnProperties.TranslationToolTipKey = "Tables_YC_Column_MainIndex_ToolTip";
                    newWrapper.CellProperties.CanUserEdit = false;
                    newWrapper.CellProperties.IsEnabledBinding = null;
                }

                if ((YciColumns)newWrapper.ColumnIdentification != YciColumns.MatchingName)
                {
                    SpecialColumnsSource.Add(newWrapper);
                }
            }

            // Set last, once the views, the columns and the selection are all in place.
            IsItemsInitialized = true;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Detail view that SetSelectedItem fills with the single selected wrapper, or clears.
        /// </summary>
        public YciDetailViewControlViewModel DetailViewViewModel { get; }

        /// <summary>
        /// Gets the ListCollectionView.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Gets the list collection view for the special items.
        /// </summary>
        public ListCollectionView SpecialItemsView { get; }

        public bool IsStandAlone => false /* other version: PatternProjectDataViewModel.ProjectKind is PatternProjectKind.DataAddOnForFirmwareStandAloneMachine
                                                            or PatternProjectKind.StandAloneDesigner
                                                            or PatternProjectKind.Firmware
                                                            or PatternProjectKind.TeachIn */;

        /// <summary>
        /// Grid controls assigned from outside; in this class they are only used to clear sort
        /// arrows on reset, and both may be null.
        /// </summary>
        public TableDataGridBase TableSpecialItems { get; set; }
        public TableDataGridBase TableNormalItems { get; set; }

        #endregion

        public override void Cleanup()
        {
            if (false /* other version: PatternProjectDataViewModel.ProjectKind is PatternProjectKind.ProjectWithMachine or PatternProjectKind.StandAloneMachine */)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineChanged;
            }

            base.Cleanup();
        }

        #region Protected Methods

        /// <summary>
        /// Puts the same comparer on both views so that the two grids sort by the same rules.
        /// </summary>
        protected override void UpdateCustomSortComparer()
        {
            SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
            SetCustomSort(SpecialItemsView, CustomSort, CurrentDataGrid);
        }

        /// <summary>
        /// Index of the current item in the normal view; 0 only while the view has not been created
        /// yet, and -1 when there is no current item.
        /// </summary>
        protected override int GetSelectedIndex() => ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;

        protected override void RestoreSelectedIndex(int moveTo)
        {
        }

        protected override void UpdateListCollectionFilter()
        {
        }

        /// <summary>
        /// Sets the comparer again before the base reset, then clears the header sort arrows on
        /// both grids, because a grid would otherwise keep showing the old direction.
        /// </summary>
        protected override void OnResetSortCommandExecute()
        {
            UpdateCustomSortComparer();

            base.OnResetSortCommandExecute();

            TableNormalItems?.Columns.ForEach(itm => itm.SortDirection = null);
            TableSpecialItems?.Columns.ForEach(itm => itm.SortDirection = null);
        }

        #region Column creation

        /// <summary>
        /// The order of the Add calls is the order of ColumnsSource, which SpecialColumnsSource
        /// copies in the constructor.
        /// </summary>
        internal override void CreateColumns()
        {
            // ReSharper disable WrongIndentSize

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnSortIndexColumn(YciColumns.SortIndex));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnIsShownSubItems(YciColumns.IsShownSubItems));

            ColumnsSource.Add(CreateColumnIsInGlobalStatus(YciColumns.IsInGlobalStatus));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnKey(YciColumns.Key));

            // Whole-number index limited to 1..20 in steps of 1; the cell may be null when the
            // item is not used in a Sintral function and is editable only when it is used in one,
            // and sorting goes through YciIndexSortable instead of the bound value.
            var columnGlobalIndex = new NumberColumnPropertyWrapper(YciColumns.YciIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.YciIndex),
                DecimalPlaces = 0,
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                MaxValue = 20,
                MinValue = 1,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBinding = new Binding
                    {
                        Path = new PropertyPath(Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction))
                    }
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "Tables_YCI_Column_MainIndex",
                    TranslationToolTipKey = "Tables_YCI_Column_MainIndex_ToolTip",
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.YciIndexSortable)
                }
            };

            ColumnsSource.Add(columnGlobalIndex);
            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnSinglePattern(YciColumns.SinglePattern));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnColorPicker(YciColumns.ColorPicker));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnIsFirmware(YciColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnDescription(YciColumns.Description));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnMatchingName(YciColumns.MatchingName));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnIsFavorite(YciColumns.IsFavorite));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnIsOverwritable(YciColumns.IsOverwritable));

            ColumnsSource.Add((ColumnPropertyWrapper)CreateColumnIsInSetup(YciColumns.IsInSetup));
            // ReSharper restore WrongIndentSize

            foreach (ColumnPropertyWrapper wrapper in ColumnsSource)
            {
                // Runs after every column has been added, so each column, including YciIndex, gets
                // the pick handler.
                wrapper.CellProperties.HandlePickAction = PickItem;
            }
        }
        #endregion

        #region Copy and Paste

        /// <summary>
        /// The index is copied only when both items are Index items, so pasting onto a Direct item,
        /// or from one, keeps the target's index. Values are matched by YarnCarrierNumber: for
        /// clipboard carriers 1 and 3 and target carriers 1 and 2, carrier 1 is overwritten, 3 is
        /// created through CreateValue and then filled, and 2 is left unchanged.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefYci clipboardItem, TableItemYciWrapperViewModel wrapperItem)
        {
            if (clipboardItem.ItemType == wrapperItem.ItemViewModel.ItemType && wrapperItem.ItemViewModel.ItemType == TableItemYciType.Index)
            {
                wrapperItem.ItemViewModel.YciIndex = clipboardItem.YciIndex;
            }

            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();

            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            foreach (IYciYarnCarrierValue yciYarnCarrierValue in clipboardItem.MainNode.Values)
            {
                IYciYarnCarrierValue newValue = wrapperItem.CurrentNodeViewModel.Values.FirstOrDefault(itm => itm.YarnCarrierNumber == yciYarnCarrierValue.YarnCarrierNumber);

                if (newValue != null)
                {
                    yciYarnCarrierValue.CopyTo(newValue);
                }
                else
                {
                    newValue = wrapperItem.CurrentNodeViewModel.NodeItem.CreateValue(yciYarnCarrierValue.YarnCarrierNumber);
                    yciYarnCarrierValue.CopyTo(newValue);
                }
            }

            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// First throws if the clipboard item has no node for singlePatternKey. Unlike the
        /// main-item copy, a carrier that the target node lacks is skipped here, not created.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefYci clipboardItem, TableItemYciWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var clipboardNode = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.Description = clipboardNode.Description;
            foreach (IYciYarnCarrierValue yciYarnCarrierValue in clipboardNode.Values)
            {
                IYciYarnCarrierValue newValue = wrapperItem.CurrentNodeViewModel.Values.FirstOrDefault(itm => itm.YarnCarrierNumber == yciYarnCarrierValue.YarnCarrierNumber);

                if (newValue != null)
                {
                    yciYarnCarrierValue.CopyTo(newValue);
                }
            }
        }

        /// <summary>
        /// Uses separate clipboard formats for main items and single-pattern items; any other
        /// wrapper type gets null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableYciIndex";
                case WrapperType.SinglePatternItem:
                    return "TableYciIndexRegionNode";
                default:
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Only wrappers whose sub-item row is visible take part in sorting.
        /// </summary>
        protected override IList<TableItemYciWrapperViewModel> GetItemsForSorting() => InternalItems.Where(itm => itm.IsSubItemVisible).ToList();

        /// <summary>
        /// New items are always Index items marked as favourite; they are selected and scrolled to
        /// only when AddItem returns a view model and a wrapper for it already exists in
        /// InternalItems.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            ITableItemRefYci newItem = TableBaseViewModel.CreateItem();
            newItem.ItemType = TableItemYciType.Index;
            newItem.IsFavorite = true;

            ITableItemYciViewModel newItemViewModel = TableBaseViewModel.AddItem(newItem);

            if (newItemViewModel != null)
            {
                TableItemYciWrapperViewModel newItemWrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                if (newItemWrapper != null)
                {
                    SelectAndScrollToItem(newItemWrapper);
                }
            }
        }

        /// <summary>
        /// A wrapper for the item's main node is built without a node argument; any other node is
        /// passed in, making the wrapper a single-pattern wrapper.
        /// </summary>
        protected override TableItemYciWrapperViewModel OnItemAdded(ITableItemYciViewModel newItem, ITableItemNodeYciViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemYciWrapperViewModel(this, newItem);
            }

            return new TableItemYciWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, any single-pattern item is enough on its own;
        /// a main item qualifies only when it is unreferenced, not used in a Sintral function, and
        /// is a Direct or an Index item. The command is enabled when at least one selected item
        /// qualifies, so an empty selection disables it.
        /// </summary>
        protected override bool OnRemoveItemCommandCanExecute(System.Collections.IList items) => items
                                                                                                .OfType<TableItemYciWrapperViewModel>()
                                                                                                .Any(itm => !itm.ItemViewModel.IsReferenced
                                                                                                            && !itm.ItemViewModel.IsUsedInSintralFunction
                                                                                                            && itm.IsMainItem
                                                                                                            && itm.ItemViewModel.ItemType is TableItemYciType.Direct or TableItemYciType.Index
                                                                                                            || itm.IsSinglePatternItem);

        /// <summary>
        /// Selection is not synced while the normal view is adding a new item.
        /// </summary>
        protected override void SelectionChanged()
        {
            if (!ListCollectionView.IsAddingNew)
            {
                SetSelectedItem();
            }
        }

        protected override void SetParentToItem(TableItemYciWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// The sort-index column is hidden under the Types filter, and the single-pattern and
        /// show-sub-items columns are shown only when at least one single-pattern item exists.
        /// </summary>
        protected override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                ColumnPropertyWrapper columnSinglePattern = ColumnsSource.First(itm => (YciColumns)itm.ColumnIdentification == YciColumns.SinglePattern);
                ColumnPropertyWrapper columnShowSubItems = ColumnsSource.First(itm => (YciColumns)itm.ColumnIdentification == YciColumns.IsShownSubItems);
                ColumnPropertyWrapper columnSortIndex = ColumnsSource.First(itm => (YciColumns)itm.ColumnIdentification == YciColumns.SortIndex);

                columnSortIndex.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Types;

                columnSinglePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                columnShowSubItems.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            }

            base.UpdateColumnVisibility();
        }

        /// <summary>
        /// Outside the user template editor every wrapper passes; inside it, only items that are
        /// not firmware and come from a template pass. Objects that are not wrappers never pass.
        /// </summary>
        protected override bool BaseOwnItemFilter(object o)
        {
            if (o is not TableItemYciWrapperViewModel item)
            {
                return false;
            }

            return !IsUserTemplateEditor || !item.ItemViewModel.IsFirmware && item.ItemViewModel.IsFromTemplate;
        }

        #region Filter

        /// <summary>
        /// Filter for the normal grid: only Index items that also pass BaseOwnItemFilter.
        /// </summary>
        private bool ItemsFilter(object o)
        {
            // ReSharper disable once ConvertToLocalFunction
            if (o is TableItemYciWrapperViewModel item)
            {
                return item.ItemViewModel.ItemType == TableItemYciType.Index && BaseOwnItemFilter(item);

            }

            return false;
        }

        #endregion
        #endregion

        #region Event Handling

        private void OnMachineChanged(object sender, EventArgs e)
        {
            UpdateColumnVisibility();
            DetailViewViewModel.UpdateColumnVisibility();
        }

        private void SetSelectedItem()
        {
            // Re-entry guard: any nested call made while the selection is being updated returns at
            // once.
            if (!isSelectionChanging)
            {
                isSelectionChanging = true;

                // Combines full-row selection with the rows of selected cells and removes
                // duplicates, so a row picked both ways counts once; for example, row A plus two
                // cells of row B gives two items.
                List<TableItemYciWrapperViewModel> itemList = SelectedDataGridItems.OfType<TableItemYciWrapperViewModel>().ToList();

                var items = SelectedDataGridCells.GroupBy(cell => cell.Item).Select(group => group.Key).OfType<TableItemYciWrapperViewModel>().ToList();
                itemList.AddRange(items);
                itemList = itemList.Distinct().ToList();

                // Wrappers outside the merged selection are unselected, including wrappers hidden
                // by either view's filter.
                foreach (TableItemYciWrapperViewModel wrapper in InternalItems)
                {
                    if (!itemList.Contains(wrapper))
                    {
                        wrapper.UnSelect();
                    }
                }

                if (itemList.Any())
                {
                    foreach (TableItemYciWrapperViewModel item in itemList)
                    {
                        item?.SetIsSelectedWithoutUpdate();
                    }

                    // The detail view shows and edits data only for exactly one item; several
                    // items or none clear and disable it.
                    if (itemList.Count == 1)
                    {
                        DetailViewViewModel.UpdateDataSource(itemList.First());
                        DetailViewViewModel.IsEnabled = true;
                    }
                    else
                    {
                        DetailViewViewModel.UpdateDataSource(null);
                        DetailViewViewModel.IsEnabled = false;
                    }
                }
                else
                {
                    DetailViewViewModel.UpdateDataSource(null);
                    DetailViewViewModel.IsEnabled = false;

                }

                isSelectionChanging = false;
            }
        }

        /// <summary>
        /// Filter for the special grid: only Direct items that also pass BaseOwnItemFilter.
        /// </summary>
        private bool SpecialItemsFilter(object o)
        {
            // ReSharper disable once ConvertToLocalFunction
            if (o is TableItemYciWrapperViewModel item)
            {
                return item.ItemViewModel.ItemType == TableItemYciType.Direct && BaseOwnItemFilter(item);

            }

            return false;
        }
        #endregion
    }
}
