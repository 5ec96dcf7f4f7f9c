/*
 * Shows one list of yarn measure wheel items in two filtered grids, left items and right items,
 * and sorts both by wheel number with each main item ahead of its single-pattern entries. The
 * constructor first refreshes the table through an injected service. It then builds two
 * ListCollectionViews over the shared InternalItems and hooks single-pattern and machine change
 * events. After that it builds the columns and fills the YC and YCU choice lists. Columns go into
 * ColumnsSource and into a parallel set in ColumnsSourceLeft, and UpdateColumnVisibility changes
 * both sets together. Cleanup detaches the event handlers, and the copy hooks move description,
 * correction, YCU and carrier key from clipboard nodes onto the target item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Business.DO;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnitProg;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.UiWizard;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel;
/// <summary>
/// ViewModel which contains all information and logic for a YarnMeasureWheel Table
/// </summary>
[HelpTopic(HelpTopicId.YarnMeasureWheelTable)]
public class TableYarnMeasureWheelControlViewModel : TableBaseControlViewModel<ITableRefYarnMeasureWheel, ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel, ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel, TableItemYarnMeasureWheelWrapperViewModel>
{
    #region Enums

    /// <summary>
    /// Defines all inherited columns which are available in the Table
    /// </summary>
    private enum YarnMeasureWheelColumns
    {
        /// <summary>
        /// IsShownSubItemsColumn
        /// </summary>
        IsShownSubItems,

        /// <summary>
        /// Key
        /// </summary>
        Key,

        /// <summary>
        /// Single Pattern
        /// </summary>
        SinglePattern,

        /// <summary>
        /// MainIndexColumn
        /// </summary>
        MainIndex,

        /// <summary>
        /// YC Column
        /// </summary>
        Yc,

        /// <summary>
        /// Ycu column
        /// </summary>
        Ycu,

        /// <summary>
        /// YC color
        /// </summary>
        YcColor,

        /// <summary>
        /// Ycu color
        /// </summary>
        YcuColor,

        /// <summary>
        /// Correction
        /// </summary>
        Correction,

        /// <summary>
        /// DescriptionColumn
        /// </summary>
        Description,
    }
    #endregion

    #region Fields
    /// <summary>
    /// Set once in the constructor and read by CreateColumns. When true, the grids get two
    /// correction columns, one per side, and no description column. When false, they get a
    /// description column and no correction.
    /// </summary>
    private readonly bool showCorrection;

    #endregion

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="TableYarnMeasureWheelControlViewModel"/> class.
    /// </summary>
    /// <param name="tableYarnMeasureWheelViewModel">The table data.</param>
    /// <param name="showCorrection">if set to <c>true</c> [show correction].</param>
    public TableYarnMeasureWheelControlViewModel(ITableYarnMeasureWheelViewModel tableYarnMeasureWheelViewModel, bool showCorrection = false)
        : base(tableYarnMeasureWheelViewModel)
    {
        // This must be assigned before CreateColumns runs further down, because that method reads
        // it to decide which trailing columns to build.
        this.showCorrection = showCorrection;
        // Read table data when instance is created
        OnRefreshTableCommandExecute();

        // Use just one ItemList but with several user filters
        LeftListCollectionView = new ListCollectionView(InternalItems) { Filter = LeftCollectionFilter };
        // Both views share the same InternalItems. The left view keeps wrappers whose item has
        // IsLeft set and the right view keeps those with IsRight set, and both also apply the base
        // item filter. An item that has neither flag set appears in neither grid.
        RightListCollectionView = new ListCollectionView(InternalItems) { Filter = RightCollectionFilter };

        // When there is no pattern collection, no handlers are attached and TableYcViewModel stays
        // null. In that case PossibleYcViewModels becomes an empty list further down.
        if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
            // The handler is called once by hand so that TableYcViewModel and the YC choices match
            // the single pattern already current at construction. The handler ignores the event
            // argument and reads the current single pattern itself.
            OnCurrentSinglePatternChanged(PatternProjectDataViewModel, new EventArgs<ISinglePatternDataViewModel>(PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel));

            // On every machine exchange the column visibility is recomputed, because the YCU
            // column depends on the machine's IsADF attribute.
            PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += MachineDataViewModelOnMachineExchanged;
        }

        // Replays the table's current Items as a single Add notification, so items already present
        // go through the same handler as items added later.
        OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

        // Columns are built only after the items have been processed and the machine data is
        // reachable. UpdateColumnVisibility, which CreateColumns calls at its end, checks the
        // items for single-pattern entries and reads the machine type.
        CreateColumns();

        RefreshTableCommand = new ActionCommand(OnRefreshTableCommandExecute);
        RemoveUnusedEntriesCommand = new ActionCommand(OnRemoveUnusedEntriesCommandExecute);

        // Carriers with BasePosition 0 are left out of the choice list. The list is taken from
        // the YC table current at construction time and rebuilt when that table changes.
        PossibleYcViewModels = TableYcViewModel?.Items.Where(x => x.BasePosition != 0) ?? new List<ITableItemYcViewModel>();
        // Fills PossibleYcViewModelsForYcu with the fixed 32 YCU entries used by the YCU combo
        // box.
        CreateYcuList();

        if (LeftListCollectionView.CanChangeLiveSorting)
        {
            // With live sorting, a change to YarnMeasureWheelNumber moves the row at once, without
            // waiting for a view refresh.
            LeftListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber));
            LeftListCollectionView.IsLiveSorting = true;
        }

        if (LeftListCollectionView.CanChangeLiveFiltering)
        {
            // Registers, through the base helper, the properties whose changes make the view run
            // its filter again while the grid is live.
            AddTestFilterLiveFilterProperties(LeftListCollectionView);

            LeftListCollectionView.IsLiveFiltering = true;
        }

        if (RightListCollectionView.CanChangeLiveSorting)
        {
            RightListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber));
            RightListCollectionView.IsLiveSorting = true;
        }

        if (RightListCollectionView.CanChangeLiveFiltering)
        {
            AddTestFilterLiveFilterProperties(RightListCollectionView);

            RightListCollectionView.IsLiveFiltering = true;
        }

        // The primary sort is by wheel number ascending. The secondary sort is IsMainItem
        // descending, so true comes before false and, for example, the main entry of wheel 3 is
        // listed above the single-pattern entries of wheel 3.
        LeftListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber), ListSortDirection.Ascending));
        LeftListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.IsMainItem), ListSortDirection.Descending));

        RightListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber), ListSortDirection.Ascending));
        RightListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.IsMainItem), ListSortDirection.Descending));
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the columns source left.
    /// </summary>
    /// <value>The columns source left.</value>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSourceLeft { get; private set; }

    /// <summary>
    /// Gets the left list collection view.
    /// </summary>
    /// <value>The left list collection view.</value>
    public ListCollectionView LeftListCollectionView { get; }

    /// <summary>
    /// Gets the right list collection view.
    /// </summary>
    /// <value>The right list collection view.</value>
    public ListCollectionView RightListCollectionView { get; }

    /// <summary>
    /// Gets the table YC view model.
    /// </summary>
    /// <value>The table YC view model.</value>
    public ITableYcViewModel TableYcViewModel { get; private set; }

    /// <summary>
    /// Gets or sets the possible YC view models.
    /// </summary>
    /// <value>The possible YC view models.</value>
    public IEnumerable<ITableItemYcViewModel> PossibleYcViewModels { get; set; }

    /// <summary>
    /// Gets or sets the possible YC ViewModels for YCU.
    /// </summary>
    /// <value>The possible YC ViewModels for YCU.</value>
    public IEnumerable<YcuInfo> PossibleYcViewModelsForYcu { get; set; }

    /// <summary>
    /// Gets the refresh table command.
    /// </summary>
    /// <value>The refresh table command.</value>
    public ActionCommand RefreshTableCommand { get; }

    /// <summary>
    /// Automatically removes Table entries no longer referenced in threads and yarn carriers carrying other.
    /// </summary>
    public ActionCommand RemoveUnusedEntriesCommand { get; }
    #endregion

    #region Methods

    /// <summary>
    /// Creates columns for the current Table.
    /// </summary>
    internal sealed override void CreateColumns()
    {
        // Collects the columns for the left grid, which become ColumnsSourceLeft. Each column
        // added to ColumnsSource is followed by a PhxClone copy here, so the two grids hold
        // separate wrapper objects for those columns.
        var tmpColumn = new ObservableCollection<ColumnPropertyWrapper>();

        ColumnsSource.Add(CreateColumnIsShownSubItems(YarnMeasureWheelColumns.IsShownSubItems));
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        ColumnsSource.Add(new TextColumnPropertyWrapper(YarnMeasureWheelColumns.Key)
        {
            #region Column specific cell properties
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
            CellProperties =
                {
                    CanUserEdit = false,
                },
            #endregion

            #region Column specific column properties
            ColumnProperties =
                {
                    IsVisible = IsKeyColumnShown,
                    CanUserResize = false,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false,
                },
            #endregion
        });
        // The Key column is hidden or shown by IsKeyColumnShown. It cannot be resized or edited
        // and is left out of the header context menu.
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        ColumnsSource.Add(new TextColumnPropertyWrapper(YarnMeasureWheelColumns.MainIndex)
        {
            #region Column specific cell properties
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.YarnMeasureWheelNumber),
            CellProperties =
                {
                    CanUserEdit = false,
                    HorizontalAlignment =  HorizontalAlignment.Right,
                },
            #endregion

            #region Column specific column properties
            ColumnProperties =
                {
                    SortMemberPath = nameof(ITableItemYarnMeasureWheelViewModel.YarnMeasureWheelNumber),
                    TranslationKey = "Tables_YarnMeasureWheel_Column_MainIndex",
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_MainIndex_ToolTip",
                    IsAvailableInHeaderContextMenu = false,
                },
            #endregion
        });
        // The wheel number column is read-only and right-aligned. It sorts by
        // YarnMeasureWheelNumber, the same property the views sort on.
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        ColumnsSource.Add(CreateColumnSinglePattern(YarnMeasureWheelColumns.SinglePattern));
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        // This variable is used only as a typed handle to name the Key property in the
        // SelectedValuePath expression below.
        ITableItemYcViewModel dummyItem2 = null;
        ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(YarnMeasureWheelColumns.Yc)
        {
            #region Column specific cell properties
            Binding = Property.NameOf(() => DummyItem.YarnCarrierKey),
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.PossibleYcViewModels),
            CanBeNull = true,
            // The YC with Key 0 is an empty selection - but a Yc must be selected for SelectedValue!
            SelectedValuePath = Property.NameOf(() => dummyItem2.Key),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.SelectableYarnCarrierTemplateSelector,
            #endregion

            #region Column specific column properties
            ColumnProperties =
                {
                    CanCopyContent = false,
                    CanUserResize = false,
                    TranslationKey = "Tables_YarnMeasureWheel_Column_YC",
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip",
                },
            #endregion
        });
        // The YC combo box reads its choices from the parent's PossibleYcViewModels and stores the
        // chosen carrier's Key in YarnCarrierKey. CanBeNull allows the cell to hold no carrier.
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(YarnMeasureWheelColumns.YcColor)
        {
            #region Column specific cell properties
            CustomDataTemplate = DataGridCellDataTemplateResource.YarnMeasureWheelYcColorColumnDataTemplate,
            CellProperties =
                {
                    CanUserEdit = false,
                },
            #endregion

            #region Column specific column properties
            ColumnProperties =
                {
                    CanCopyContent = false,
                    CanUserResize = false,
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YCColor_ToolTip",
                },
            #endregion
        });
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        // A fresh YcuInfo is used only to name the YcuNumber property for SelectedValuePath.
        var dummyItem3 = new YcuInfo();
        ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(YarnMeasureWheelColumns.Ycu)
        {
            #region Column specific cell properties
            Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.YCUNumber),
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.PossibleYcViewModelsForYcu),
            CanBeNull = false,
            SelectedValuePath = Property.NameOf(() => dummyItem3.YcuNumber),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.SelectableYcuTemplateSelector,
            #endregion

            #region Column specific column properties
            ColumnProperties =
                {
                    CanCopyContent = false,
                    CanUserResize = false,
                    TranslationKey = "Tables_YarnMeasureWheel_Column_YCU",
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip",
                },
            #endregion
        });
        // The YCU cell writes a YcuNumber, from 1 to 32, into the current node's YCUNumber.
        // Because CanBeNull is false, the cell cannot be cleared.
        tmpColumn.Add(ColumnsSource.Last().PhxClone());

        // The correction cells accept two decimal places in steps of 0.01 and are limited to the
        // configured correction range. Both grid columns bind the same Correction property of the
        // current node.
        if (showCorrection)
        {
            ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnMeasureWheelColumns.Correction)
            {
                #region Column specific cell properties
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Correction),
                DecimalPlaces = 2,
                CanBeNull = false,
                MaxValue = ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue,
                MinValue = ValueRanges.Table_YarnMeasureWheel_Correction_MinValue,
                StepSize = 0.01,
                CellProperties =
                {
                    HorizontalAlignment =  HorizontalAlignment.Right,
                },
                #endregion

                #region Column specific column properties
                ColumnProperties =
                {
                    TranslationKey = "Tables_YarnMeasureWheel_Column_CorrectionToRight",
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_CorrectionToRight_ToolTip",
                },
                #endregion
            });

            // The left grid's correction column is built as a separate object rather than cloned,
            // because its header and tooltip use the CorrectionToLeft keys. The right grid uses
            // the CorrectionToRight keys.
            tmpColumn.Add(new NumberColumnPropertyWrapper(YarnMeasureWheelColumns.Correction)
            {
                #region Column specific cell properties
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Correction),
                DecimalPlaces = 2,
                CanBeNull = false,
                MaxValue = ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue,
                MinValue = ValueRanges.Table_YarnMeasureWheel_Correction_MinValue,
                StepSize = 0.01,
                CellProperties =
                {
                    HorizontalAlignment =  HorizontalAlignment.Right,
                },
                #endregion

                #region Column specific column properties
                ColumnProperties =
                {
                    TranslationKey = "Tables_YarnMeasureWheel_Column_CorrectionToLeft",
                    TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_CorrectionToLeft_ToolTip",
                },
                #endregion
            });
        }

        if (!showCorrection)
        {
            ColumnsSource.Add(new TextColumnPropertyWrapper(YarnMeasureWheelColumns.Description)
            {
                #region Column specific cell properties
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Description),
                #endregion

                #region Column specific column properties
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables",
                },
                #endregion
            });
            // The description column is added to the left set as the same instance that
            // ColumnsSource holds, not as a clone.
            tmpColumn.Add(ColumnsSource.Last());
        }

        // ColumnsSourceLeft has to be assigned before UpdateColumnVisibility runs, because that
        // method looks up columns in it.
        ColumnsSourceLeft = tmpColumn;
        UpdateColumnVisibility();
    }

    /// <summary>
    /// Updates the column visibility for YcColumn based on machine type check.
    /// </summary>
    protected override void UpdateColumnVisibility()
    {
        // Returns early when no columns have been built yet, so the First lookups below do not run
        // against an empty list.
        if (ColumnsSource.Any() == false)
        {
            return;
        }

        // With no pattern collection, the null-conditional chain yields null. The comparison with
        // true is then false, and the YCU column is hidden in both grids.
        if (PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.System.IsADF == true)
        {
            // First finds the column by casting its ColumnIdentification back to the enum. Once
            // CreateColumns has run, both column sets contain exactly one YCU column and one
            // single-pattern column.
            ColumnsSource.First(
                    itm => (YarnMeasureWheelColumns)itm.ColumnIdentification
                           == YarnMeasureWheelColumns.Ycu)
                .ColumnProperties.IsVisible = true;

            ColumnsSourceLeft.First(
                    itm => (YarnMeasureWheelColumns)itm.ColumnIdentification == YarnMeasureWheelColumns.Ycu)
                .ColumnProperties.IsVisible = true;
        }
        else
        {
            ColumnsSource.First(
                    itm => (YarnMeasureWheelColumns)itm.ColumnIdentification
                           == YarnMeasureWheelColumns.Ycu)
                .ColumnProperties.IsVisible = false;

            ColumnsSourceLeft.First(
                    itm => (YarnMeasureWheelColumns)itm.ColumnIdentification == YarnMeasureWheelColumns.Ycu)
                .ColumnProperties.IsVisible = false;
        }

        // The single-pattern column is shown only while at least one wrapper is a single-pattern
        // item. The check is made again each time this method runs.
        ColumnsSource.First(
                itm => (YarnMeasureWheelColumns)itm.ColumnIdentification == YarnMeasureWheelColumns.SinglePattern)
            .ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
        ColumnsSourceLeft.First(
                itm => (YarnMeasureWheelColumns)itm.ColumnIdentification == YarnMeasureWheelColumns.SinglePattern)
            .ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
    }

    /// <summary>
    /// Refreshes the table which recalculates all YCU.
    /// </summary>
    public void RefreshTable()
    {
        // Public entry point for the same service update that RefreshTableCommand runs.
        OnRefreshTableCommandExecute();
    }

    /// <summary>
    /// Updates the left list collection view and the right list collection view with initial sort descriptions after
    /// remapping operation.
    /// </summary>
    public void UpdateSorting()
    {
        // Puts back the constructor's two-level sort, wheel number ascending then main item first,
        // but only in a view whose SortDescriptions are empty. A view that still has any sort
        // description is left unchanged.
        if (LeftListCollectionView.SortDescriptions.Any() == false)
        {
            LeftListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber), ListSortDirection.Ascending));
            LeftListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.IsMainItem), ListSortDirection.Descending));
        }

        if (RightListCollectionView.SortDescriptions.Any() == false)
        {
            RightListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnMeasureWheelNumber), ListSortDirection.Ascending));
            RightListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.IsMainItem), ListSortDirection.Descending));
        }
    }

    /// <summary>
    /// Cleans the table up.
    /// </summary>
    public override void Cleanup()
    {
        if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
            // The machine and single-pattern handlers attached in the constructor are detached here.
            PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= MachineDataViewModelOnMachineExchanged;
            // Detaches both handlers attached in the constructor, so the pattern collection no
            // longer calls into this instance.
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
        }
        // The base cleanup runs after the handlers are detached.
        base.Cleanup();
    }

    /// <inheritdoc />
    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
        // Picks the clipboard format from the wrapper's kind, one for main items and one for
        // single-pattern items. Any other wrapper type gets null.
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return "TableTakeDownMainIndex";
            case WrapperType.SinglePatternItem:
                return "TableTakeDownMainIndexRegionNode";
        }

        return null;
    }

    /// <inheritdoc />
    protected override void CopyItemToMainItem(ITableItemRefYarnMeasureWheel clipboardItem, TableItemYarnMeasureWheelWrapperViewModel wrapperItem)
    {
        // Copies four values from the clipboard item's main node to the target's current node view
        // model: description, correction, YCU number and carrier key. The wheel number and key of
        // the target stay unchanged.
        wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
        wrapperItem.CurrentNodeViewModel.Correction = clipboardItem.MainNode.Correction;
        wrapperItem.CurrentNodeViewModel.YCUNumber = clipboardItem.MainNode.YCUNumber;
        wrapperItem.CurrentNodeViewModel.YYarnCarrierKey = clipboardItem.MainNode.YYarnCarrierKey;
    }

    /// <inheritdoc />
    protected override void CopyItemToSinglePatternItem(ITableItemRefYarnMeasureWheel clipboardItem, TableItemYarnMeasureWheelWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        // Finds the clipboard node whose single-pattern key matches. First throws if the clipboard
        // item has no node for that single pattern.
        var clipboardNodeSinglePattern = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);

        // Unlike the main-item path, these values are written to the underlying NodeItem and not
        // to the node view model's properties.
        wrapperItem.CurrentNodeViewModel.NodeItem.Description = clipboardNodeSinglePattern.Description;
        wrapperItem.CurrentNodeViewModel.NodeItem.Correction = clipboardNodeSinglePattern.Correction;
        wrapperItem.CurrentNodeViewModel.NodeItem.YCUNumber = clipboardNodeSinglePattern.YCUNumber;
        wrapperItem.CurrentNodeViewModel.NodeItem.YYarnCarrierKey = clipboardNodeSinglePattern.YYarnCarrierKey;
    }

    /// <inheritdoc />
    protected override void UpdateListCollectionFilter()
    {
    }

    /// <inheritdoc />
    protected override void RestoreSelectedIndex(int moveTo)
    {
    }

    /// <inheritdoc />
    protected override void UpdateCustomSortComparer()
    {
    }

    /// <inheritdoc />
    protected override int GetSelectedIndex()
    {
        // Always reports index 0 as the selected index.
        return 0;
    }

    /// <inheritdoc />
    protected override IList<TableItemYarnMeasureWheelWrapperViewModel> GetItemsForSorting()
    {
        // Returns a new list holding a snapshot of InternalItems, so the caller can reorder it
        // without changing the collection the views are built on.
        return InternalItems.ToList();
    }

    /// <inheritdoc />
    protected override TableItemYarnMeasureWheelWrapperViewModel OnItemAdded(ITableItemYarnMeasureWheelViewModel newItem, ITableItemNodeYarnMeasureWheelViewModel currentNode)
    {
        // Compares node references. If currentNode is the item's main node, the wrapper is built
        // as a main-item wrapper. Otherwise it is built around that specific node, for a
        // single-pattern entry.
        return newItem.MainNodeViewModel == currentNode ? new TableItemYarnMeasureWheelWrapperViewModel(this, newItem) : new TableItemYarnMeasureWheelWrapperViewModel(this, newItem, currentNode);
    }

    /// <inheritdoc />
    protected override void SetParentToItem(TableItemYarnMeasureWheelWrapperViewModel newWrapper)
    {
        // Links the wrapper back to this view model. The combo box item sources are read through
        // ParentViewModel.
        newWrapper.SetParent(this);
    }

    private void MachineDataViewModelOnMachineExchanged(object sender, EventArgs e)
    {
        // Recomputes the column visibility after the machine changes, so the YCU column follows
        // the new machine's IsADF attribute.
        UpdateColumnVisibility();
    }

    private void CreateYcuList()
    {
        // Builds 32 YCU choices with unique numbers from 1 to 32.
        var ycuViewModels = new List<YcuInfo>();

        // The first loop adds 1L to 16L, numbered 1 to 16. For example, i = 0 gives the label 1L
        // with number 1, and i = 15 gives 16L with number 16.
        for (var i = 0; i < 16; i++)
        {
            var newItem = new YcuInfo
            {
                Ycu = $"{i + 1}L",
                YcuNumber = (byte)(1 + i),
            };

            ycuViewModels.Add(newItem);
        }

        // The second loop counts down and numbers each entry 33 - i. For i = 16 it gives 16R with
        // number 17, and for i = 1 it gives 1R with number 32, so the list stays in ascending
        // number order.
        for (var i = 16; i > 0; i--)
        {
            var newItem = new YcuInfo
            {
                Ycu = $"{i}R",
                YcuNumber = (byte)(33 - i),
            };

            ycuViewModels.Add(newItem);
        }

        PossibleYcViewModelsForYcu = ycuViewModels;
    }

    private void OnRefreshTableCommandExecute()
    {
        // Resolves the measuring wheel service from the DI factory on every call and lets it
        // update the yarn measure wheel table of the whole pattern project. The constructor calls
        // it before the list views exist.
        DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>().UpdateTableYarnMeasureWheel(PatternProjectDataViewModel.PatternProjectData);
    }

    private void OnRemoveUnusedEntriesCommandExecute()
    {
        // Resolves the same service and asks it to remove unused entries from the project's yarn
        // measure wheel table.
        DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>().RemoveUnusedItemsInTableYarnMeasureWheel(PatternProjectDataViewModel.PatternProjectData);
    }

    private bool LeftCollectionFilter(object obj)
    {
        // Objects that are not wrappers are rejected. A wrapper is shown on the left only if its
        // item is a left item and the base filter also accepts it.
        return obj is TableItemYarnMeasureWheelWrapperViewModel tableItemWrapper && tableItemWrapper.ItemViewModel.IsLeft && BaseOwnItemFilter(tableItemWrapper);
    }

    private void OnCurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
    {
        // Acts only when a current single pattern exists and its order's YC table is a different
        // instance from the one held. With no current single pattern, the previous YC table and
        // choice list are kept.
        if (PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel != null &&
            TableYcViewModel != PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel)
        {
            TableYcViewModel = PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel;
            // Carriers with BasePosition 0 are left out of the choices. If the new order has no YC
            // table, the choice list becomes empty.
            PossibleYcViewModels = TableYcViewModel?.Items.Where(x => x.BasePosition != 0) ?? new List<ITableItemYcViewModel>();
            // Raises PropertyChanged so that the YC combo boxes, which bind to this list through
            // ParentViewModel, pick up the new choices.
            OnPropertyChanged(() => PossibleYcViewModels);

            // Each wrapper then refreshes its YC item, so its displayed carrier matches the newly
            // selected YC table.
            InternalItems.ForEach(itm => itm.UpdateYcItem());
        }
    }

    private bool RightCollectionFilter(object obj)
    {
        // Same test as the left filter, but it keeps wrappers whose item has IsRight set.
        return obj is TableItemYarnMeasureWheelWrapperViewModel tableItemWrapper && tableItemWrapper.ItemViewModel.IsRight && BaseOwnItemFilter(tableItemWrapper);
    }

    #endregion
}
