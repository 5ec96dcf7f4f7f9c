/*
 * Builds, for one knitting system, one CamModificationItemViewModel per supported modification of
 * the parent and exposes them through a filtered ListCollectionView. An item passes the filter
 * only when its default item has front or rear enabled and is the parent's selected default item.
 * Where the view supports it, live filtering re-runs this test when those properties change. Item
 * state changes return through OnCamModificationStateChanged, which adds the system and forwards
 * to the parent, and Cleanup empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl
{
  public class SystemModificationItemViewModel : BindingBase, ICleanup
  {
    private bool isValidForMachine;
    /// <summary>
    /// Filled once in the constructor; the collection view wraps this list.
    /// </summary>
    private readonly List<CamModificationItemViewModel> camModificationItems = new List<CamModificationItemViewModel>();

    public SystemModificationItemViewModel(
      MachineCamModificationsViewModel parentViewModel,
      KnittingSystem knittingSystem)
    {
      ParentViewModel = parentViewModel;
      KnittingSystem = knittingSystem;
      foreach (var camModification in ParentViewModel.SupportedModifications.Keys)
      {
        // Pairs each supported modification with the first default item having the same
        // CamModification.
        var camModificationDefaultItemViewModel = ParentViewModel.DefaultCamModificationItems.FirstOrDefault(itm => itm.CamModification == camModification);
        camModificationItems.Add(new CamModificationItemViewModel(this, camModificationDefaultItemViewModel, camModification));
      }
      // The filter is attached before the view is published through the property.
      var collectionView = new ListCollectionView(camModificationItems);
      collectionView.Filter = CamModificationFilter;
      
      CamModificationListCollectionView = collectionView;

      // Without live filtering, changes to the watched properties do not re-run the filter by
      // themselves.
      if (CamModificationListCollectionView.CanChangeLiveFiltering)
      {
        // This null local serves only as a typed root for the expressions passed to
        // Property.NameOf.
        CamModificationItemViewModel dummyItem = null;

        CamModificationListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.CamModificationDefaultItemViewModel.IsFrontModificationEnabled));
        CamModificationListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.CamModificationDefaultItemViewModel.IsRearModificationEnabled));
        // The path reaches the parent's selection, so choosing another default item re-filters
        // every row.
        CamModificationListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.CamModificationDefaultItemViewModel.ParentViewModel.SelectedCamModificationDefaultItemViewModel));
        CamModificationListCollectionView.IsLiveFiltering = true;
      }
    }

    private static bool CamModificationFilter(object obj)
    {
      CamModificationItemViewModel camModificationItemViewModel;

      // Example: an item whose default has front enabled and rear disabled passes while that
      // default is selected, and is hidden once another one is selected. Objects that are not
      // CamModificationItemViewModel are rejected.
      var result = (camModificationItemViewModel = obj as CamModificationItemViewModel) is { } &&
                      (camModificationItemViewModel.CamModificationDefaultItemViewModel.IsFrontModificationEnabled || camModificationItemViewModel.CamModificationDefaultItemViewModel.IsRearModificationEnabled) &&
                      camModificationItemViewModel.CamModificationDefaultItemViewModel == camModificationItemViewModel.CamModificationDefaultItemViewModel.ParentViewModel.SelectedCamModificationDefaultItemViewModel;

      return result;
    }

    public ListCollectionView CamModificationListCollectionView { get; }

    public MachineCamModificationsViewModel ParentViewModel { get; }

    public KnittingSystem KnittingSystem { get; }

    public IEnumerable<CamModificationItemViewModel> CamModifications => camModificationItems;

    public bool IsValidForMachine
    {
      get => isValidForMachine;
      set
      {
        if (isValidForMachine == value)
          return;
        isValidForMachine = value;
        OnAutoPropertyChanged();
      }
    }

    public string SharedSizeSystemGroup => "sharedSizeGroup" + KnittingSystem;

    internal void OnCamModificationStateChanged(CamModificationInfo camModificationInfo)
    {
      // Adds this row's system before forwarding to the parent.
      camModificationInfo.KnittingSystem = KnittingSystem;
      ParentViewModel.OnCamModificationStateChanged(camModificationInfo);
    }

    public void Cleanup()
    {
      // Empties the list that the collection view wraps.
      camModificationItems.Clear();
    }
  }
}
