/*
 * Presents a table of row range marks as a grid that shows one mark type at a time. All wrapper
 * items sit in one ListCollectionView that is sorted by main and sub index, and a filter chosen by
 * SelectedItemType shows the rows of one type. A non-group row is judged by the type of the group
 * row that shares its MainIndex. Before the filter changes, the current position is saved for the
 * outgoing type, and the position saved for the incoming type is restored afterwards. Commands add
 * a group row with one sub row, add a sub row under a selected row, or paste clipboard items as
 * new sub rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Dialogs;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.VmControls.Common.Tables.RowRangeMark
{
    [HelpTopic(HelpTopicId.TableRowRangeMark)]
    public class TableRowRangeMarkControlViewModel : TableBaseControlViewModel<ITableRefRowRangeMark, ITableItemRefRowRangeMark, ITableItemRowRangeMarkViewModel, TableItemRowRangeMarkWrapperViewModel>
    {
        /// <summary>
        /// Last current position in the filtered view, one field per mark type. Each starts at 0,
        /// so the first visit to a type selects the first visible row.
        /// </summary>
        private int selectedIndexBeforeStartYarnCarrier;
        private int selectedIndexDoubling;
        private int selectedIndexFastBindOff;
        private int selectedIndexSystemNumber;

        /// <summary>
        /// Must match the filter the constructor installs (ItemsFilterSystemNumber), or the first
        /// switch to SystemNumber would be skipped by the equality check in the setter while the
        /// wrong rows are shown.
        /// </summary>
        private TableItemRowRangeMarkType selectedItemType = TableItemRowRangeMarkType.SystemNumber;

        public TableRowRangeMarkControlViewModel(ITableRowRangeMarkViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            // The view wraps InternalItems directly, so filtering and sorting never reorder or
            // drop items from the underlying collection.
            ListCollectionView = new ListCollectionView(InternalItems);
            ListCollectionView.Filter = ItemsFilterSystemNumber;

            // Sorting by MainIndex and then SubIndex keeps each group row together with its sub
            // rows. For example, keys (2,1), (1,0), (2,0) show as (1,0), (2,0), (2,1).
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.ItemViewModel.MainIndex), ListSortDirection.Ascending));
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.ItemViewModel.SubIndex), ListSortDirection.Ascending));

            AddSubItemCommand = new ActionCommand<IList>(OnAddSubItemCommandExecute, OnAddSubItemCommandCanExecute);
            PasteAsNewSubItemCommand = new ActionCommand<IList>(OnPasteAsNewSubItemCommandExecute, OnPasteAsNewSubItemCommandCanExecute);
            AddGroupItemCommand = new ActionCommand(OnAddGroupItemCommandExecute, OnAddGroupItemCommandCanExecute);

            // Replays the items already held by TableBaseViewModel as one Add notification, so
            // they are wrapped through the same handler as items added later. This runs before
            // CreateColumns and after the view, filter and commands exist.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
            CreateColumns();
        }

        public ActionCommand AddGroupItemCommand { get; }

        public ActionCommand<IList> AddSubItemCommand { get; }

        public ListCollectionView ListCollectionView { get; }

        public ActionCommand<IList> PasteAsNewSubItemCommand { get; }

        public TableItemRowRangeMarkType SelectedItemType
        {
            get
            {
                return selectedItemType;
            }

            set
            {
                if (SelectedItemType == value) return;

                // Position of the current row under the old filter. RestoreSelectedIndex keeps it
                // only for types without a stored position.
                var index = ListCollectionView.IndexOf(ListCollectionView.CurrentItem);
                // Must run while selectedItemType still holds the old value, because
                // SaveLastSelectedIndex files the position under the current type.
                SaveLastSelectedIndex();

                selectedItemType = value;

                // Types not listed keep the previous filter.
                switch (SelectedItemType)
                {
                    case TableItemRowRangeMarkType.SystemNumber:
                        ListCollectionView.Filter = ItemsFilterSystemNumber;
                        break;
                    case TableItemRowRangeMarkType.BeforeStartYarnCarrier:
                        ListCollectionView.Filter = ItemsFilterBeforeStartYarnCarrier;
                        break;
                    case TableItemRowRangeMarkType.FastBindOff:
                        ListCollectionView.Filter = ItemsFilterFastBindOff;
                        break;
                    case TableItemRowRangeMarkType.Doubling:
                        ListCollectionView.Filter = ItemsFilterDoubling;
                        break;
                    // case TableItemRowRangeMarkType.Separator: (other version)
                    // case TableItemRowRangeMarkType.Marker: (other version)
                    default:
                        break;
                }

                // Refreshes the view under the new filter and moves to the position remembered for
                // the new type.
                RestoreSelectedIndex(index);

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Adds five columns. Color and global-status cells are visible and enabled only on rows
        /// whose IsGroupItemValue is set. The empty-item checkbox is visible on group rows and
        /// enabled by CanEditEmptyItem.
        /// </summary>
        internal override sealed void CreateColumns()
        {
            // The key column is read-only, cannot be shown from the header menu, and is visible
            // only when IsKeyColumnShown is set while the columns are built.
            ColumnsSource.Add(new TextColumnPropertyWrapper(RowRangeMarkColumns.Key)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = IsKeyColumnShown
                },
            });

            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(RowRangeMarkColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf(() => DummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsGroupItemValue),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsGroupItemValue),
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = false,
                    CanCopyContent = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables",
                    IsAvailableInHeaderContextMenu = false
                },
            });

            // A colour button without a bound value. The column sorts by IsUsed and copies and
            // pastes the colour through ColorInHex.
            ColumnsSource.Add(new ButtonColumnPropertyWrapper(RowRangeMarkColumns.ColorPicker)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf(() => DummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsGroupItemValue),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsGroupItemValue),
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    TranslationToolTipKey = "ColorTooltipTables",
                    Width = new DataGridLength(34),
                    SortMemberPath = Property.NameOf(() => DummyItem.ItemViewModel.IsUsed),
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.ColorInHex),
                }
            });

            ColumnsSource.Add(new TextColumnPropertyWrapper(RowRangeMarkColumns.Description)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.Description),
                TextBlockStyle = "GroupHeaderTextBlockStyle",
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables"
                },
            });

            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(RowRangeMarkColumns.IsEmptyItemPossible)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.IsEmptyItemPossible),
                CellProperties =
                {
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsGroupItem),
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanEditEmptyItem),
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = true,
                    TranslationKey = "Table_RowRangeMark_Column_IsEmptyItemPossible",
                    TranslationToolTipKey = "Table_RowRangeMark_Column_IsEmptyItemPossible_ToolTip",
                },
            });

            // Runs after every column is added, so each of the five columns gets PickItem as its
            // pick handler. A column added after this loop would not get it.
            foreach (var p in ColumnsSource)
            {
                p.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Only Description and ItemColor are taken from the clipboard item. The target keeps its
        /// key and every other value.
        /// </summary>
        protected override void CopyDataItemToItem(ITableItemRefRowRangeMark clipboardItem, TableItemRowRangeMarkWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.Description = clipboardItem.Description;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
        }

        /// <summary>
        /// The same format name marks the clipboard data in the paste command's can-execute check
        /// and is used to read it back when pasting.
        /// </summary>
        protected override string GetCopyPasteFormat()
        {
            return "TableRowRangeMarkIndex";
        }

        /// <summary>
        /// Returns a new list in InternalItems order, independent of the view's filter and sort.
        /// </summary>
        protected override IList<TableItemRowRangeMarkWrapperViewModel> GetItemsForSorting()
        {
            return InternalItems.ToList();
        }

        /// <summary>
        /// Each new table item gets its own wrapper, with this control as owner.
        /// </summary>
        protected override TableItemRowRangeMarkWrapperViewModel OnItemAdded(ITableItemRowRangeMarkViewModel newItem)
        {
            return new TableItemRowRangeMarkWrapperViewModel(this, newItem);
        }

        protected override bool OnRemoveItemCommandCanExecute(IList items)
        {
            return items.OfType<TableItemRowRangeMarkWrapperViewModel>().All(itm => false /* other version: itm.ItemViewModel.ItemType == TableItemRowRangeMarkType.Empty (no such type here) */);
        }

        /// <summary>
        /// Gives a new wrapper this control as its parent.
        /// </summary>
        protected override void SetParentToItem(TableItemRowRangeMarkWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// The moveTo argument is used only for types without a stored position. For the four
        /// listed types, the stored position replaces it.
        /// </summary>
        protected void RestoreSelectedIndex(int moveTo)
        {
            if (ListCollectionView == null) return;

            // The filter is applied before moving, so positions refer to rows of the new filter.
            // Without the refresh, the position would index rows from the old filter.
            ListCollectionView.Refresh();

            switch (SelectedItemType)
            {
                case TableItemRowRangeMarkType.SystemNumber:
                    moveTo = selectedIndexSystemNumber;
                    break;

                case TableItemRowRangeMarkType.BeforeStartYarnCarrier:
                    moveTo = selectedIndexBeforeStartYarnCarrier;
                    break;

                case TableItemRowRangeMarkType.FastBindOff:
                    moveTo = selectedIndexFastBindOff;
                    break;

                case TableItemRowRangeMarkType.Doubling:
                    moveTo = selectedIndexDoubling;
                    break;

                // case TableItemRowRangeMarkType.Separator: (other version)
                // case TableItemRowRangeMarkType.Marker: (other version)
                default:

                    break;
            }

            ListCollectionView.MoveCurrentToPosition(moveTo);
            // Brings the restored row into view. If no row is current, the call gets null.
            ScrollToItem(ListCollectionView.CurrentItem);
        }

        protected void SaveLastSelectedIndex()
        {
            if (ListCollectionView == null) return;

            // IndexOf returns -1 when no row is current. Restoring that value later leaves nothing
            // selected.
            var index = ListCollectionView.IndexOf(ListCollectionView.CurrentItem);

            switch (SelectedItemType)
            {
                case TableItemRowRangeMarkType.SystemNumber:
                    selectedIndexSystemNumber = index;
                    break;

                case TableItemRowRangeMarkType.BeforeStartYarnCarrier:
                    selectedIndexBeforeStartYarnCarrier = index;
                    break;

                case TableItemRowRangeMarkType.FastBindOff:
                    selectedIndexFastBindOff = index;
                    break;

                case TableItemRowRangeMarkType.Doubling:
                    selectedIndexDoubling = index;
                    break;

                // case TableItemRowRangeMarkType.Separator: (other version)
                // case TableItemRowRangeMarkType.Marker: (other version)
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps a row when its group row has the BeforeStartYarnCarrier type. A group row finds
        /// itself as its own parent. A row without a matching group row is judged by its own type.
        /// </summary>
        private bool ItemsFilterBeforeStartYarnCarrier(object o)
        {
            var itemWrapper = o as TableItemRowRangeMarkWrapperViewModel;
            if (itemWrapper == null) return false;

            var checkItem = itemWrapper.ItemViewModel;

            // Scans all items on every filter call to find the group row with the same MainIndex.
            // The first match wins if several share one.
            var parent = InternalItems.FirstOrDefault(itm2 => itm2.IsGroupItem && itm2.ItemViewModel.MainIndex == checkItem.MainIndex);

            if (parent != null)
                checkItem = parent.ItemViewModel;

            return checkItem.ItemType == TableItemRowRangeMarkType.BeforeStartYarnCarrier ||
                   false /* other version: checkItem.ItemType == TableItemRowRangeMarkType.Marker (no such type here) */;
        }

        /// <summary>
        /// Same parent lookup as the other filters, keeping rows whose group row is of the Doubling
        /// type.
        /// </summary>
        private bool ItemsFilterDoubling(object o)
        {
            var itemWrapper = o as TableItemRowRangeMarkWrapperViewModel;
            if (itemWrapper == null) return false;

            var checkItem = itemWrapper.ItemViewModel;

            var parent = InternalItems.FirstOrDefault(itm2 => itm2.IsGroupItem && itm2.ItemViewModel.MainIndex == checkItem.MainIndex);

            if (parent != null)
                checkItem = parent.ItemViewModel;

            return checkItem.ItemType == TableItemRowRangeMarkType.Doubling;
        }

        /// <summary>
        /// Same parent lookup, keeping rows whose group row is of the FastBindOff type.
        /// </summary>
        private bool ItemsFilterFastBindOff(object o)
        {
            var itemWrapper = o as TableItemRowRangeMarkWrapperViewModel;
            if (itemWrapper == null) return false;

            var checkItem = itemWrapper.ItemViewModel;

            var parent = InternalItems.FirstOrDefault(itm2 => itm2.IsGroupItem && itm2.ItemViewModel.MainIndex == checkItem.MainIndex);

            if (parent != null)
                checkItem = parent.ItemViewModel;

            return checkItem.ItemType == TableItemRowRangeMarkType.FastBindOff;
        }

        /// <summary>
        /// Unlike the other filters, group rows skip the parent lookup and are judged by their own
        /// type. Sub rows take their group row's type when one is found.
        /// </summary>
        private bool ItemsFilterSystemNumber(object o)
        {
            var itemWrapper = o as TableItemRowRangeMarkWrapperViewModel;
            if (itemWrapper == null) return false;

            var checkItem = itemWrapper.ItemViewModel;
            if (!itemWrapper.IsGroupItem)
            {
                var parent = InternalItems.FirstOrDefault(itm2 => itm2.IsGroupItem && itm2.ItemViewModel.MainIndex == checkItem.MainIndex);

                if (parent != null)
                    checkItem = parent.ItemViewModel;
            }

            return checkItem.ItemType == TableItemRowRangeMarkType.SystemNumber ||
                   false /* other version: checkItem.ItemType == TableItemRowRangeMarkType.ImplicitDoubling (no such type here) */ ||
                   false /* other version: checkItem.ItemType == TableItemRowRangeMarkType.ImplicitFastEdgeLoop (no such type here) */ ||
                   false /* other version: checkItem.ItemType == TableItemRowRangeMarkType.Empty (no such type here) */ ||
                   false /* other version: checkItem.ItemType == TableItemRowRangeMarkType.Reserved (no such type here) */;
        }

        /// <summary>
        /// New groups can only be created while the SystemNumber rows are shown.
        /// </summary>
        private bool OnAddGroupItemCommandCanExecute(object obj)
        {
            return SelectedItemType == TableItemRowRangeMarkType.SystemNumber;
        }

        /// <summary>
        /// Creates a group row and its first sub row. The sub key is derived from the group key
        /// before either item is added, and the group is added first.
        /// </summary>
        private void OnAddGroupItemCommandExecute()
        {
            var newItem = TableBaseViewModel.CreateItem();
            // The key comes from the data table, not from the rows visible under the current
            // filter.
            newItem.Key = TableBaseViewModel.DataTable.GetNextFreeMainKey();

            var newItemSub = TableBaseViewModel.CreateItem();
            newItemSub.Key = TableBaseViewModel.DataTable.GetNextFreeSubKey(newItem.Key);

            TableBaseViewModel.AddItem(newItem);
            TableBaseViewModel.AddItem(newItemSub);
        }

        private bool OnAddSubItemCommandCanExecute(IList parameter)
        {
            // In the template editor, adding needs at least one selected row of the wrapper type.
            return TableBaseControlViewModel.IsTemplateEditor
                ? parameter.OfType<TableItemRowRangeMarkWrapperViewModel>().Any()
                : parameter.OfType<TableItemRowRangeMarkWrapperViewModel>().ToList().All(itm => false /* other version: itm.ItemViewModel.ItemType == TableItemRowRangeMarkType.Empty (no such type here) */);
        }

        private void OnAddSubItemCommandExecute(IList parameter)
        {
            // Only the first selected wrapper is used, and its key is taken as the parent key.
            // Further selected rows are ignored.
            var group = parameter.OfType<TableItemRowRangeMarkWrapperViewModel>().FirstOrDefault();
            if (group == null) return;

            var newItemSub = TableBaseViewModel.CreateItem();
            // GetNextFreeSubKey receives the selected row's key and returns the next free sub key
            // below it.
            newItemSub.Key = TableBaseViewModel.DataTable.GetNextFreeSubKey(group.ItemViewModel.Key);

            TableBaseViewModel.AddItem(newItemSub);
        }

        private bool OnPasteAsNewSubItemCommandCanExecute(IList parameter)
        {
            // Needs clipboard data in this table's format, at least one selected wrapper, and the
            // add-sub-item condition.
            return Clipboard.ContainsData(GetCopyPasteFormat()) && parameter.OfType<TableItemRowRangeMarkWrapperViewModel>().Any() && OnAddSubItemCommandCanExecute(parameter);
        }

        private void OnPasteAsNewSubItemCommandExecute(IList parameter)
        {
            // As in OnAddSubItemCommandExecute, the first selected wrapper serves as the group for
            // every pasted item.
            var group = parameter.OfType<TableItemRowRangeMarkWrapperViewModel>().FirstOrDefault();
            if (group == null) return;

            CopyPasteFormat<ITableItemRefRowRangeMark> copyDataNew = null;

            // Re-checks the clipboard, because its content can change between the can-execute
            // check and execution.
            if (Clipboard.ContainsData(GetCopyPasteFormat()))
                copyDataNew = new CopyPasteFormat<ITableItemRefRowRangeMark>(WrapperType.MainItem);

            if (copyDataNew == null) return;

            // The clipboard data is read as a string and parsed before loading. Nothing is added
            // if Load returns false.
            var xcontainer = System.Xml.Linq.YElement.Parse(Clipboard.GetData(GetCopyPasteFormat()) as string);

            if (copyDataNew.Load(xcontainer, TableBaseViewModel.DataTable))
            {
                // All pasted items are added inside one transaction unit, which is disposed at the
                // end of the using block.
                using (new TransactionUnit(TransactionId.PasteAsNewSubItem, true, default(Guid)))
                {
                    foreach (var item in copyDataNew.Items)
                    {
                        var newItem = TableBaseViewModel.CreateItem();

                        // Copies the stored values into the fresh item first. The key is set
                        // afterwards, so the key from the clipboard never survives.
                        item.CopyTo(newItem, false);

                        // Asks for a free sub key again for each item, after the previous item was
                        // added, so each pasted item gets its own sub key under the same group.
                        newItem.Key = TableBaseViewModel.DataTable.GetNextFreeSubKey(group.ItemViewModel.Key);

                        TableBaseViewModel.AddItem(newItem);
                    }
                }
            }
        }

        #region Nested Type: RowRangeMarkColumns

        /// <summary>
        /// Identifiers passed to the column wrappers in CreateColumns, one for each of the five
        /// columns.
        /// </summary>
        private enum RowRangeMarkColumns
        {
            Key,
            IsInGlobalStatus,
            ColorPicker,
            Description,
            IsEmptyItemPossible,
        }

        #endregion Nested Type: RowRangeMarkColumns
    }
}
