/*
 * Shows yarn consumption per shape size as a grid: one row per distinct yarn used by any size,
 * then one total row, and for each size a weight (g) column and a percent column.
 * YarnConsumptionControlViewModel keeps the column descriptions in ColumnsSource in step with the
 * size collection and orders them once the view supplies its DataGrid through UiTable. Rows are
 * built only when the start command runs. Each row lazily creates one value item per size through
 * its [size id] indexer, and these items read and write that size's shared YarnConsumption, so an
 * edited total weight spreads to other sizes and refreshes every row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Shape.YarnConsumption
{
  /// <summary>
  /// Interaktionslogik für YarnConsumptionControl.xaml
  /// </summary>
  public partial class YarnConsumptionControl : UserControlBase
  {
    public YarnConsumptionControl()
    {
      InitializeComponent();
    }
  }

  /// <summary>
  /// Owns the grid's columns and rows and reacts to sizes being added, removed, renamed or reset.
  /// </summary>
  [HelpTopic(HelpTopicId.Vmctrl_0008_Yarnconsumption)]
  public class YarnConsumptionControlViewModel : ToolWindowContentViewModelBase
  {
    /// <summary>
    /// Set while the rows are being rebuilt; the command's CanExecute returns its negation, so a
    /// second start is refused until it clears.
    /// </summary>
    private bool calculationIsRunning;
    /// <summary>
    /// Backing field for UiTable; Cleanup writes it directly because the property setter ignores
    /// null.
    /// </summary>
    private DataGrid uiTable;

    /// <summary>
    ///   Initializes a new instance of the <see cref="YarnConsumptionControlViewModel" /> class.
    /// </summary>
    public YarnConsumptionControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
    {
      // The execute delegate rebuilds Items and the can-execute delegate reads
      // calculationIsRunning.
      StartYarnConsumptionCalculationCommand = new ActionCommand(OnStartYarnConsumptionCalculationCommandExecute, OnStartYarnConsumptionCalculationCommandCanExecute, true);

      ShapeCollectionViewModel = shapeCollectionViewModel;
      // Keeps the size columns in step with the size collection after construction; see
      // OnSizesCollectionChanged.
      ShapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged(OnSizesCollectionChanged);

      TableYarnViewModel = ShapeCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel;

      // Must run after ShapeCollectionViewModel is assigned, because it reads the current sizes.
      CreateColumns();
    }

    /// <summary> Daten des Table Column TableColumns </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new();

    /// <summary>
    /// Gets or sets the <see cref="ShapeCollectionViewModel"/>.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

    /// <summary> Befehl mit dem der Berechnung des Garnverbrauchs gestartet wird </summary>
    public ActionCommand StartYarnConsumptionCalculationCommand { get; }

    /// <summary>
    /// Gets or sets the <see cref="TableYarnViewModel"/>.
    /// </summary>
    public ITableYarnViewModel TableYarnViewModel { get; set; }

    /// <summary> Tabelle mit der Garnverbrauch dargestellt wird </summary>
    public DataGrid UiTable
    {
      get => uiTable;
      set
      {
        // Reassigning the same grid or null changes nothing, so a grid once set is replaced only
        // by another grid or by Cleanup.
        if (Equals(uiTable, value))
        {
          return;
        }

        if (value == null)
        {
          return;
        }

        uiTable = value;
        // Grid columns have their own display order, so a newly supplied grid is put into size
        // order at once.
        ReorderSizeColumns();
      }
    }

    public ObservableCollection<YarnConsumptionItemViewModel> Items { get; } = new();

    /// <summary>
    /// Clean up when the view is closed
    /// </summary>
    public override void Cleanup()
    {
      // Lets each row clear its per-size value items before the view goes away.
      Items?.ForEach(itm => itm.Cleanup());

      uiTable = null;

      base.Cleanup();
    }

    /// <summary>
    /// Called by a row after size weights are recalculated; since every row reads the same per-size
    /// YarnConsumption, all rows must re-raise their weight notifications, not just the edited one.
    /// </summary>
    public void WeightChange()
    {
      Items.ForEach(itm => itm.UpdateWeight());
    }

    /// <summary>
    /// Builds the read-only designation column first, then a weight and a percent column for each
    /// size already present.
    /// </summary>
    private void CreateColumns()
    {
      // This column has no BindingObject, which ReorderSizeColumns relies on to count the leading
      // non-size columns.
      ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(DataGridCellTemplate.CustomTemplate)
                        {
                          CustomDataTemplate        = DataGridCellDataTemplateResource.YarnConsumptionDescriptionDataTemplate,
                          CellProperties            = { CanUserEdit = false },
                          ColumnProperties          =
                          {
                            TranslationKey        = "Designation_HeaderTables",
                            TranslationToolTipKey = "Designation_TooltipTables"
                          },
                        });

      foreach (IShapeSizeDataViewModel itm in ShapeCollectionViewModel.ShapeSizeCollection)
      {
        InitializeSizeColumn(itm);
      }
    }

    /// <summary>
    /// Finds a grid column by the Binding string of the wrapper it was built from; a null
    /// collection yields null, and no match also yields null.
    /// </summary>
    private static DataGridColumn GetColumn(IEnumerable<DataGridColumn> observableCollection, string bindingName)
    {
      if (observableCollection is null)
      {
        return null;
      }

      return observableCollection.FirstOrDefault(col => DataGridHelper.GetColumnPropertyWrapper(col).Binding == bindingName);
    }

    private void InitializeSizeColumn(IShapeSizeDataViewModel size)
    {
      // These null locals only give Property.NameOf typed expressions from which to take member
      // names; they are never dereferenced.
      YarnConsumptionItemViewModel    item        = null;
      YarnConsumptionValueItemViewModel subItem = null;

      // A renamed size may change the sort, so name changes trigger a reorder; the handler is
      // removed again when the size is removed.
      size.ItemChanged += OnSizeItemChanged;

      // The weight column binds to "[id].Weight" on each row, which goes through the row's Guid
      // indexer. Values are shown with two decimals, range 0 to 9999999 in steps of 0.01, and may
      // be empty. The enabled state is bound to IsSummeryItem, so only the total row's weight
      // cells are enabled. The header takes the size's Name plus the unit "g", and BindingObject
      // ties the column to its size for later removal.
      ColumnsSource.Add(new NumberColumnPropertyWrapper(DataGridCellTemplate.TextCellTemplate)
      {
        Binding    = $"[{size.Id.ToString()}].{Property.NameOf(() => subItem.Weight)}",
        DecimalPlaces = 2,
        DefaultValueBindingPath = $"[{size.Id.ToString()}].{Property.NameOf(() => subItem.DefaultWeight)}",
        CanBeNull = true,
        MaxValue = 9999999,
        MinValue = 0,
        StepSize = 0.01,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right,
          IsEnabledBindingPath = Property.NameOf(() => item.IsSummeryItem)
        },
        ColumnProperties =
        {
          LocalizedName = "g",
          NameHeaderBindingPath = Property.NameOf(() => size.Name)
        },
        BindingObject = size
      });

      // Read-only percent column for the same size, bound to "[id].Percent" and headed by the size
      // name with "%".
      ColumnsSource.Add(new NumberColumnPropertyWrapper(DataGridCellTemplate.TextCellTemplate)
      {
        Binding        = $"[{size.Id.ToString()}].{Property.NameOf(() => subItem.Percent)}",
        CellProperties =
        {
          CanUserEdit = false,
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          LocalizedName = "%",
          NameHeaderBindingPath = Property.NameOf(() => size.Name)
        },
        BindingObject = size
      });

      // Places the two new columns next to the other sizes' columns in SortIndex order.
      ReorderSizeColumns();
    }

    private void OnSizeItemChanged(object sender, EventArgs<ShapeSizeProperties> e)
    {
      // Other size property changes do not affect the column order, so they are ignored.
      if (e.Argument == ShapeSizeProperties.Name)
      {
        ReorderSizeColumns();
      }
    }

    private void OnSizesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only Add, Remove and Reset are handled. A Reset adds or removes no columns; it only
      // reorders the existing ones.
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        if (e.NewItems != null)
        {
          foreach (IShapeSizeDataViewModel itm in e.NewItems.OfType<IShapeSizeDataViewModel>())
          {
            InitializeSizeColumn(itm);
          }
        }
      }
      else if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        if (e.OldItems != null)
        {
          foreach (IShapeSizeDataViewModel oldSize in e.OldItems.OfType<IShapeSizeDataViewModel>())
          {
            // Collects both wrappers, weight and percent, that were created for the removed size.
            List<ColumnPropertyWrapper> cadItems = ColumnsSource.Where(itm => ((IShapeSizeDataViewModel)itm.BindingObject) == oldSize)
                                                   .ToList();
            for (int i = 0; i < cadItems.Count; i++)
            {
              if (UiTable != null)
              {
                // Columns already created in the grid are found through their wrapper's
                // BindingObject and removed from the grid as well as from ColumnsSource.
                foreach (DataGridColumn itm in UiTable.Columns.Where(itm => DataGridHelper.GetColumnPropertyWrapper(itm).BindingObject == oldSize)
                                              .ToList())
                {
                  itm.Visibility = Visibility.Visible;
                  UiTable?.Columns.Remove(itm);
                }
              }

              // Removing the wrapper from ColumnsSource drops the column description for the size.
              ColumnsSource.Remove(cadItems[i]);
            }

            // Detaches the rename handler so a removed size no longer triggers reorders.
            oldSize.ItemChanged -= OnSizeItemChanged;
          }
        }
      }
      else if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        ReorderSizeColumns();
      }
    }


    /// <summary>
    /// Keeps the start button disabled while rows are being rebuilt.
    /// </summary>
    private bool OnStartYarnConsumptionCalculationCommandCanExecute(object obj) => !calculationIsRunning;

    /// <summary>
    /// Items are rebuilt from scratch. The rows are the distinct yarns used by any size, followed
    /// by a single total row last.
    /// </summary>
    private async void OnStartYarnConsumptionCalculationCommandExecute()
    {
      // Guards direct calls that bypass CanExecute.
      if (calculationIsRunning)
      {
        return;
      }

      calculationIsRunning = true;

      // Old rows first release their value items, because new rows create fresh ones on demand
      // through their indexers.
      Items.ForEach(itm => itm.Cleanup());
      Items.Clear();

      IShapingBase shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
      // The flag blocks a second start until the rows are rebuilt. The sizes' consumption is not
      // recalculated here (the business call below is another version's): the rows show what
      // the sizes hold.
      // await Task.Factory.StartNew(() => shapingBase.ShapeSizeBusiness.UpdateYarnConsumptionForAllSizes(ShapeCollectionViewModel)); (declared nowhere; no code shows how a size's yarn consumption is calculated)

      List<Key16> items = new List<Key16>();
      foreach (IShapeSizeDataViewModel size in ShapeCollectionViewModel.ShapeSizeCollection)
      {
        items.AddRange(size.ShapeSize.YarnConsumption.YarnNumbers);
      }
      // Several sizes can use the same yarn; Distinct relies on Key16 equality so each yarn gets
      // exactly one row.
      items = items.Distinct().ToList();

      foreach (Key16 yarnKey in items)
      {
        // Matches the table entry by the inner Key value; if no entry matches, the row gets a null
        // YarnItem.
        ITableItemYarnViewModel itm = TableYarnViewModel.Items.FirstOrDefault(itm => itm.Key.Key == yarnKey.Key);
        Items.Add(new YarnConsumptionItemViewModel(this, itm, ShapeCollectionViewModel));
      }
      // The total row is added last and is built with the constructor that sets IsSummeryItem.
      Items.Add(new YarnConsumptionItemViewModel(this, ShapeCollectionViewModel));

      // Raises change notifications for every property so the bound grid picks up the rebuilt
      // Items.
      this.OnAllPropertiesChanged();

      // Cleared only after the rows are in place, so CanExecute stays false while the rows are
      // rebuilt.
      calculationIsRunning = false;
    }

    private void ReorderSizeColumns()
    {
      if (UiTable != null)
      {
        // Counts columns without a BindingObject, which is only the designation column here, so
        // the result is 0 and size columns start right after it.
        int cadItemCount = ColumnsSource.Count(col => col.BindingObject == null) - 1; //Header (Ignore value property)
        int counter = 0;
        // Sizes are laid out by SortIndex, not by their position in the collection.
        foreach (IShapeSizeDataViewModel size in ShapeCollectionViewModel.ShapeSizeCollection.OrderBy(itm => itm.SortIndex))
        {
          string weightBinding  = $"[{size.Id.ToString()}].{nameof(YarnConsumptionValueItemViewModel.Weight)}";
          string percentBinding = $"[{size.Id.ToString()}].{nameof(YarnConsumptionValueItemViewModel.Percent)}";

          DataGridColumn weightCol = GetColumn(UiTable.Columns, weightBinding);
          DataGridColumn percentCol = GetColumn(UiTable.Columns, percentBinding);
          if (weightCol != null)
          {
            // Each size takes two slots after the leading columns. For example, with three sizes
            // the weight columns go to 1, 3 and 5 and the percent columns to 2, 4 and 6.
            weightCol.DisplayIndex = cadItemCount + 1 + counter * 2;
            percentCol.DisplayIndex = weightCol.DisplayIndex + 1;
            counter++;
          }
        }
      }
    }
  }

  /// <summary>
  /// One grid row: either one yarn, or the total (IsSummeryItem) when no yarn is given.
  /// </summary>
  public class YarnConsumptionItemViewModel : BindingBase, ICleanup
  {
    private readonly IShapeCollectionViewModel shapeCollectionViewModel;
    private readonly YarnConsumptionControlViewModel yarnConsumptionControlViewModel;

    /// <summary> ViewModel innerhalb der Tabelle </summary>
    public ObservableCollection<YarnConsumptionValueItemViewModel> YarnConsumptionValueItems { get; } = new();

    /// <summary>
    /// Builds the total row; YarnItem stays null and Percent for it is fixed at 100.
    /// </summary>
    public YarnConsumptionItemViewModel(YarnConsumptionControlViewModel yarnConsumptionControlViewModel, IShapeCollectionViewModel shapeCollectionViewModel)
    {
      this.yarnConsumptionControlViewModel = yarnConsumptionControlViewModel;
      this.shapeCollectionViewModel = shapeCollectionViewModel;
      this.IsSummeryItem = true;
    }

    /// <summary>
    /// Builds a yarn row whose per-size percentages are looked up by yarnItem.Key.
    /// </summary>
    public YarnConsumptionItemViewModel(YarnConsumptionControlViewModel yarnConsumptionControlViewModel, ITableItemYarnViewModel yarnItem, IShapeCollectionViewModel shapeCollectionViewModel)
    {
      this.yarnConsumptionControlViewModel = yarnConsumptionControlViewModel;
      this.shapeCollectionViewModel = shapeCollectionViewModel;

      this.YarnItem = yarnItem;
      this.IsSummeryItem = false;
    }

    /// <summary>
    /// Fixed at construction; it decides whether value items act as the editable total or as
    /// derived yarn shares.
    /// </summary>
    public bool IsSummeryItem { get; }

    /// <summary> Gets the sum of the results to the specified size </summary>
    public YarnConsumptionValueItemViewModel this[Guid size]
    {
      // Grid bindings reach this through "[id]" paths; each size gets one value item, created on
      // first access and then cached. First throws if no size in the collection has the given id.
      get
      {
        if (YarnConsumptionValueItems.Any(itm => itm.ShapeSizeDataViewModel.Id == size))
        {
          return YarnConsumptionValueItems.First(itm => itm.ShapeSizeDataViewModel.Id == size);
        }

        IShapeSizeDataViewModel sizeObj = shapeCollectionViewModel.ShapeSizeCollection.First(itm => itm.Id == size);
        YarnConsumptionValueItemViewModel output = new YarnConsumptionValueItemViewModel(this, sizeObj);
        YarnConsumptionValueItems.Add(output);
        return output;
      }
    }

    public ITableItemYarnViewModel YarnItem { get; }

    /// <summary>
    /// Drops the cached value items; later indexer access recreates them.
    /// </summary>
    public void Cleanup()
    {
      YarnConsumptionValueItems.Clear();
    }

    /// <summary>
    /// Refreshes the weight bindings of the value items this row has created so far.
    /// </summary>
    public void UpdateWeight()
    {
      foreach (var yarnConsumptionValueItem in YarnConsumptionValueItems)
      {
        yarnConsumptionValueItem.OnWeightChange();
      }
    }

    /// <summary>
    /// Recomputes the weights of sizes the user did not set, from the first size whose weight is
    /// user-set. For example, 300 g at 6000 stitches gives 0.05 g per stitch, so a size with 8000
    /// stitches gets 400 g. With no user-set size, the weight of every size that was not set by the
    /// user is reset to 0.
    /// </summary>
    public void WeightChange()
    {
      // Only value items already created in this row are considered, and only the first one with a
      // user-set weight serves as reference.
      YarnConsumptionValueItemViewModel itmSizeSet = YarnConsumptionValueItems.FirstOrDefault(itm => itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser);
      if (itmSizeSet != null)
      {
        int totalStitch = itmSizeSet.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.StitchCount;
        double stichToWeight = itmSizeSet.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight / totalStitch;
        foreach (YarnConsumptionValueItemViewModel itm in YarnConsumptionValueItems)
        {
          if (!itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser)
          {
            double weight = itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.StitchCount * stichToWeight;
            itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight = weight;
          }
        }
      }
      else
      {
        foreach (YarnConsumptionValueItemViewModel itm in YarnConsumptionValueItems)
        {
          if (!itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser)
          {
            itm.ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight = 0;
          }
        }
      }
      // Every row shows the same sizes' weights, so the control refreshes all rows, not only this
      // one.
      yarnConsumptionControlViewModel.WeightChange();
    }
  }

  /// <summary>
  /// One cell pair of the grid: the weight and percent of one row for one size, derived from that
  /// size's YarnConsumption.
  /// </summary>
  public class YarnConsumptionValueItemViewModel : BindingBase
  {
    private readonly YarnConsumptionItemViewModel yarnConsumptionItem;

    public YarnConsumptionValueItemViewModel(YarnConsumptionItemViewModel yarnConsumptionItem, IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
      this.yarnConsumptionItem = yarnConsumptionItem;
      this.ShapeSizeDataViewModel = shapeSizeDataViewModel;
    }

    /// <summary>
    /// Used as the weight column's default value. For the total it is the size's weight rounded to
    /// two places; for a yarn it is that weight times the yarn's percent. For example, 400 g at 25%
    /// gives 100 g.
    /// </summary>
    public double DefaultWeight
    {
      get
      {
        double percentage = Percent;
        double weight = ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight;
        return yarnConsumptionItem.IsSummeryItem 
          ? Math.Round(weight, 2, MidpointRounding.AwayFromZero) 
          : Math.Round(weight * percentage / 100, 2, MidpointRounding.AwayFromZero);
      }
    }

    /// <summary>
    /// The total row always reports 100. A yarn row reads the yarn's share for this size from
    /// YarnConsumption by yarn key, rounded half away from zero to two places.
    /// </summary>
    public double Percent
    {
      get
      {
        return yarnConsumptionItem.IsSummeryItem //SummeryItem
          ? 100
          : Math.Round(ShapeSizeDataViewModel.ShapeSize.YarnConsumption[yarnConsumptionItem.YarnItem.Key], 2, MidpointRounding.AwayFromZero);
      }
    }

    public IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

    /// <summary>
    /// For the total row, the weight is shown only when the user has set it; otherwise it is null,
    /// so the cell is empty. A yarn row always shows its share of the size weight.
    /// </summary>
    public double? Weight
    {
      get
      {
        double percentage = Percent;
        double weight = ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight;
        if (yarnConsumptionItem.IsSummeryItem && ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser)
        {
          return Math.Round(weight, 2, MidpointRounding.AwayFromZero);
        }
        else if (yarnConsumptionItem.IsSummeryItem && !ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser)
        {
          return null;
        } 
        else
        {
          return Math.Round(weight * percentage / 100, 2, MidpointRounding.AwayFromZero);
        }
      }
      // Only the total row reacts to edits. A value that differs from DefaultWeight is stored as
      // the size weight and marked user-set, then the row spreads it to the other sizes. Null
      // clears the user weight back to 0 and recalculates the same way. Edits to yarn rows are
      // ignored.
      set
      {
        if (value.HasValue)
        {
          double newWeight = value.Value;
          // Comparing against the current rounded weight keeps an unchanged value from marking the
          // size as user-set and triggering a recalculation.
          if (yarnConsumptionItem.IsSummeryItem && (Math.Abs(DefaultWeight - newWeight) > double.Epsilon))
          {
            ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight = newWeight;
            ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser = true;
            yarnConsumptionItem.WeightChange();
          }
        }
        else
        {
          if (yarnConsumptionItem.IsSummeryItem)
          {
            ShapeSizeDataViewModel.ShapeSize.YarnConsumption.Weight = 0;
            ShapeSizeDataViewModel.ShapeSize.YarnConsumption.IsWeightSetByUser = false;
            yarnConsumptionItem.WeightChange();
          }
        }
      }
    }

    /// <summary>
    /// Called after size weights change, to tell the grid to re-read both weight properties of this
    /// cell.
    /// </summary>
    public void OnWeightChange()
    {
      OnPropertyChanged(() => Weight);
      OnPropertyChanged(() => DefaultWeight);
    }
  }
}
