/*
 * Drives the color combination table. It wraps each combination item of the table view model in a
 * row wrapper and exposes the rows through a ListCollectionView that sorts live by key and filters
 * live by visibility. It also defines the grid's four columns. Grid selection is reduced to one
 * SelectedItem, which feeds ColorCombinationSelectedItemViewModel and is raised through
 * SelectedItemChanged after every selection change. New combinations are prefilled with the colors
 * the selected single pattern uses, and removal is blocked whenever every row is selected. Cleanup
 * releases the detail view model before the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Events;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Controls;
using Phx.Components.UI.VmControls.Common.ProjectSettingsManager;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tools;
using Phx.Components.UI.VmControls.Common.Tools.ClipboardSupport;
using Phx.Components.UI.VmControls.Common.Tools.Translations;
using Phx.Components.UI.VmControls.pch;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Common.Settings.Language;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableContainer;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.ViewModelFactory.Tools;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorCombination;

public class TableColorCombinationControlViewModel : TableBaseControlViewModel<ITableRefColorCombination, ITableItemRefColorCombination,
                                                        ITableItemColorCombinationViewModel, TableItemColorCombinationWrapperViewModel>, ICleanup
{

    #region Enums

    /// <summary>
    /// Identifiers of the four grid columns, passed to the column wrappers in CreateColumns.
    /// </summary>
    private enum ColorCombinationColumns
    {
        Key,
        Description,
        YarnCollection,
        Rating
    }

    #endregion

    #region Private Fields

    private TableDataGridBase dataGridControl;
    private TableItemColorCombinationWrapperViewModel selectedItem;
    /// <summary>
    /// Holds the SelectedItemChanged handlers; it is raised only from OnSelectedItemChanged.
    /// </summary>
    private readonly UiWeakEvent selectedItemChangedWeakEvent = new();

    #endregion

    #region Constructor

    /// <summary>
    /// ColorCombinationSelectedItemViewModel must be created before anything sets SelectedItem,
    /// because that setter calls Update2 on it without a null check.
    /// </summary>
    public TableColorCombinationControlViewModel(ITableColorCombinationViewModel tableBaseViewModel, ISinglePatternDataViewModel selectedSinglePatternDataViewModel) : base(tableBaseViewModel) {
            
        SelectedSinglePatternDataViewModel = selectedSinglePatternDataViewModel;
        ListCollectionView = new ListCollectionView(InternalItems);            
        if (ListCollectionView.CanChangeLiveSorting) {
            // When a row's Key changes, the view re-sorts that row without a manual refresh; this
            // is applied only if the view supports live sorting.
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.Key));
            ListCollectionView.IsLiveSorting = true;
        }
            
        if (ListCollectionView.CanChangeLiveFiltering) {                
            // Rows are re-run through the view's filter whenever their IsVisible changes.
            ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => DummyItem.IsVisible));
            ListCollectionView.IsLiveFiltering = true;
            }

        ColorCombinationSelectedItemViewModel = new ColorCombinationSelectedItemViewModel(this.PatternProjectDataViewModel, this, null);
            
        // Passes every item already in the table to the collection-changed handler as an Add, so
        // existing items go through the same path as later additions.
        OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
        CreateColumns();
        // Adding is enabled only while the color schema table has at least one item.
        AddNewItemCommand = new ActionCommand(OnAddNewItemCommandExecute, OnAddNewItemCommandCanExecute);
    }

    #endregion
        
    #region Events


    public event EventHandler<EventArgs<TableItemColorCombinationWrapperViewModel>> SelectedItemChanged {
        add => selectedItemChangedWeakEvent.Add(value);
        remove => selectedItemChangedWeakEvent.Remove(value);
    }

    #endregion

    #region Public Properties

    public ActionCommand AddNewItemCommand { get; }

    public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel { get; }

    /// <summary>
    /// Attaching a grid hands it PreviewDeleteItemsProperty as its delete preview; assigning the
    /// same grid again does nothing.
    /// </summary>
    public TableDataGridBase DataGridControl {
        get => dataGridControl;
        set {
            if (!object.Equals(DataGridControl, value)) {
                dataGridControl = value;
                dataGridControl.PreviewDeleteItems = PreviewDeleteItemsProperty;
            }
        }
    }

    /// <summary>
    /// Setting a different row pushes its data item, or null, into
    /// ColorCombinationSelectedItemViewModel and raises property change; setting the same row does
    /// nothing.
    /// </summary>
    public TableItemColorCombinationWrapperViewModel SelectedItem
    {
        get => selectedItem;
        private set {
            if (SelectedItem != value) {
                selectedItem = value;
                ColorCombinationSelectedItemViewModel.Update2(selectedItem?.ItemViewModel.DataItem);
                OnAutoPropertyChanged();
            }
        }
    }

    public ColorCombinationSelectedItemViewModel ColorCombinationSelectedItemViewModel { get; set; }

    /// <summary>
    /// Only selected grid rows that are color combination wrappers; any other objects in the
    /// selection are skipped.
    /// </summary>
    public IEnumerable<TableItemColorCombinationWrapperViewModel> SelectedItems => SelectedDataGridItems.OfType<TableItemColorCombinationWrapperViewModel>();

    public ListCollectionView ListCollectionView { get; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Lets callers raise SelectedItemChanged with the current SelectedItem without any selection
    /// change.
    /// </summary>
    public void FireSelectedItemChanged()
    {
        OnSelectedItemChanged();
    }

    /// <summary>
    /// Releases the selected-item detail view model before the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
        ColorCombinationSelectedItemViewModel.Cleanup();
        base.Cleanup();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// After the base handles the language change, the attached grid, if any, is told the
    /// translation changed.
    /// </summary>
    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        DataGridControl?.TranslationChanged();
    }

    /// <summary>
    /// Each item must be removable by the table, and the selection must not cover every row. With 3
    /// rows and all 3 selected, the command is disabled, so it never empties the table.
    /// </summary>
    protected override bool OnRemoveItemCommandCanExecute(IList items) {
        return items.OfType<TableItemColorCombinationWrapperViewModel>().All(itm => TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) && itm.ParentViewModel.SelectedDataGridItems.Count != itm.ParentViewModel.InternalItems.Count);
    }

    #endregion

    #region Private Methods

    private bool OnAddNewItemCommandCanExecute(object obj) {
        return PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any();
    }

    /// <summary>
    /// The new combination gets one yarn entry for each color-table item whose key the selected
    /// single pattern uses, with none marked as main color. Entries point at the first color
    /// schema, or at Key16(0) when the schema table is empty.
    /// </summary>
    private void OnAddNewItemCommandExecute() {
        ITableItemRefColorCombination newItem = TableBaseViewModel.CreateItem();

        if (PatternProjectDataViewModel.TableColorSchemaViewModel.Items.Any()) {
            ITableItemColorSchemaViewModel firstItem = PatternProjectDataViewModel.TableColorSchemaViewModel.Items.First();
            List<Key16> usedKeys = SelectedSinglePatternDataViewModel.SinglePattern.UsedInformation.GetUsedTableKeys(TableKind.Color).ToList();
            foreach (var itm in PatternProjectDataViewModel.TableColorViewModel.Items.Where(itm => usedKeys.Contains(itm.Key)).ToList()) {
                var newItem2 = new YarnColorCombinationItem() {IsMainColor = false, ColorSchemaKey = firstItem.Key, YarnColorKey = itm.Key};
                newItem.Add(newItem2);
            }
        }
        else
        {
            List<Key16> usedKeys = SelectedSinglePatternDataViewModel.SinglePattern.UsedInformation.GetUsedTableKeys(TableKind.Color).ToList();
            foreach (var itm in PatternProjectDataViewModel.TableColorViewModel.Items.Where(itm => usedKeys.Contains(itm.Key)).ToList()) {
                var newItem2 = new YarnColorCombinationItem() {IsMainColor = false, ColorSchemaKey = new Key16(0), YarnColorKey = itm.Key};
                newItem.Add(newItem2);
            }
        }

        var newItemViewModel = TableBaseViewModel.AddItem(newItem);
        // scroll to the new viewmodel and set it to SelectedItem - but only if it exists - the user may cancel the dialog
        if (newItemViewModel != null) {
            // The new row is found by matching its item view model among the wrappers.
            TableItemColorCombinationWrapperViewModel newItemWrapper = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
            if (newItemWrapper != null) {
                SelectAndScrollToItem(newItemWrapper);
            }
        }
    }

    /// <summary>
    /// A single selected row becomes SelectedItem if it has an item view model; otherwise the
    /// previous one stays. With cell selection, cells are grouped by row: cells all in row A select
    /// A, while cells spread over rows A and B clear the selection. No rows and no cells also clear
    /// it. SelectedItemChanged fires every time, even when SelectedItem did not change.
    /// </summary>
    protected override void SelectionChanged()
    {
        _ = SelectedItems.Select(item => item.ItemViewModel.DataItem).ToArray();
            
        if (SelectedDataGridItems.Count == 1) {                
            SetSelectedItem(SelectedDataGridItems[0] as TableItemColorCombinationWrapperViewModel);
        }                        
        else if(SelectedDataGridCells.Count > 0) {
            List<object> selectedItemsWrapper = SelectedDataGridCells.GroupBy(cell => cell.Item).Select(res =>res.Key).ToList();
            if (selectedItemsWrapper.Count == 1) {
                if (selectedItemsWrapper.First() is TableItemColorCombinationWrapperViewModel vm) {
                    SelectedItem = vm;
                }
            }
            else {
                ResetSelectedItem();
            }                
        }
        else {
            ResetSelectedItem();
        }

        OnSelectedItemChanged();
    }

    /// <summary>
    /// Key is read-only, hidden from the header context menu and shown according to
    /// IsKeyColumnShown. The yarn column renders through a data template and can be neither sorted
    /// nor copied.
    /// </summary>
    internal sealed override void CreateColumns() {
        ColumnsSource.Add(new TextColumnPropertyWrapper(ColorCombinationColumns.Key) {Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key), CellProperties = {CanUserEdit = false}, ColumnProperties = {LocalizedName = "KEY", TranslationToolTipKey = "Key", IsAvailableInHeaderContextMenu = false, IsVisible = IsKeyColumnShown}});
        ColumnsSource.Add(new TextColumnPropertyWrapper(ColorCombinationColumns.Description) {Binding = Property.NameOf(() => DummyItem.ItemViewModel.Description), ColumnProperties = {TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables"}});
        ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(ColorCombinationColumns.YarnCollection) {CustomDataTemplate = DataGridCellDataTemplateResource.YarnCollectionDataTemplate, ColumnProperties = {TranslationKey = "YarnsHeaderTables", TranslationToolTipKey = "YarnsTooltipTables", CanUserSort = false, CanCopyContent = false}});
        ColumnsSource.Add(new RatingColumnPropertyWrapper(ColorCombinationColumns.Rating) {Binding = Property.NameOf(() => DummyItem.ItemViewModel.Rating), ColumnProperties = {TranslationKey = "RatingHeaderTables", TranslationToolTipKey = "RatingTooltipTables"}});
    }

    /// <summary>
    /// Pasting onto an existing row copies only its description.
    /// </summary>
    protected override void CopyDataItemToItem(ITableItemRefColorCombination clipboardItem, TableItemColorCombinationWrapperViewModel wrapperItem) {
        wrapperItem.ItemViewModel.Description = clipboardItem.Description;
    }

    protected override string GetCopyPasteFormat() {
        return "TableColorIndex";
    }

    /// <summary>
    /// Returns a new list, so the caller can reorder it without touching InternalItems.
    /// </summary>
    protected override IList<TableItemColorCombinationWrapperViewModel> GetItemsForSorting()
    {
        return InternalItems.ToList();
    }

    /// <summary>
    /// Builds the row wrapper for an added item view model, with this table as its parent.
    /// </summary>
    protected override TableItemColorCombinationWrapperViewModel OnItemAdded(ITableItemColorCombinationViewModel newItem) {
        return new TableItemColorCombinationWrapperViewModel(this, newItem);
    }

    protected override void SetParentToItem(TableItemColorCombinationWrapperViewModel newWrapper) {
        newWrapper.SetParent(this);
    }

    private void ResetSelectedItem()
    {
        SelectedItem = null;
    }

    private void OnSelectedItemChanged()
    {
        selectedItemChangedWeakEvent.FireEvent(this, new EventArgs<TableItemColorCombinationWrapperViewModel>(SelectedItem));
    }

    /// <summary>
    /// Ignores null rows and wrappers without an item view model, so the current selection stays.
    /// </summary>
    private void SetSelectedItem(TableItemColorCombinationWrapperViewModel item)
    {
        if (item?.ItemViewModel != null)
        {
            SelectedItem = item;
        }
    }

    #endregion


}
