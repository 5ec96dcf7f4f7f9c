/*
 * Maintains the grid view model for the Yc table. It mirrors the items of the order's
 * TableYcViewModel into YcItems as wrapper objects and shows them through a filtered
 * ListCollectionView with a fixed set of column definitions. Add and Remove notifications on the
 * source collection, together with per-item ItemChanged events, keep YcItems in step, and
 * ItemsFilter decides which wrappers appear. Grid selection from the base class flows through
 * SelectionChanged into SelectedYc, which scrolls the chosen row into view. Columns are built
 * once, after item mirroring and the collection view are set up.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Boomerang.Basics.ApplicationLanguage;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Extensions;
using Dalranix.Cps.Help.Core;

namespace Phx.Components.UI.VmControls.Common.Tables.Yc;

[HelpTopic(HelpTopicId.YarnCarrierTable)]
public class TableYcControlViewModel : TableBaseControlViewModel
{
    public static string CopyPasteFormatString => "Table_ShapeMark";

    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = [];

    public TableYcControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
        IOrderDataViewModel orderDataViewModel) :
        base(patternProjectDataViewModel)
    {
        TableYcViewModel = orderDataViewModel.TableYcViewModel;
        OrderDataViewModel = orderDataViewModel;
        YcItems = new ObservableCollection<TableItemYcWrapperViewModel>();
        // The handler is subscribed first, and then the current items are replayed as one Add
        // event, so YcItems starts with one wrapper per existing item. YcItems must already exist
        // here because the replay adds to it.
        TableYcViewModel.Items.AddCollectionChanged(OnTableItemCollectionChanged);
        OnTableItemCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)TableYcViewModel.Items));
        TableYcViewModel.ItemChanged += TableYcViewModelOnItemChanged;
        // The view filters YcItems with ItemsFilter. A hidden wrapper stays in YcItems and can
        // reappear when the view is refreshed.
        CollectionView = new ListCollectionView(YcItems)
        {
            Filter = ItemsFilter
        };
        ResetSortCommand = new ActionRibbonCommand(OnResetSortCommandExecute)
        {
            LabelTranslationKey = nameof(TranslationKeys.Table_ResetColumnSort)
        };
        CreateColumns();
    }

    public IOrderDataViewModel OrderDataViewModel { get; }

    protected virtual void OnResetSortCommandExecute()
    {
        CurrentDataGrid?.Columns.ForEach(itm => itm.SortDirection = null);
    }

    public ActionRibbonCommand ResetSortCommand { get; }

    public ITableYcViewModel TableYcViewModel { get; }

    public ListCollectionView CollectionView { get; }

    /// <summary>
    /// Backing store for SelectedYc. Its setter is private, so outside code has to go through
    /// SelectedYc, which also scrolls.
    /// </summary>
    public TableItemYcWrapperViewModel InternalSelectedYc { get; private set; }

    public TableItemYcWrapperViewModel SelectedYc
    {
        get => this.InternalSelectedYc;
        // On a real change the wrapper is stored, scrolled to when not null, and listeners are
        // notified for both selection properties.
        set
        {
            if (InternalSelectedYc != value)
            {
                InternalSelectedYc = value;

                if (value!=null)
                {
                    ScrollToItem(value);
                }

                base.OnAutoPropertyChanged();
                OnPropertyChanged(() => this.InternalSelectedYc);
            }

            // This runs outside the change check, so assigning the wrapper that is already
            // selected still scrolls it into view.
            if (value != null)
            {
                ScrollToItem(value);
            }
        }
    }
    /// <summary>
    /// Holds one wrapper per mirrored item, including those the filter hides. The grid reads it
    /// only through CollectionView.
    /// </summary>
    public ObservableCollection<TableItemYcWrapperViewModel> YcItems { get; }

    protected override void SelectionChanged()
    {
        // Selection is not recomputed while a new row is pending in the collection view.
        if (!CollectionView.IsAddingNew)
        {
            UpdateSelectedShapeLineItem();
        }
    }

    /// <summary>
    /// Passes only wrappers whose item is used and has a non-zero left width, right width or NCC
    /// value. For example, IsUsed true with both widths 0 and NCCValue 3 is shown, while the same
    /// item with NCCValue 0 is hidden. Other objects, and items with IsUsed false, never pass.
    /// </summary>
    bool ItemsFilter(object o) =>
        o is TableItemYcWrapperViewModel { ItemViewModel.IsUsed: true } tableItemViewModel
        && (tableItemViewModel.ItemViewModel.EngagingWidthLeft != 0 || tableItemViewModel.ItemViewModel.EngagingWidthRight != 0 || tableItemViewModel.ItemViewModel.NCCValue != 0);

    /// <summary>
    /// Matches the changed item to its wrapper by Key.Key, not by object equality.
    /// </summary>
    void TableYcViewModelOnItemChanged(object sender, EventArgs<ITableItemYcViewModel, Data.PatternData.Tables.TableItemRefYcProperties> e)
    {
        var tableItemViewModel = YcItems.FirstOrDefault(itm => itm != null && itm.ItemViewModel.Key.Key == e.FirstArgument.Key.Key);

        if (tableItemViewModel != null)
        {
            // A known item with zero left width that is not used is removed from YcItems entirely
            // rather than only filtered out.
            if (tableItemViewModel.ItemViewModel.EngagingWidthLeft == 0 && !tableItemViewModel.ItemViewModel.IsUsed)
            {
                YcItems.Remove(tableItemViewModel);

            }
            else
            {
                // ListCollectionView.Refresh throws during an AddNew or EditItem transaction, so
                // the open edit is ended first.
                if (CollectionView.IsEditingItem || CollectionView.IsAddingNew)
                {
                    CommitTableEditBeforeClose();
                }

                // Refresh re-runs ItemsFilter, so changes to IsUsed, the widths or the NCC value
                // show or hide the row.
                CollectionView.Refresh();
            }
        }
        else
        {
            // An unknown item gets a wrapper only when its left width is non-zero and it is valid
            // for the current machine. Otherwise the event is ignored.
            if (e.FirstArgument.EngagingWidthLeft != 0&& e.FirstArgument.IsValidForCurrentMachine)
            {
                TableItemYcWrapperViewModel newYc = new(this, e.FirstArgument);
                YcItems.Add(newYc);
            }
        }
    }

    void CreateColumns()
    {
        // The key column is visible only to users who hold the BackendManagerMachinesMask right.
        bool isRightGranted = AccessSecurity.IsRightGranted(SecurityRights.BackendManagerMachinesMask);
        // dummyItem is never assigned. It only gives a type to the lambdas passed to
        // Property.NameOf for the binding paths.
        TableItemYcWrapperViewModel dummyItem = null;
        ColumnsSource.Add(new TextColumnPropertyWrapper(YcColumns.Key)
        {
            Binding= Property.NameOf(() => dummyItem.ItemViewModel.Key),
            CellProperties = {CanUserEdit=false},
            ColumnProperties =
            {
                CanUserSort=false,
                IsVisible = isRightGranted,
                LocalizedName="KEY",
                TranslationToolTipKey="KeyTooltip",
                IsAvailableInHeaderContextMenu = false
            }});
        ColumnsSource.Add(new TextColumnPropertyWrapper(YcColumns.Name)
        {
            Binding= Property.NameOf(() => dummyItem.YarnCarrierSintralName),
            CellProperties = {CanUserEdit=false},
            ColumnProperties =
            {
                TranslationKey=nameof(TranslationKeys.Table_Yc_Column_YarnCarrierSintralName_Header),
                TranslationToolTipKey=nameof(TranslationKeys.Table_Yc_Column_YarnCarrierSintralName_ToolTip)
            }});
        // Left width is edited in millimetres through EngagingWidthLeftInMM, while ItemsFilter and
        // the change handler test the raw EngagingWidthLeft. The cell is enabled row by row
        // through CanEditEngagingWidth.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(YcColumns.EngagingWidthLeft)
        {
            Binding= Property.NameOf(() => dummyItem.ItemViewModel.EngagingWidthLeftInMM),
            DecimalPlaces = 1,
            CanBeNull=false,
            MaxValue = 35,
            MinValue = 11.5,
            StepSize=0.5,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.CanEditEngagingWidth)
            },
            ColumnProperties =
            {
                CanUserSort=false,
                TranslationKey=nameof(TranslationKeys.Table_Yc_Column_EngagingWidthLeft_Header),
                TranslationToolTipKey=nameof(TranslationKeys.Table_Yc_Column_EngagingWidthLeft_ToolTip),
            }});
        ColumnsSource.Add(new NumberColumnPropertyWrapper(YcColumns.EngagingWidthRight)
        {
            Binding= Property.NameOf(() => dummyItem.ItemViewModel.EngagingWidthRightInMM),
            DecimalPlaces = 1,
            CanBeNull=false,
            MaxValue = 35,
            MinValue = 11.5,
            StepSize = 0.5,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.CanEditEngagingWidth)
            },
            ColumnProperties =
            {
                CanUserSort=false,
                TranslationKey=nameof(TranslationKeys.Table_Yc_Column_EngagingWidthRight_Header),
                TranslationToolTipKey=nameof(TranslationKeys.Table_Yc_Column_EngagingWidthRight_ToolTip),
            }});
        // NCC value is a whole number edited in steps of 1. Unlike the width columns, it has no
        // per-row enabling binding.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(YcColumns.NCCValue)
        {
            Binding= Property.NameOf(() => dummyItem.ItemViewModel.NCCValue),
            DecimalPlaces = 0,
            CanBeNull=false,
            MaxValue = 25,
            MinValue = -25,
            StepSize = 1,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right
            },
            ColumnProperties =
            {
                CanUserSort=false,
                TranslationKey=nameof(TranslationKeys.Table_Yc_Column_NCCValue_Header),
                TranslationToolTipKey=nameof(TranslationKeys.Table_Yc_Column_NCCValue_ToolTip),
            }});
        // Description binds through CurrentNodeViewModel, the main node captured when the wrapper
        // was built.
        ColumnsSource.Add(new TextColumnPropertyWrapper(YcColumns.Description)
        {
            Binding= Property.NameOf(() => dummyItem.CurrentNodeViewModel.Description),
            ColumnProperties =
            {
                TranslationKey=nameof(TranslationKeys.DescriptionHeaderTables),
                TranslationToolTipKey=nameof(TranslationKeys.DescriptionTooltipTables)
            }});
    }

    /// <summary>
    /// Only Add and Remove are handled. Replace, Move and Reset notifications leave YcItems
    /// unchanged.
    /// </summary>
    void OnTableItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    // Each added item gets a wrapper without the checks used in
                    // TableYcViewModelOnItemChanged, so hiding is left to ItemsFilter.
                    foreach (var item in e.NewItems.OfType<ITableItemYcViewModel>())
                    {
                        TableItemYcWrapperViewModel newTableItemYcWrapperViewModel = new(this, item);
                        YcItems.Add(newTableItemYcWrapperViewModel);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems.OfType<ITableItemYcViewModel>())
                    {
                        // Removal matches items by Equals, unlike the key comparison used for item
                        // changes. An item that has no wrapper is skipped.
                        TableItemYcWrapperViewModel removeItem = YcItems.FirstOrDefault(itm => itm != null && itm.ItemViewModel.Equals(item));
                        if (removeItem != null)
                        {
                            YcItems.Remove(removeItem);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Derives SelectedYc from the grid. A single selected row wins; otherwise the selected cells
    /// decide.
    /// </summary>
    void UpdateSelectedShapeLineItem()
    {
        if (SelectedDataGridItems.Count == 1)
        {
            SelectedYc = SelectedDataGridItems[0] as TableItemYcWrapperViewModel;
        }
        else if (SelectedDataGridCells.Count > 0)
        {
            // Selected cells are grouped by their row. For example, three cells in one row give
            // one group and select that row, while cells spread over two rows give two groups and
            // clear the selection.
            var selectedRows = SelectedDataGridCells.GroupBy(cell => cell.Item).Select(res => res.Key).ToList();
            if (selectedRows.Count == 1)
            {
                SelectedYc = selectedRows.First() as TableItemYcWrapperViewModel;
                return;
            }
            SelectedYc = null;
        }
        else
        {
            SelectedYc = null;
        }
    }

    enum YcColumns
    {
        Key,
        EngagingWidthLeft,
        EngagingWidthRight,
        NCCValue,
        Description,
        Name
    }
}
