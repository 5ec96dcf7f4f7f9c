/*
 * Builds a read-only table of yarn data per measuring wheel for a pattern project. Rows come from
 * the measuring-wheel service as a dictionary keyed by wheel number, flattened into item view
 * models, and shown through a ListCollectionView sorted by wheel key. Columns are described as
 * wrapper objects in ColumnsSource, and the single-pattern column is shown only while some row has
 * a single pattern. Refresh discards and rebuilds every row, while reset sort installs a comparer
 * for either orders or groups and clears the grid's sort arrows. The grid is handed in through
 * SetInitialDataGrid, and reset sort reads its columns.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contract;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Extensions;
using HelpTopicIds.Context.Relevant;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnData;

/// <summary>
/// Links this table to its help topic.
/// </summary>
[HelpTopic(HelpTopicId.TableControl_YarnMeasureYarnData)]
public class TableYarnDataViewModel : ViewModelBase
{
    private TableDataGridBase? dataGridControl;
    /// <summary>
    /// Each column wrapper is created with one of these values, and UpdateColumnVisibility casts
    /// ColumnIdentification back to this enum to locate the SinglePattern column.
    /// </summary>
    private enum YarnDataColumns
    {
        MeasureWheel,
        YarnCarrier,
        SinglePattern,
        Id,
        Name,
        YarnQuality,
        ThreadsInYarn,
        ThreadCount,
        YarnUnit,
    }

    /// <summary>
    /// Refresh clears and refills this same instance, so the view built on it in the constructor
    /// stays valid.
    /// </summary>
    public ObservableCollection<TableYarnDataItemViewModel> YarnDataCollection { get; set; } = new();

    public TableYarnDataViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        this.PatternProjectDataViewModel = patternProjectDataViewModel;
        // Rows are added in the dictionary's enumeration order; the sort description below sets
        // the order shown.
        foreach (KeyValuePair<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> measurewheel in this.UpdateTable())
        {
            foreach (IMeasuringWheelYlcYarnDatas yarnData in measurewheel.Value)
            {
                var newDto = new TableYarnDataItemViewModel(this, yarnData);
                this.YarnDataCollection.Add(newDto);
            }
        }
        //Add Dummy Item for Nameof expressions
        TableYarnDataItemViewModel? dummyItem = null;

        this.ListCollectionView = new ListCollectionView(this.YarnDataCollection);
        // dummyItem is null and serves only inside the lambda from which Property.NameOf takes the
        // name MeasureWheelKey.
        this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.MeasureWheelKey), ListSortDirection.Ascending));
        // Live sorting re-places a row when its MeasureWheelKey changes; it is switched on only
        // where the view supports it.
        if (this.ListCollectionView.CanChangeLiveSorting)
        {
            this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.MeasureWheelKey));
            this.ListCollectionView.IsLiveSorting = true;
        }

        // Cleanup removes this handler again.
        this.YarnDataCollection.CollectionChanged += this.OnCollectionChanged;

        // ColumnsSource must be created and filled before UpdateColumnVisibility runs, since that
        // method looks up the SinglePattern column in it.
        this.ColumnsSource = [];
        this.CreateColumns();
        this.RefreshTableCommand = new ActionCommand(this.OnRefreshTableCommandExecute);
        this.ResetSortCommand = new ActionCommand(this.OnResetSortCommandExecute);
        this.UpdateColumnVisibility();
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public ActionCommand RefreshTableCommand { get; }

    public ActionCommand ResetSortCommand { get; }

    public ListCollectionView ListCollectionView { get; set; }

    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }

    public TableDataGridBase? DataGridControl
    {
        get => this.dataGridControl;
        // Only stores the new grid when it differs; no property change is raised.
        set
        {
            if(!Equals(this.DataGridControl, value))
            { 
                this.dataGridControl = value;
            }
        }
    }


    /// <summary>
    /// Detaches the collection handler, then cleans up each row before the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
        this.YarnDataCollection.CollectionChanged -= this.OnCollectionChanged;

        this.YarnDataCollection.ForEach(itm => itm.Cleanup());
        base.Cleanup();
    }

    /// <summary>
    /// Passes the language change on to every row and to the grid, if one is set.
    /// </summary>
    public override void OnLanguageChanged()
    {
        this.OnPropertyChanged(() => this.Translation);
        this.YarnDataCollection.ForEach(itm => itm.OnLanguageChanged());

        this.DataGridControl?.TranslationChanged();
        base.OnLanguageChanged();
    }

    /// <summary>
    /// Picks the orders comparer only when a pattern collection exists and works with orders; a
    /// missing collection falls through to the groups comparer. Setting CustomSort on a
    /// ListCollectionView clears its SortDescriptions, so the wheel-key description from the
    /// constructor is replaced.
    /// </summary>
    public void OnResetSortCommandExecute()
    {
        IComparer customSort;
        if (this.PatternProjectDataViewModel.PatternCollectionViewModel is { IsWorkingWithOrders: true })
        {
            customSort = new TableYarnDataWorkWithOrdersCustomSort();
        }
        else
        {
            customSort = new TableYarnDataWorkWithGroupsCustomSort();
        }

        this.ListCollectionView.CustomSort = customSort;

        // Clearing each column's SortDirection removes the header arrows left over from a user's
        // column sort.
        foreach (DataGridColumn datagridColumn in this.DataGridControl.Columns)
        {
            datagridColumn.SortDirection = null;
        }
    }

    public void SetInitialDataGrid(TableDataGridBase tableDataGridBase)
    {
        this.DataGridControl = tableDataGridBase;
    }

    /// <summary>
    /// Public entry for other code to rebuild the rows after the underlying data changed.
    /// </summary>
    public void UpdateTableAfterChange()
    {
        this.OnRefreshTableCommandExecute();
    }

    private void UpdateColumnVisibility()
    {
        // With no columns there is nothing to update.
        if (this.ColumnsSource.Any())
        {
            // The column is visible when at least one row resolves a single-pattern view model; if
            // no record has a single pattern, every row returns null and the column is hidden.
            this.ColumnsSource.First(itm => (YarnDataColumns)(object)itm.ColumnIdentification == YarnDataColumns.SinglePattern).ColumnProperties.IsVisible = this
                .YarnDataCollection.Any(itm => (itm.SinglePatternDataViewModel != null));

        }
    }

    private void CreateColumns()
    {
        //Add Dummy Item for Nameof expressions
        TableYarnDataItemViewModel? dummyItem = null;

        // Wheel-number column, centred and left out of the header context menu.
        this.ColumnsSource.Add(new TextColumnPropertyWrapper(YarnDataColumns.MeasureWheel)
        {
            Binding = Property.NameOf(() => dummyItem.MeasureWheelKey),
            CellProperties = { CanUserEdit = false, HorizontalAlignment = HorizontalAlignment.Center },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_MainIndex",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_MainIndex_ToolTip",
                IsAvailableInHeaderContextMenu = false
            }
        });

        // The binding path runs through TableItemYcViewModel, which is null for rows without a
        // single pattern, so such rows have no carrier value to show.
        this.ColumnsSource.Add(new TextColumnPropertyWrapper(YarnDataColumns.YarnCarrier)
        {
            Binding = Property.NameOf(() => dummyItem.TableItemYcViewModel.YarnCarrierColorViewModel.Description),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YC",
                TranslationToolTipKey = "TableGroupRelation_Column_Yc_Tooltip"
            }
        });

        // Bound to the whole single-pattern view model, which the custom cell template renders.
        this.ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(YarnDataColumns.SinglePattern)
        {
            Binding = Property.NameOf(() => dummyItem.SinglePatternDataViewModel),
            CustomDataTemplate = DataGridCellDataTemplateResource.TableGroupRelationDesignRegionDataTemplate,
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "TableGroupRelation_Column_SinglePattern",
                TranslationToolTipKey = "TableGroupRelation_Column_SinglePattern_Tooltip"
            }
        });

        this.ColumnsSource.Add(new TextColumnPropertyWrapper(YarnDataColumns.Id)
        {
            Binding = Property.NameOf(() => dummyItem.YarnIdName),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YarnId",
                TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnNumber_ToolTip"
            }
        });

        this.ColumnsSource.Add(new TextColumnPropertyWrapper(YarnDataColumns.Name)
        {
            Binding = Property.NameOf(() => dummyItem.YarnName),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YarnName",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        // Quality is shown with one decimal place.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnDataColumns.YarnQuality)
        {
            Binding = Property.NameOf(() => dummyItem.YarnQuality),
            DecimalPlaces = 1,
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YarnQuality",
                TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnQuality_ToolTip"
            }
        });

        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnDataColumns.ThreadsInYarn)
        {
            Binding = Property.NameOf(() => dummyItem.ThreadsInYarn),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_ThreadsInYarn",
                TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnThreadsNumber_ToolTip"
            }
        });

        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnDataColumns.ThreadCount)
        {
            Binding = Property.NameOf(() => dummyItem.ThreadCount),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_ThreadCount",
                TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_ThreadCount_ToolTip"
            }
        });

        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnDataColumns.YarnUnit)
        {
            Binding = Property.NameOf(() => dummyItem.YarnUnit),
            CellProperties = { CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YarnUnit",
                TranslationToolTipKey = "Tables_YarnDefinition_Column_QualityUnity_ToolTip"
            }
        });
    }

    /// <summary>
    /// Fetches the new data first, then cleans up and clears the old rows, adds one row per record
    /// and re-evaluates the SinglePattern column's visibility. The view sorts the new rows by
    /// whatever sort is currently set on it.
    /// </summary>
    private void OnRefreshTableCommandExecute()
    {
        IReadOnlyDictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> yarnTableData = this.UpdateTable(); 
        foreach (var itm in this.YarnDataCollection)
        {
            itm.Cleanup();
        }
        this.YarnDataCollection.Clear();
        foreach (KeyValuePair<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> measurewheel in yarnTableData)
        {
            foreach (IMeasuringWheelYlcYarnDatas yarnData in measurewheel.Value)
            {
                var newDto = new TableYarnDataItemViewModel(this, yarnData);
                this.YarnDataCollection.Add(newDto);
            }
        }
        this.UpdateColumnVisibility();
    }

    /// <summary>
    /// Resolves the service from the container on each call and asks it for the table data of the
    /// current pattern project, grouped by wheel number.
    /// </summary>
    private IReadOnlyDictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> UpdateTable()
    {
        return DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>().GetYarnTableDatas(this.PatternProjectDataViewModel.PatternProjectData);
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                break;
            }

            case NotifyCollectionChangedAction.Remove:
            {
                break;
            }

            case NotifyCollectionChangedAction.Replace:
            {
                break;
            }

            case NotifyCollectionChangedAction.Move:
            {
                break;
            }

            case NotifyCollectionChangedAction.Reset:
            {
                break;
            }

            default:
                break;
        }
    }
}
