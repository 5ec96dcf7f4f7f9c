/*
 * Wraps one size-specific length data item for binding. Reads go to the data, and writes of a
 * changed value go through a transaction. The data's Changed event is turned into property
 * notifications and then raised again on ItemChanged with freshly built args carrying the same
 * argument. The shape size view model is found by id in the parent's shape collection, then cached
 * until the id changes or Cleanup runs.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System.Diagnostics;
using System.Linq;
namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

[DebuggerDisplay("{DebuggerDisplay}")]
public class SizeSpecificMeasurementOrFormulaViewModel
  : BindingBase, ISizeSpecificMeasurementOrFormulaViewModel
{
  /// <summary>
  /// Centimetres per inch; for example 25.4 cm divides to 10 in.
  /// </summary>
  private const double InchToCmFactor = 2.54;
  private IShapeSizeDataViewModel shapeSizeDataViewModel;
  private readonly UiWeakEvent itemChangedUiWeakEvent = new();

  public SizeSpecificMeasurementOrFormulaViewModel(ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormulaBaseViewModel,
    ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData)
  {
    ParentViewModel = tableItemRefMeasurementOrFormulaBaseViewModel;
    SizeSpecificMeasurementOrFormulaData = sizeSpecificMeasurementOrFormulaData;
    SizeSpecificMeasurementOrFormulaData.Changed += OnSizeSpecificMeasurementOrFormulaDataChanged;
  }

  /// <summary>
  /// Shown by the debugger attribute and returned by ToString. Building it reads
  /// ShapeSizeDataViewModel, which can run the search and fill its cache.
  /// </summary>
  public string DebuggerDisplay => $"{nameof(SizeSpecificMeasurementOrFormulaViewModel)} {nameof(LengthInCm)} : {LengthInCm} \t {nameof(ShapeSizeDataViewModel)} : {ShapeSizeDataViewModel} \t {nameof(ParentViewModel)} : {ParentViewModel}";
  public double LengthInCm
  {
    get => SizeSpecificMeasurementOrFormulaData.LengthInCm;
    set
    {
      if (!LengthInCm.Equals(value))
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditSizeSpecificMeasurementOrFormulaLength, () => SizeSpecificMeasurementOrFormulaData.LengthInCm = value);
      }
    }
  }

  /// <summary>
  /// Computed on each read and never stored; the LengthInCm change case raises its notification
  /// along with LengthInCm's.
  /// </summary>
  public double LengthInInch => LengthInCm / InchToCmFactor;

  public ITableItemRefMeasurementOrFormulaBaseViewModel ParentViewModel { get; }

  public Guid ShapeSizeId
  {
    get => SizeSpecificMeasurementOrFormulaData.ShapeSizeId;
    set
    {
      if (ShapeSizeId != value)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditSizeSpecificMeasurementOrFormulaShapeSizeId, () => SizeSpecificMeasurementOrFormulaData.ShapeSizeId = value);
      }
    }
  }

  public IShapeSizeDataViewModel ShapeSizeDataViewModel
  {
    get
    {
      // Matches by Id against ShapeSizeId. If nothing matches, the cache stays null and the next
      // read searches again.
      return shapeSizeDataViewModel ??= ParentViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault(itm => itm.Id == ShapeSizeId);
    }
  }

  public ISizeSpecificMeasurementOrFormulaData SizeSpecificMeasurementOrFormulaData { get; }

  public ITableItemRefMeasurementOrFormulaBaseViewModel TableItemRefMeasurementOrFormulaBaseViewModel
  {
    get { return ParentViewModel; }
  }

  public void Cleanup()
  {
    SizeSpecificMeasurementOrFormulaData.Changed -= OnSizeSpecificMeasurementOrFormulaDataChanged;
    // Dropping the cache means a read after Cleanup searches again instead of returning a stale
    // item.
    shapeSizeDataViewModel = null;
    itemChangedUiWeakEvent.Clear();
  }

  public event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>> ItemChanged
  {
    add => itemChangedUiWeakEvent.Add(value);
    remove => itemChangedUiWeakEvent.Remove(value);
  }

  public override string ToString()
  {
    return DebuggerDisplay;
  }

  private void OnSizeSpecificMeasurementOrFormulaDataChanged(object sender, EventArgs<SizeSpecificMeasurementOrFormulaDataProperties> e)
  {
    switch (e.Argument)
    {
      case SizeSpecificMeasurementOrFormulaDataProperties.ShapeSizeId:
        OnPropertyChanged(() => ShapeSizeId);
        // The cache is cleared before ShapeSizeDataViewModel is announced, so a binding that
        // re-reads it finds the size for the new id.
        shapeSizeDataViewModel = null;
        OnPropertyChanged(() => ShapeSizeDataViewModel);
        break;

      case SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm:
        OnPropertyChanged(() => LengthInCm);
        OnPropertyChanged(() => LengthInInch);
        break;
    }

    // Fires for every argument, including any without a case above.
    itemChangedUiWeakEvent.FireEvent(this, new EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>(e.Argument));
  }
}
