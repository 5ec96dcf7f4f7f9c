/*
 * Drives a WPF data-grid table whose rows are wrapper items mirroring the item view models held by
 * TableBaseViewModel, and keeps the two collections in step in both directions. Add and Remove
 * notifications from TableBaseViewModel.Items create, fill or drop wrappers in InternalItems,
 * while rows the grid adds to or removes from InternalItems become item creation or removal
 * requests on TableBaseViewModel. Commands built in the constructor cover copy and paste through
 * the clipboard as XML, adding, removing, drag-and-drop reordering by SortIndex, sort reset and a
 * usages dialog. Picking a row writes its data item into GlobalStatus.DrawingAttributes and then
 * resynchronises the rows' highlight flags. Subclasses supply the clipboard format, the wrapper
 * creation and the set of rows that sorting renumbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Collections;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ServiceLocators.Language;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.BasicControls.Interfaces;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.Pattern.AddMultipleTableEntries;
using Phx.Components.UI.VmControls.Common.Tables.Base.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base.TableItems;
using Phx.Components.UI.VmControls.PatternConstruction.Additional.InsideEdges;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Extensions;
using Phx.Model.Table.PatternData.Additional.InsideEdges;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    /// <summary>
    /// Each TWrapperItem row wraps one TItemViewModel, or none while it is a placeholder the grid
    /// has just added, and that view model exposes the TDataTableItem used for clipboard,
    /// drawing-attribute and equality work.
    /// </summary>
    public abstract class TableBaseControlViewModel<TDataTable, TDataTableItem, TItemViewModel, TWrapperItem> : TableBaseControlViewModel<TDataTableItem>
        where TDataTable : ITableRefBase<TDataTableItem>
        where TDataTableItem : ITableItemRefBase
        where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
        where TWrapperItem : TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel>
    {
        internal readonly TWrapperItem DummyItem;

        #region public

        protected TableBaseControlViewModel(ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel> tableBaseViewModel) : base(tableBaseViewModel.PatternProjectDataViewModel)
        {
            TableBaseViewModel = tableBaseViewModel;
            // The handler attached here is the path by which items added to or removed from the
            // underlying table reach the grid rows; Cleanup detaches it again.
            TableBaseViewModel.Items.AddCollectionChanged(OnTableBaseItemsChanged);

            CopyCommand = new ActionRibbonCommand<IList>(OnCopyCommandExecute, OnCopyCommandCanExecute) { LabelTranslationKey = "CopyTableControlContextMenu", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Copy, typeof(IHotkeyConfigurationTableControlBase)) };
            PasteCommand = new ActionRibbonCommand<IList>(OnPasteCommandExecute, OnPasteCommandCanExecute) { LabelTranslationKey = "PasteTableControlContextMenu", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationTableControlBase)) };
            PasteAsNewItemCommand = new ActionCommand(OnPasteAsNewItemCommandExecute, OnPasteAsNewItemCommandCanExecute);
            AddItemCommand = new ActionCommand(OnAddItemCommandExecute, OnAddItemCommandCanExecute);
            // Shares the add command's can-execute, so adding several entries is enabled whenever
            // adding one is.
            AddMultipleItemsCommand = new ActionCommand(OnAddMultipleItemsCommandExecute, OnAddItemCommandCanExecute);
            RemoveItemCommand = new ActionRibbonCommand<IList>(OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute) { LabelTranslationKey = "RemoveTableControlContextMenu", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Delete, typeof(IHotkeyConfigurationTableControlBase)), ImageSourceSmallKey = "Delete16" };
            DragDropRowCommand = new ActionCommand<DropParameter>(OnDragDropRowCommandExecute);
            ResetSortCommand = new ActionRibbonCommand(OnResetSortCommandExecute) { LabelTranslationKey = "Table_ResetColumnSort" };
            ShowUsagesCommand = new ActionRibbonCommand<IList>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute) { LabelTranslationKey = "Open_ShowUsages_Dialog" };
            // Enabled only while at least one row reports CanBeRemovedFromDataTable.
            RemoveUnusedEntriesCommand = new ActionRibbonCommand(OnRemoveUnusedEntriesCommandExecute, OnRemoveUnusedEntriesCommandCanExecute) {LabelTranslationKey = "ColorParameterTable_ContextMenu_DeleteUnUsedColors", ImageSourceSmallKey = "Delete16"};
            InternalItems = new ObservableCollection<TWrapperItem>();
            // Edits the grid makes to InternalItems are routed back to the table through this
            // handler, so rows must be added and removed through InternalItems rather than through
            // a copy.
            InternalItems.CollectionChanged += OnItemsCollectionChanged;
            ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();
            CustomSort = new TableFirmwareCustomSort<TDataTableItem, TItemViewModel, TWrapperItem>();
        }

        public override void Cleanup()
        {
            // Both handlers are detached before the wrappers are cleaned up, so no notification
            // can reach a wrapper that has already been cleaned up.
            InternalItems.CollectionChanged -= OnItemsCollectionChanged;
            TableBaseViewModel.Items.RemoveCollectionChanged(OnTableBaseItemsChanged);
            InternalItems.ForEach(itm => itm.Cleanup());
            base.Cleanup();
        }

        public ActionRibbonCommand<IList> ShowUsagesCommand { get; }

        public bool IsUserTemplateEditor => ApplicationSettings.ApplicationKind == ApplicationKind.UserTemplateEditor;

        /// <summary>
        /// Builds one dialog entry per selected wrapper row: the key carries the row's colour, its
        /// parent's display name and icon, and the value lists the references that
        /// UsedInformationViewModel reports for the row's view model. Entries of other types in the
        /// selection are skipped, and the modal dialog opens only when at least one row was found.
        /// </summary>
        private void OnShowUsagesCommandExecute(IList parameter)
        {
            List<TWrapperItem> list = parameter.OfType<TWrapperItem>().ToList();

            Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> dictionary = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>();
            foreach (TWrapperItem item in list)
            {
                UsedInformationDialogHelper key = new UsedInformationDialogHelper
                {
                    IndicatorColor = item.Color,
                    IndicatorText = item.ItemViewModel.ParentViewModel.DisplayName,
                    IconResource = item.ItemViewModel.ParentViewModel.IconResource
                };
                List<IRepositoryBindingBase> value = TableBaseViewModel.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(item.ItemViewModel).ToList();
                dictionary.Add(key, value);
            }

            if (dictionary.Any())
            {
                IUsedInformationDialog instance = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
                instance.Init(dictionary);
                instance.DoModal(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Returns true only when the parameter is non-null and holds at least one wrapper row; a
        /// null selection or one without wrapper rows disables the command.
        /// </summary>
        private static bool OnShowUsagesCommandCanExecute(IList parameter)
        {
            if (parameter != null)
            {
                List<TWrapperItem> list = parameter.OfType<TWrapperItem>().ToList();
                if (list.Count == 0)
                {
                    return false;
                }

                return list.Any((itm) => true);
            }

            return false;
        }

        /// <summary>
        /// Looks up the wrapper whose view model equals the given one and selects it through the
        /// virtual RequestBringIntoView, so overrides apply here as well; nothing happens when no
        /// row matches.
        /// </summary>
        public void ScrollAndSelectedItem(TItemViewModel itemViewModel)
        {
            TWrapperItem itemToSelect = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(itemViewModel));
            if (itemToSelect != null)
            {
                RequestBringIntoView(itemToSelect);
            }
        }
        
        /// <summary>
        /// Clears every row's selection, scrolls to the first row of the list and then marks each
        /// listed row selected, so the grid ends up with exactly these rows selected.
        /// </summary>
        public void ScrollAndSelectedItem(List<TWrapperItem> itemViewModel)
        {
            InternalItems.ForEach(itm => itm.UnSelect());
            ScrollToItem(itemViewModel.FirstOrDefault());
            itemViewModel.ForEach(itm => itm.SetIsSelected());
        }

        /// <summary>
        /// Deselects all rows before scrolling and selecting, so a single pick replaces any earlier
        /// multi-selection.
        /// </summary>
        protected virtual void RequestBringIntoView(TWrapperItem itemToSelect)
        {
            InternalItems.ForEach(itm => itm.UnSelect());
            ScrollToItem(itemToSelect);
            itemToSelect.SetIsSelected();
        }

        public ActionRibbonCommand ResetSortCommand { get; }

        /// <summary>
        /// Sorting comparer created once in the constructor; the grid can bind it as its custom
        /// sort.
        /// </summary>
        public IComparer CustomSort { get; }

        /// <summary>
        /// Copy and Paste hotkeys are consumed here only when the current grid has keyboard focus,
        /// has at least one selected row and the command can execute; in every other case the key
        /// falls through to the base handling, and true tells the caller the key was handled.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotKeyAction)
            {
                case HotkeyActions.Copy:
                    if (CurrentDataGrid != null &&
                        CurrentDataGrid.IsKeyboardFocusWithin &&
                        CurrentDataGrid.SelectedItems.Count > 0 &&
                        CopyCommand.CanExecute(CurrentDataGrid.SelectedItems))
                    {
                        CopyCommand.Execute(CurrentDataGrid.SelectedItems);
                        return true;
                    }
                    break;
                case HotkeyActions.Paste:
                    if (CurrentDataGrid != null &&
                        CurrentDataGrid.IsKeyboardFocusWithin &&
                        CurrentDataGrid.SelectedItems.Count > 0 &&
                        PasteCommand.CanExecute(CurrentDataGrid.SelectedItems))
                    {
                        PasteCommand.Execute(CurrentDataGrid.SelectedItems);
                        return true;
                    }
                    break;
            }
            return base.HandleHotKey(e);
        }

        public ActionCommand AddItemCommand { get; }
        public ActionCommand AddMultipleItemsCommand { get; }

        /// <summary>
        /// Deferred LINQ filter over ColumnsSource, so it is evaluated again on each enumeration
        /// and reflects columns added after construction.
        /// </summary>
        public IEnumerable<ColumnPropertyWrapper> ColumnsAvaibleInContextMenu => ColumnsSource.Where(itm => itm.ColumnProperties.IsAvailableInHeaderContextMenu);

        /// <summary>
        /// Rows are retranslated before the base class reacts to the language change.
        /// </summary>
        public override void OnLanguageChanged()
        {
            InternalItems.ForEach(itm => itm.ChangeLanguage());
            base.OnLanguageChanged();
        }

        #endregion public

        #region protected

        # region Properties

        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }

        public ActionRibbonCommand<IList> CopyCommand { get; }

        public ActionRibbonCommand RemoveUnusedEntriesCommand { get; }

        public ActionCommand<DropParameter> DragDropRowCommand { get; }

        public ObservableCollection<TWrapperItem> InternalItems { get; }

        public ActionCommand PasteAsNewItemCommand { get; }

        public ActionRibbonCommand<IList> PasteCommand { get; }

        public ActionRibbonCommand<IList> RemoveItemCommand { get; }

        public ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel> TableBaseViewModel { get; }

        /// <summary>
        /// Filters the rows the grid is about to delete down to those the table allows to remove,
        /// checking each row on its own through OnRemoveItemCommandCanExecute; the bool argument is
        /// not read. For example, with three rows selected and one not removable, two rows are
        /// returned.
        /// </summary>
        public Func<IList, bool, IList> PreviewDeleteItemsProperty
        {
            get
            {
                return (inputItemsToDelete, b) =>
                {
                    return inputItemsToDelete
                        .OfType<TWrapperItem>()
                        .ToList()
                        .Where(itm => OnRemoveItemCommandCanExecute(new List<TWrapperItem> { itm })).ToList();
                };
            }
        }

        #endregion Properties

        #region Methods

        internal override TableKind GetTableKind()
        {
            return TableBaseViewModel.TableKind;
        }

        /// <summary>
        /// Looks up the drawing attribute stored for this table's kind and reports true only when
        /// it is a single table item equal to this row's data item; a missing entry or a value of
        /// any other type gives false.
        /// </summary>
        internal bool IsItemInGlobalStatus(TWrapperItem wrapperItem)
        {
            DrawingAttributeKind kind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
            GlobalStatus.DrawingAttributes.TryGetValue(kind, out object value);
            if (value is ITableItemRefBase)
            {
                return wrapperItem.ItemViewModel.DataItem.Equals(value);
            }
            return false;
        }

        /// <summary>
        /// All wrappers equal to each removed view model are taken out of InternalItems and cleaned
        /// up after removal. The ToList snapshot keeps the enumeration valid while InternalItems
        /// shrinks, and each removal in turn passes through OnItemsCollectionChanged.
        /// </summary>
        internal virtual void OnItemsRemoved(List<TItemViewModel> itemsToRemove)
        {
            foreach (TItemViewModel itemToRemove in itemsToRemove)
            {
                foreach (TWrapperItem itm in InternalItems.Where(itm => itm.ItemViewModel.Equals(itemToRemove)).ToList())
                {
                    InternalItems.Remove(itm);
                    itm.Cleanup();
                }
            }
        }

        /// <summary>
        /// Only Add and Remove notifications that carry items are handled; Reset, Replace and Move
        /// leave InternalItems unchanged.
        /// </summary>
        internal void OnTableBaseItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null:
                    {
                        foreach (TItemViewModel newItemViewModel in e.NewItems.OfType<TItemViewModel>())
                        {
                            // A wrapper without a view model is a placeholder row the grid has
                            // already inserted, so the new view model fills the first such row
                            // instead of adding a second row. The check runs again for every new
                            // item, so two placeholders and two added items fill both.
                            bool usePlaceholderItem = InternalItems.Any(itm => itm.ItemViewModel == null);
                            TWrapperItem newWrapper;
                            if (usePlaceholderItem)
                            {
                                newWrapper = InternalItems.First(itm => itm.ItemViewModel == null);
                                // The placeholder is already in InternalItems, so it only gets its
                                // item and parent here; adding it again would duplicate the row.
                                newWrapper.SetNewItem(newItemViewModel);
                                SetParentToItem(newWrapper);
                            }
                            else
                            {
                                // Rows without a placeholder get a fresh wrapper from the
                                // subclass, and this method, not OnItemAdded, inserts it into
                                // InternalItems.
                                newWrapper = OnItemAdded(newItemViewModel);
                            }

                            if (!usePlaceholderItem)
                            {
                                InternalItems.Add(newWrapper);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldItems != null:
                    {
                        OnItemsRemoved(e.OldItems.OfType<TItemViewModel>().ToList());
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the TableItem pick type is handled; other picks and non-row objects are ignored.
        /// </summary>
        internal void PickItem(PickUpType pickUpType, object pickedItem)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (pickedItem is TWrapperItem wrapperItem)
                {
                    SetItemToGlobalStatus(wrapperItem);
                }
            }
        }

        /// <summary>
        /// Same filter as PickItem, but the row's data item is written straight into the rear
        /// drawing-attribute kind, without the Control-key handling and without resynchronising the
        /// row flags.
        /// </summary>
        internal void PickItemRear(PickUpType pickUpType, object pickedItem)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (pickedItem is TWrapperItem wrapperItem)
                {
                    SetItemToGlobalStatusRear(wrapperItem);
                }
            }
        }

        /// <summary>
        /// IgnoreGlobalStatusChange stays true while DrawingAttributes is modified and is cleared
        /// only after SyncGlobalStatusToItems has updated the row flags.
        /// </summary>
        internal void SetItemToGlobalStatus(TWrapperItem wrapperItem)
        {
            IgnoreGlobalStatusChange = true;

            DrawingAttributeKind kind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
            DrawingAttributeKind kindRear = GetDrawingAttributeRearKind();

            // Holding Control while front and rear share one kind adds the row to the drawing
            // selection instead of toggling it.
            if (Keyboard.Modifiers == ModifierKeys.Control && kind == kindRear)
            {
                SetItemToGlobalStatusAdditive(wrapperItem);
            }
            else
            {
                TableKind tableKind = TableBaseViewModel.TableKind;
                DrawingAttributeKind kindFront = kind;
                if (false) // other version: DrawingAttributeKind.PanelLineColor / PointLineColor (no such kinds here)
                {
                    List<TDataTableItem> selectedImages = new List<TDataTableItem> { wrapperItem.ItemViewModel.DataItem };
                    GlobalStatus.DrawingAttributes.Add(kind, selectedImages);
                }
                else if (kind == kindRear)
                {
                    // With a single shared kind, picking the same row again toggles its entry.
                    GlobalStatus.DrawingAttributes.Toggle(kind, wrapperItem.ItemViewModel.DataItem);
                }
                else
                {
                    // With separate front and rear kinds, the row's current front and rear flags
                    // decide where its data item is written; kind is switched to the rear kind
                    // only for the rear write.
                    if (wrapperItem.IsInGlobalStatusFront)
                    {
                        GlobalStatus.DrawingAttributes.Add(kind, wrapperItem.ItemViewModel.DataItem);
                    }

                    if (wrapperItem.IsInGlobalStatusRear)
                    {
                        kind = kindRear;
                        GlobalStatus.DrawingAttributes.Add(kind, wrapperItem.ItemViewModel.DataItem);
                    }

                    // A row in neither front nor rear has its data item toggled in each kind that
                    // already holds an entry, checking the front kind first and then the rear
                    // kind.
                    if (!wrapperItem.IsInGlobalStatusFront && !wrapperItem.IsInGlobalStatusRear)
                    {
                        if (GlobalStatus.DrawingAttributes.ContainsKey(kind))
                        {
                            GlobalStatus.DrawingAttributes.Toggle(kind, wrapperItem.ItemViewModel.DataItem);
                        }

                        kind = kindRear;
                        if (GlobalStatus.DrawingAttributes.ContainsKey(kind))
                        {
                            GlobalStatus.DrawingAttributes.Toggle(kind, wrapperItem.ItemViewModel.DataItem);
                        }
                    }
                }
            }

            SyncGlobalStatusToItems();
            IgnoreGlobalStatusChange = false;
        }

        /// <summary>
        /// Writes the picked row's data item under the table's drawing-attribute kind; the caller,
        /// SetItemToGlobalStatus, resynchronises the row flags afterwards.
        /// </summary>
        internal void SetItemToGlobalStatusAdditive(TWrapperItem wrapperItem)
        {
            //Add the wrapperitem to the selection in the drawing
            List<TDataTableItem> lst = InternalItems.Where(itm => itm.IsInGlobalStatus).Select(itm => itm.ItemViewModel.DataItem).ToList();
            lst.Add(wrapperItem.ItemViewModel.DataItem);
            DrawingAttributeKind kind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
            TableKind tableKind = TableBaseViewModel.TableKind;
            if (false) // other version: TableKind.Seams / SeamAllowanceTable (no such kinds here)
            {
                GlobalStatus.DrawingAttributes.Add(kind, lst);
            }
            else
            {
                GlobalStatus.DrawingAttributes.Add(kind, wrapperItem.ItemViewModel.DataItem);
            }
        }

        /// <summary>
        /// Writes only into the rear kind and leaves the row flags to be updated by whatever reacts
        /// to the global status change.
        /// </summary>
        internal void SetItemToGlobalStatusRear(TWrapperItem wrapperItem)
        {
            TableKind tableKind = TableBaseViewModel.TableKind;
            DrawingAttributeKind kindRear = GetDrawingAttributeRearKind();
            GlobalStatus.DrawingAttributes.Add(kindRear, wrapperItem.ItemViewModel.DataItem);
        }

        /// <summary>
        /// Returns the largest SortIndex among the sortable rows, or 1 when there are none; for
        /// rows with indices 3, 7 and 5 the result is 7. GetItemsForSorting is called twice, once
        /// for the emptiness check and once for Max.
        /// </summary>
        internal int GetMaxSortIndex()
        {
            if (GetItemsForSorting().Any())
            {
                return GetItemsForSorting().Max(itm => itm.SortIndex);
            }

            return 1;
        }

        #region Commands

        /// <summary>
        /// Clears the sort direction of every column of the current grid; without a current grid
        /// nothing happens.
        /// </summary>
        protected virtual void OnResetSortCommandExecute()
        {
            var dataGrid = CurrentDataGrid;
            if (dataGrid == null)
            {
                return;
            }

            dataGrid.Columns.ForEach(itm => itm.SortDirection = null);
        }

        /// <summary>
        /// The new data item is created and added through TableBaseViewModel, and its matching
        /// wrapper is then looked up in InternalItems for selection. When AddItem returns null,
        /// nothing is selected.
        /// </summary>
        protected virtual void OnAddItemCommandExecute()
        {
            TDataTableItem newItem = TableBaseViewModel.CreateItem();
            TItemViewModel newItemViewModel = TableBaseViewModel.AddItem(newItem);
            if (newItemViewModel != null)
            {
                TWrapperItem item = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                SelectAndScrollToItem(item);
            }
        }

        /// <summary>
        /// Adds as many new items as the dialog's TableEntriesToAdd, one AddItem call each; a
        /// cancelled dialog or a count of 0 adds nothing, and no row is selected afterwards.
        /// </summary>
        private void OnAddMultipleItemsCommandExecute()
        {
            IAddMultipleTableEntriesDialog dialog = DependencyInjectionFactory.GetInstance<IAddMultipleTableEntriesDialog>();
            dialog.DoModal(Application.Current.MainWindow, false);
            if (dialog.ExitState == DialogExitState.OK)
            {
                for (int index = 0; index < dialog.TableEntriesToAdd; index++)
                {
                    TDataTableItem newItem = TableBaseViewModel.CreateItem();
                    TableBaseViewModel.AddItem(newItem);
                }
            }
        }

        /// <summary>
        /// True when at least one wrapper in the list may be removed; non-wrapper entries are
        /// ignored. Callers also pass single-row lists to test rows one at a time.
        /// </summary>
        protected virtual bool OnRemoveItemCommandCanExecute(IList items)
        {
            return items.OfType<TWrapperItem>().Any(itm => TableBaseViewModel.CanRemoveItem(itm.ItemViewModel));
        }

        /// <summary>
        /// Clears the plain, front and rear highlight flags on every row.
        /// </summary>
        protected override void ResetGlobalStatus()
        {
            foreach (var wrapperInternalItem in InternalItems)
            {
                wrapperInternalItem.SetIsInGlobalStatus(false);
                wrapperInternalItem.SetIsInGlobalFrontStatus(false);
                wrapperInternalItem.SetIsInGlobalRearStatus(false);
            }
        }

        /// <summary>
        /// Sets each row's front and rear flags by equality with the given front and rear items, so
        /// one row can carry both flags when both arguments are the same item.
        /// </summary>
        protected override void UpdateGlobalStatus(TDataTableItem globalStatusContentFront, TDataTableItem globalStatusContentRear)
        {
            foreach (var wrapperInternalItem in InternalItems)
            {
                bool frontEquals = wrapperInternalItem.ItemViewModel.DataItem.Equals(globalStatusContentFront);
                bool rearEquals = wrapperInternalItem.ItemViewModel.DataItem.Equals(globalStatusContentRear);
                wrapperInternalItem.SetIsInGlobalFrontStatus(frontEquals);
                wrapperInternalItem.SetIsInGlobalRearStatus(rearEquals);
            }
        }

        /// <summary>
        /// Updates only the front flag on each row and leaves the rear flag as it was.
        /// </summary>
        protected override void UpdateGlobalStatusFront(TDataTableItem globalStatusContentFront)
        {
            foreach (var wrapperInternalItem in InternalItems)
            {
                bool frontEquals = wrapperInternalItem.ItemViewModel.DataItem.Equals(globalStatusContentFront);
                wrapperInternalItem.SetIsInGlobalFrontStatus(frontEquals);
            }
        }

        /// <summary>
        /// Updates only the rear flag on each row and leaves the front flag as it was.
        /// </summary>
        protected override void UpdateGlobalStatusRear(TDataTableItem globalStatusContentRear)
        {
            foreach (var wrapperInternalItem in InternalItems)
            {
                bool rearEquals = wrapperInternalItem.ItemViewModel.DataItem.Equals(globalStatusContentRear);
                wrapperInternalItem.SetIsInGlobalRearStatus(rearEquals);
            }
        }

        /// <summary>
        /// Sets the plain highlight flag on the one row whose data item equals the given item and
        /// clears it on all others.
        /// </summary>
        protected override void UpdateGlobalStatus(TDataTableItem globalStatusContentFront)
        {
            foreach (var wrapperInternalItem in InternalItems)
            {
                bool equals = wrapperInternalItem.ItemViewModel.DataItem.Equals(globalStatusContentFront);
                wrapperInternalItem.SetIsInGlobalStatus(equals);
            }
        }

        /// <summary>
        /// Flags every row whose data item equals any entry of the list; for a list holding items A
        /// and C, rows A and C are flagged and row B is cleared.
        /// </summary>
        protected override void UpdateGlobalStatus(IList<TDataTableItem> itemsInGlobalStatus)
        {
            foreach (TWrapperItem wrapperItem in InternalItems)
            {
                bool equals = itemsInGlobalStatus.Any(itm => wrapperItem.ItemViewModel.DataItem.Equals(itm));
                wrapperItem.SetIsInGlobalStatus(equals);
            }
        }

        /// <summary>
        /// Empty hook that runs after every change to InternalItems, so subclasses can show or hide
        /// columns depending on the rows.
        /// </summary>
        protected virtual void UpdateColumnVisibility()
        {
        }

        /// <summary>
        /// Starts from the kind mapped for the table kind; with no case in the switch, that kind is
        /// what is returned.
        /// </summary>
        private DrawingAttributeKind GetDrawingAttributeRearKind()
        {
            DrawingAttributeKind kindRear = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
            switch (TableBaseViewModel.TableKind)
            {
                // other version: TableKind.RuleFrontBarcode, RuleFrontClip, OtherGroup (no such kinds here)
                // case TableKind.RuleFrontBarcode:
                //     kindRear = DrawingAttributeKind.RuleBarcodeColorRear;
                //     break;
                // case TableKind.RuleFrontClip:
                //     kindRear = DrawingAttributeKind.RuleClipColorRear;
                //     break;
                // case TableKind.OtherGroup:
                //     kindRear = DrawingAttributeKind.ElementColorGroupColorRear;
                //     break;
            }
            return kindRear;
        }

        private static bool OnAddItemCommandCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Copying needs at least one wrapper row in the selection.
        /// </summary>
        private static bool OnCopyCommandCanExecute(IList parameter)
        {
            List<TWrapperItem> lst = parameter.OfType<TWrapperItem>().ToList();
            if (lst.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All selected rows are stored as one CopyPasteFormat saved to XML, under the subclass's
        /// clipboard format name, so paste can read them back as a group. A clipboard failure is
        /// swallowed and leaves the clipboard as it was.
        /// </summary>
        private void OnCopyCommandExecute(IList parameter)
        {
            List<TWrapperItem> lst = parameter.OfType<TWrapperItem>().ToList();

            //Groupe all items in to one single CopyPasteFormat object and store it in the clipboard.
            CopyPasteFormat<TDataTableItem> copyPasteFormat = new CopyPasteFormat<TDataTableItem>(WrapperType.MainItem);
            copyPasteFormat.Items = lst.Select(itm => itm.ItemViewModel.DataItem).ToList();
            YElement xml = copyPasteFormat.Save();
            try
            {
                Clipboard.SetData(GetCopyPasteFormat(), xml.ToString());
            }
            catch
            {
                //Nothing perhaps we try it the next time again...
            }
        }

        /// <summary>
        /// Moves the dragged row to the target row's position and renumbers every sortable row from
        /// 1 inside one transaction. For rows with indices 1 to 5, dropping row 2 on row 4 removes
        /// it to give [1,3,4,5], inserts it at index min(4-1, 4) = 3 to give [1,3,4,2,5], and
        /// renumbers to 1 to 5, so the dragged row gets index 4.
        /// </summary>
        private void OnDragDropRowCommandExecute(DropParameter item)
        {
            TWrapperItem sourceViewModel = item.SourceItem as TWrapperItem;
            if (sourceViewModel != null)
            {
                TWrapperItem targetViewModel = item.TargetItem as TWrapperItem;
                if (targetViewModel != null)
                {
                    using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined_ItemWillBeMoved);
                    List<TWrapperItem> lst = GetItemsForSorting().OrderBy(itm => itm.SortIndex).ToList();
                    lst.Remove(sourceViewModel);
                    // The clamps keep the insert position within 0 and the list length, even for a
                    // target SortIndex of 0 or one past the end.
                    int index = Math.Min(targetViewModel.SortIndex - 1, lst.Count);
                    index = Math.Max(0, index);
                    lst.Insert(index, sourceViewModel);

                    //Update the new index
                    for (ushort i = 0; i < lst.Count; i++)
                    {
                        lst[i].SortIndex = (ushort)(i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Rows the grid inserts without a view model are turned into real table items, and rows
        /// the grid removes are removed from the table when CanRemoveItem allows it. This path also
        /// runs for wrappers that OnItemsRemoved takes out of InternalItems.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (TWrapperItem itm in e.NewItems.OfType<TWrapperItem>())
                            {
                                if (itm.ItemViewModel == null)
                                {
                                    // Creates a data item for the empty row; if that addition
                                    // shows up as an Add on TableBaseViewModel.Items,
                                    // OnTableBaseItemsChanged fills this placeholder instead of
                                    // appending a new row.
                                    OnAddItemCommandExecute();
                                }
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (OnRemoveItemCommandCanExecute(e.OldItems))
                        {
                            OnRemoveItemCommandExecute(e.OldItems);
                        }
                    }
                    break;
            }
            // Runs after every action type, including Reset, Replace and Move.
            UpdateColumnVisibility();
        }

        private bool OnPasteAsNewItemCommandCanExecute(object parameter)
        {
            return Clipboard.ContainsData(GetCopyPasteFormat());
        }

        /// <summary>
        /// Reads the clipboard XML and loads it against the current data table; each loaded item is
        /// copied into a freshly created item and added, all inside one transaction. Each added row
        /// is selected in turn, so the last pasted row ends up selected and in view.
        /// </summary>
        private void OnPasteAsNewItemCommandExecute()
        {
            CopyPasteFormat<TDataTableItem> copyPasteFormat = null;
            if (Clipboard.ContainsData(GetCopyPasteFormat()))
            {
                copyPasteFormat = new CopyPasteFormat<TDataTableItem>(WrapperType.MainItem);
            }

            if (copyPasteFormat != null)
            {
                YElement node = YElement.Parse((string)Clipboard.GetData(GetCopyPasteFormat()));
                if (copyPasteFormat.Load(node, TableBaseViewModel.DataTable))
                {
                    using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined_pattern_was_modified);
                    foreach (var itm in copyPasteFormat.Items)
                    {
                        TDataTableItem newItem = TableBaseViewModel.CreateItem();
                        itm.CopyTo(newItem);
                        TItemViewModel newItemViewModel = TableBaseViewModel.AddItem(newItem);
                        if (newItemViewModel != null)
                        {
                            TWrapperItem item = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                            SelectAndScrollToItem(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pasting onto rows needs at least one selected wrapper row and clipboard data in this
        /// table's format.
        /// </summary>
        private bool OnPasteCommandCanExecute(IList parameter)
        {
            List<TWrapperItem> lst = parameter.OfType<TWrapperItem>().ToList();
            if (lst.Count == 0)
            {
                return false;
            }

            return Clipboard.ContainsData(GetCopyPasteFormat());
        }

        /// <summary>
        /// Overwrites the selected rows with the clipboard items in order and starts again from the
        /// first clipboard item when the selection is longer. With two clipboard items and five
        /// selected rows, the rows receive items 0, 1, 0, 1 and 0. Nothing changes when Load fails.
        /// </summary>
        private void OnPasteCommandExecute(IList parameter)
        {
            List<TWrapperItem> lst = parameter.OfType<TWrapperItem>().ToList();
            CopyPasteFormat<TDataTableItem> copyPasteFormat = new CopyPasteFormat<TDataTableItem>(WrapperType.MainItem);
            YElement node = YElement.Parse((string)Clipboard.GetData(GetCopyPasteFormat()));
            if (copyPasteFormat.Load(node, TableBaseViewModel.DataTable))
            {
                using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined_TableContentPasted);
                int i = 0;
                foreach (TWrapperItem wrapper in lst)
                {
                    TDataTableItem itm = copyPasteFormat.Items[i];

                    i = i + 1 < copyPasteFormat.Items.Count ? i + 1 : 0;

                    CopyDataItemToItem(itm, wrapper);
                }
            }
        }

        internal abstract void CreateColumns();

        /// <summary>
        /// Called by paste for each selected row to copy one clipboard item onto that row's data.
        /// </summary>
        protected abstract void CopyDataItemToItem(TDataTableItem clipboardItem, TWrapperItem wrapperItem);

        /// <summary>
        /// The same format name is used to write and read the clipboard, so copy and paste only
        /// work between tables that return the same string.
        /// </summary>
        protected abstract string GetCopyPasteFormat();

        /// <summary>
        /// The rows that drag-and-drop renumbers and GetMaxSortIndex reads.
        /// </summary>
        protected abstract IList<TWrapperItem> GetItemsForSorting();

        /// <summary>
        /// Creates the wrapper for a view model that found no placeholder row; the caller inserts
        /// it into InternalItems.
        /// </summary>
        protected abstract TWrapperItem OnItemAdded(TItemViewModel newItem);

        /// <summary>
        /// Called after a placeholder row has received its view model.
        /// </summary>
        protected abstract void SetParentToItem(TWrapperItem newWrapper);

        /// <summary>
        /// Each row is checked on its own, so a mixed selection removes only the rows the table
        /// allows, and all removals share one transaction.
        /// </summary>
        private void OnRemoveItemCommandExecute(IList parameter)
        {
            List<TWrapperItem> lst = parameter.OfType<TWrapperItem>().Where(itm => OnRemoveItemCommandCanExecute(new List<TWrapperItem> { itm })).ToList();
            using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined_pattern_was_modified);
            foreach (TWrapperItem itm in lst)
            {
                TableBaseViewModel.RemoveItem(itm.ItemViewModel);
            }
        }

        private void OnRemoveUnusedEntriesCommandExecute()
        {
            // The ToList snapshot keeps the loop valid if removing items shrinks InternalItems.
            foreach (TWrapperItem itm in InternalItems.Where(itm => itm.CanBeRemovedFromDataTable).ToList())
            {
                TableBaseViewModel.RemoveItem(itm.ItemViewModel);
            }
        }

        private bool OnRemoveUnusedEntriesCommandCanExecute(object parameter)
        {
            return InternalItems.FirstOrDefault(itm => itm.CanBeRemovedFromDataTable) != null;
        }

        #endregion Commands

        #endregion Methods

        #endregion protected
    }

}
