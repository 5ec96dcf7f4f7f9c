/*
 * Holds the cam function rows for one knitting system, one row per function key the parent
 * supports. Each row is paired with the parent's default item for that function when one exists.
 * The rows are shown through a view that hides any row with no default item, and any row whose
 * default enables neither front nor rear. When live filtering is available, the view re-checks
 * rows as those two flags change. Function state changes from the rows are stamped with this
 * system and passed up to the parent.
 */
using System.Collections;
using System.Linq.Expressions;
using System.Windows.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl;

public class SystemItemViewModel : BindingBase, ICleanup
{
  private bool isValidForMachine;

  private readonly List<CamFunctionItemViewModel> camFunctionItems = [];

  public SystemItemViewModel(
    MachineCamFunctionsViewModel parentViewModel,
    IControlDataEnums.KnittingSystem knittingSystem)
  {
    this.ParentViewModel = parentViewModel;
    this.KnittingSystem = knittingSystem;
    foreach (Phx.Components.Data.PatternData.Machine.SysFunction key in parentViewModel.SupportedFunctions.Keys)
    {
      Phx.Components.Data.PatternData.Machine.SysFunction function = key;
      // This is null when the parent has no default for the function, and the filter then hides
      // the row.
      CamFunctionDefaultItemViewModel defaultItemViewModel = parentViewModel.DefaultCamFunctionItems.FirstOrDefault<CamFunctionDefaultItemViewModel>((Func<CamFunctionDefaultItemViewModel, bool>) (itm => itm.SystemFunction == function));
      this.camFunctionItems.Add(new CamFunctionItemViewModel(this, defaultItemViewModel, function));
    }
    ListCollectionView collectionView = new ListCollectionView((IList) this.camFunctionItems);
    collectionView.Filter = new Predicate<object>(SystemItemViewModel.CamFunctionFilter);
    this.CamFunctionListCollectionView = collectionView;
    // Without live filtering, the constructor ends here, and rows are filtered only when the view
    // evaluates them, not when the front or rear flags change.
    if (!this.CamFunctionListCollectionView.CanChangeLiveFiltering)
      return;
    // dummyItem is never dereferenced. It appears only inside the expressions that supply the
    // property paths to watch.
    CamFunctionItemViewModel dummyItem = (CamFunctionItemViewModel) null;
    this.CamFunctionListCollectionView.LiveFilteringProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<bool>((Expression<Func<bool>>) (() => dummyItem.SystemFunctionDefaultItemViewModel.IsFrontFunctionEnabled)));
    this.CamFunctionListCollectionView.LiveFilteringProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<bool>((Expression<Func<bool>>) (() => dummyItem.SystemFunctionDefaultItemViewModel.IsRearFunctionEnabled)));
    this.CamFunctionListCollectionView.IsLiveFiltering = new bool?(true);
  }

  private static bool CamFunctionFilter(object obj)
  {
    return obj is CamFunctionItemViewModel camFunctionItemViewModel && camFunctionItemViewModel.SystemFunctionDefaultItemViewModel != null && (camFunctionItemViewModel.SystemFunctionDefaultItemViewModel.IsFrontFunctionEnabled || camFunctionItemViewModel.SystemFunctionDefaultItemViewModel.IsRearFunctionEnabled);
  }

  public ListCollectionView CamFunctionListCollectionView { get; }

  public MachineCamFunctionsViewModel ParentViewModel { get; }

  public IControlDataEnums.KnittingSystem KnittingSystem { get; }

  public IEnumerable<CamFunctionItemViewModel> CamFunctions => (IEnumerable<CamFunctionItemViewModel>) this.camFunctionItems;

  public bool IsValidForMachine
  {
    get => this.isValidForMachine;
    set
    {
      if (this.isValidForMachine == value)
        return;
      this.isValidForMachine = value;
      this.OnAutoPropertyChanged();
    }
  }

  public string SharedSizeSystemGroup => "sharedSizeGroup" + this.KnittingSystem.ToString();

  /// <summary>
  /// Writes this system into the passed info object before forwarding it, so the parent receives it
  /// with the system set.
  /// </summary>
  internal void OnCamFunctionStateChanged(CamFunctionInfo camFunctionInfo)
  {
    camFunctionInfo.KnittingSystem = this.KnittingSystem;
    this.ParentViewModel.OnCamFunctionStateChanged(camFunctionInfo);
  }

  /// <summary>
  /// Empties the row list that the filtered view was built over.
  /// </summary>
  public void Cleanup() => this.camFunctionItems.Clear();
}
