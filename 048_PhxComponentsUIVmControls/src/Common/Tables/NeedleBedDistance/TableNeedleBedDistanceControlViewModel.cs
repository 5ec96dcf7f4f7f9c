/*
 * Presents a needle bed distance table as an editable WPF data grid. Each table item view model is
 * wrapped, and the wrappers in InternalItems are exposed through a ListCollectionView that
 * re-sorts live on SortIndex and re-filters live on IsUsed. The constructor must run in order:
 * wrappers are seeded first, columns are defined next, and the view is built last over the filled
 * InternalItems. Adding a row goes through the table view model and then selects the new wrapper.
 * Drag-drop and sort-index edits renumber every SortIndex from 1 upward inside one
 * TransactionUnit.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.NeedleBedDistance
{
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition.Base;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.BasicControls.Helpers.DragDrop;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Resources;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public sealed class TableNeedleBedDistanceControlViewModel : TableBaseControlViewModel<ITableRefNeedleBedDistance, ITableItemRefNeedleBedDistance, ITableItemNeedleBedDistanceViewModel, TableItemNeedleBedDistanceWrapperViewModel>
    {
        public TableNeedleBedDistanceControlViewModel(ITableNeedleBedDistanceViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            // Passes every item already in the table to the base collection-changed handler as a
            // single Add change, so InternalItems holds wrappers before the ListCollectionView is
            // created over it below.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)TableBaseViewModel.Items));
            this.CreateColumns();

            // ListCollectionView for sorting and filtering
            this.ListCollectionView = new ListCollectionView(InternalItems);
            // With live sorting on, a changed SortIndex on an item moves its row without an
            // explicit Refresh; the check skips this when the view cannot support it.
            if (this.ListCollectionView.CanChangeLiveSorting)
            {
                this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => this.DummyItem.ItemViewModel.SortIndex));
                this.ListCollectionView.IsLiveSorting = true;
            }

            // Live filtering re-evaluates a row against the view's filter whenever IsUsed changes;
            // no filter predicate is set here.
            if (this.ListCollectionView.CanChangeLiveFiltering)
            {
                this.ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => this.DummyItem.ItemViewModel.IsUsed));
                this.ListCollectionView.IsLiveFiltering = true;
            }
        }

        /// <summary>
        /// View over InternalItems; it is handed to SetCustomSort when sorting is reset and
        /// refreshed after an item is added.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        internal override void CreateColumns()
        {
            this.ColumnsSource.Add(this.CreateColumnSortIndexColumn(NeedleBedDistanceColumns.SortIndex));
            // The global status checkbox column is left out in the user template editor, so that
            // grid has one column fewer.
            if (!this.IsUserTemplateEditor)
            {
                this.ColumnsSource.Add(this.CreateColumnIsInGlobalStatus(NeedleBedDistanceColumns.IsInGlobalStatus));
            }

            this.ColumnsSource.Add(this.CreateColumnKey(NeedleBedDistanceColumns.Key));
            this.ColumnsSource.Add(this.CreateColumnColorPicker(NeedleBedDistanceColumns.ColorPicker));

            // The three distance columns share the same numeric rules: values from 0 to 10 with
            // two decimals and a 0.01 step, null not allowed, and cells editable only while the
            // item's IsEnabled is true.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(NeedleBedDistanceColumns.DistanceComplete)
                {
                    Binding = Property.NameOf<double>(() => this.DummyItem.ItemViewModel.DistanceComplete),
                    DecimalPlaces = 2,
                    MaxValue = 10,
                    MinValue = 0,
                    StepSize = 0.01,
                    StringFormat = "0.00",
                    CanBeNull = false,
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        IsEnabledBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsEnabled)
                    },

                    ColumnProperties = { TranslationKey = "DistanceCompleteHeaderTables", TranslationToolTipKey = "DistanceCompleteTooltipTables", CanUserPasteContentOnAllColumns = true }
                });

            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(NeedleBedDistanceColumns.DistanceFront)
                {
                    Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.DistanceFront),
                    DecimalPlaces = 2,
                    MaxValue = 10,
                    MinValue = 0,
                    StepSize = 0.01,
                    StringFormat = "0.00",
                    CanBeNull = false,
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        IsEnabledBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsEnabled)
                    },

                    ColumnProperties = { TranslationKey = "DistanceFrontHeaderTables", TranslationToolTipKey = "DistanceFrontTooltipTables", CanUserPasteContentOnAllColumns = true }
                });

            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(NeedleBedDistanceColumns.DistanceRear)
                {
                    Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.DistanceRear),
                    DecimalPlaces = 2,
                    MaxValue = 10,
                    MinValue = 0,
                    StepSize = 0.01,
                    StringFormat = "0.00",
                    CanBeNull = false,
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        IsEnabledBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsEnabled)
                    },

                    ColumnProperties = { TranslationKey = "DistanceRearHeaderTables", TranslationToolTipKey = "DistanceRearTooltipTables", CanUserPasteContentOnAllColumns = true }
                });

            this.ColumnsSource.Add(this.CreateColumnDescription(NeedleBedDistanceColumns.Description));
        }

        /// <summary>
        /// Copies only the description, colour and the three distances; the target row keeps its
        /// own Key and SortIndex, so pasting never rekeys or reorders rows.
        /// </summary>
        protected override void CopyDataItemToItem(ITableItemRefNeedleBedDistance clipboardItem, TableItemNeedleBedDistanceWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.Description = clipboardItem.Description;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
            wrapperItem.ItemViewModel.DistanceFront = clipboardItem.DistanceFront;
            wrapperItem.ItemViewModel.DistanceComplete = clipboardItem.DistanceComplete;
            wrapperItem.ItemViewModel.DistanceRear = clipboardItem.DistanceRear;
        }

        /// <summary>
        /// Name of the clipboard format used for this table's copy and paste data.
        /// </summary>
        protected override string GetCopyPasteFormat()
        {
            return "TableNeedleBedDistanceIndex";
        }

        /// <summary>
        /// Returns a snapshot of all wrappers, not just the filtered view, so callers can reorder
        /// the list without changing InternalItems.
        /// </summary>
        protected override IList<TableItemNeedleBedDistanceWrapperViewModel> GetItemsForSorting()
        {
            return this.InternalItems.ToList();
        }

        protected override TableItemNeedleBedDistanceWrapperViewModel OnItemAdded(ITableItemNeedleBedDistanceViewModel newItem)
        {
            // Each new item view model gets a wrapper that refers back to this control view model.
            return new TableItemNeedleBedDistanceWrapperViewModel(this, newItem);
        }

        protected override void SetParentToItem(TableItemNeedleBedDistanceWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        protected override void OnAddItemCommandExecute()
        {
            // The new item is created and added by the table view model; the wrapper is then
            // looked up by matching ItemViewModel, and if AddItem returns null or no wrapper
            // matches, nothing is selected.
            ITableItemRefNeedleBedDistance newItem = this.TableBaseViewModel.CreateItem();

            ITableItemNeedleBedDistanceViewModel newItemViewModel = this.TableBaseViewModel.AddItem(newItem);

            // select new added item
            if (newItemViewModel != null)
            {
                TableItemNeedleBedDistanceWrapperViewModel? newItemWrapper = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                if (newItemWrapper != null && this.CurrentDataGrid != null)
                {
                    // Selection and scrolling are queued on the UI dispatcher, so they run after
                    // the Refresh below has re-sorted and re-filtered the view; they run in the
                    // order they were queued.
                    ApplicationSettings.UIDispatcher.BeginInvoke(() => { this.CurrentDataGrid.SelectedItem = newItemWrapper; });
                    ApplicationSettings.UIDispatcher.BeginInvoke(() => { this.CurrentDataGrid!.ScrollIntoView(newItemWrapper); });
                    this.ListCollectionView.Refresh();
                }
            }
        }

        protected override void OnResetSortCommandExecute()
        {
            // The custom comparer is applied to the view and grid before the base reset runs.
            this.UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        private void UpdateCustomSortComparer()
        {
            SetCustomSort(this.ListCollectionView, this.CustomSort, this.CurrentDataGrid);
        }

        /// <summary>
        /// Treats the item that currently holds newSortIndex as the drop target. For example,
        /// moving an item to index 2 drops it onto the row whose SortIndex is 2. If no row has that
        /// index, nothing changes.
        /// </summary>
        internal void ReorderItems(TableItemNeedleBedDistanceWrapperViewModel wrapperItem, int newSortIndex)
        {
            TableItemNeedleBedDistanceWrapperViewModel? itemOfNewSortIndex = this.GetItemsForSorting().FirstOrDefault(itm => itm.ItemViewModel.SortIndex == newSortIndex);
            if (itemOfNewSortIndex != null)
            {
                this.OnDragDropRowCommandExecute(new DropParameter(wrapperItem, itemOfNewSortIndex));
            }
        }

        /// <summary>
        /// Both parameters must be wrappers of this table, otherwise nothing happens; all SortIndex
        /// writes fall inside the TransactionUnit, which is disposed at the end of the block.
        /// </summary>
        private void OnDragDropRowCommandExecute(DropParameter item)
        {
            if (item.SourceItem is TableItemNeedleBedDistanceWrapperViewModel sourceItem
                && item.TargetItem is TableItemNeedleBedDistanceWrapperViewModel targetItem)
            {
                using var tu = new TransactionUnit(TransactionId._90001);

                IList<TableItemNeedleBedDistanceWrapperViewModel> itemsToOrder = this.GetItemsForSorting();

                // !important needed to reorder and get all internal items not only the used flag enabled items, otherwise the data will not correctly saved if the data grid is filtered.
                if (IsTemplateEditor)
                {
                    itemsToOrder = this.InternalItems.ToList();
                }

                // Example with SortIndex 1 to 5, dropping item 5 onto item 2: removal leaves
                // 1,2,3,4 and index = min(2-1, 4) = 1, giving 1,5,2,3,4. Dropping item 2 onto item
                // 5: removal leaves 1,3,4,5 and index = min(4, 4) = 4, so item 2 goes last.
                // Math.Max keeps a target SortIndex of 0 at position 0.
                List<TableItemNeedleBedDistanceWrapperViewModel> orderedItems = itemsToOrder.OrderBy(itm => itm.ItemViewModel.SortIndex).ToList();
                orderedItems.Remove(sourceItem);
                int index = Math.Min(targetItem.ItemViewModel.SortIndex - 1, orderedItems.Count);
                index = Math.Max(0, index);
                orderedItems.Insert(index, sourceItem);

                // Renumbers contiguously from 1 in list order, so any gaps or duplicate indexes
                // disappear and the values match the MinValue of 1 on the sort index column.
                for (ushort i = 0; i < orderedItems.Count; i++)
                {
                    orderedItems[i].ItemViewModel.SortIndex = (ushort)(i + 1U);
                }
            }
        }

        #region Table Columns

        /// <summary>
        /// Free text column bound to the item's Description; cells are editable only while
        /// IsEnabled is true.
        /// </summary>
        private TextColumnPropertyWrapper CreateColumnDescription(Enum columnEnum)
        {
            string bindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.Description);
            return new TextColumnPropertyWrapper(columnEnum)
            {
                Binding = bindingPath,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsEnabled),
                },
                ColumnProperties = { TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables" }
            };
        }

        /// <summary>
        /// Fixed-width button column with no value binding. The button runs the wrapper's
        /// ChangeColorCommand, copy and paste go through ColorInHex, and clicking the header sorts
        /// by IsUsed.
        /// </summary>
        private ButtonColumnPropertyWrapper CreateColumnColorPicker(Enum columnEnum)
        {
            string sortByPropertyPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsUsed);
            var columnWrapper = new ButtonColumnPropertyWrapper(columnEnum)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf(() => this.DummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerParameterDataTemplate,
                CanBeNull = false,
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    TranslationToolTipKey = "ColorTooltipTables",
                    Width = new DataGridLength(34),

                    // IsUsed first then SortIndex => therefore prioritize IsUsed before SortIndex. 
                    SortMemberPath = sortByPropertyPath,
                    CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.ColorInHex),
                },
            };
            return columnWrapper;
        }

        /// <summary>
        /// Integer key from 1 to ushort.MaxValue that can be edited and sorted only in the template
        /// editor. Sorting uses KeyAsUshort, so keys sort numerically, and the column shows only
        /// when IsKeyColumnShown is true.
        /// </summary>
        private NumberColumnPropertyWrapper CreateColumnKey(Enum columnEnum)
        {
            string bindingPath = Property.NameOf(() => this.DummyItem.ItemViewModel.Key);
            var columnWrapper = new NumberColumnPropertyWrapper(columnEnum)
            {
                Binding = bindingPath,
                MinValue = 1,
                DecimalPlaces = 0,
                StepSize = 1,
                MaxValue = ushort.MaxValue,
                CanBeNull = false,
                CellProperties =
                {
                    // Hint: do NOT check for canUserEditKeyColumn, cause this is the only way to change the Key
                    CanUserEdit = IsTemplateEditor,
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = this.IsKeyColumnShown,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    CanUserSort = IsTemplateEditor,
                    SortMemberPath = Property.NameOf(() => this.DummyItem.ItemViewModel.KeyAsUshort),
                },
            };

            return columnWrapper;
        }

        /// <summary>
        /// Binds to the wrapper's SortIndex rather than the item view model's. Each row takes its
        /// upper limit from MaxSortIndex, and the column itself cannot be sorted from the header.
        /// </summary>
        private NumberColumnPropertyWrapper CreateColumnSortIndexColumn(Enum columnEnum)
        {
            return new NumberColumnPropertyWrapper(columnEnum)
            {
                Binding = Property.NameOf(() => this.DummyItem.SortIndex),
                DecimalPlaces = 0,
                CanBeNull = false,
                MaxValueBindingPath = Property.NameOf(() => this.DummyItem.MaxSortIndex),
                MinValue = 1,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "Table_SortIndex_Column",
                    TranslationToolTipKey = "TableBaseControlViewModel_SortIndexColumn_ToolTip",
                    CanUserSort = false,
                },
            };
        }

        /// <summary>
        /// Checkbox bound to the wrapper's IsInGlobalStatus; the same icon resource is used for the
        /// cells and the header, and the column cannot be sorted or resized.
        /// </summary>
        private ColumnPropertyWrapper CreateColumnIsInGlobalStatus(Enum columnEnum)
        {
            string bindingPath = Property.NameOf(() => this.DummyItem.IsInGlobalStatus);
            var columnWrapper = new CheckBoxColumnPropertyWrapper(columnEnum)
            {
                Binding = bindingPath,
                IconResource = "GsAttributeBoth16",

                CellProperties =
                {
                    IsEnabledBindingPathFallBackValue = false,
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables",
                },
            };
            return columnWrapper;
        }
        #endregion

        /// <summary>
        /// Identifiers handed to each column wrapper; the order in which CreateColumns adds the
        /// columns differs from this declaration order, for example ColorPicker is added before the
        /// distance columns.
        /// </summary>
        private enum NeedleBedDistanceColumns
        {
            SortIndex,
            IsInGlobalStatus,
            Key,
            DistanceComplete,
            DistanceFront,
            DistanceRear,
            ColorPicker,
            Description,
        }
    }
}
