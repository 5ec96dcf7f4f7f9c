/*
 * Holds one item view model per defined raster image control data kind, built once in the
 * constructor. It offers two lookups over them: a list filtered for the design view configuration
 * and a search by kind.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind
{
  public class RasterImageControlDataKindViewModel : StaticRepository<IRasterImageControlDataKindItemViewModel, Native.RasterImageControlDataKind?>, IRasterImageControlDataKindViewModel
  {
    #region Constructors

    public RasterImageControlDataKindViewModel()
    {
      InternalItems = new AsyncObservableCollection<IRasterImageControlDataKindItemViewModel>();

      // Enum.GetValues returns each defined member in ascending order of value, so the collection
      // follows enum order. No item is created for a null kind.
      foreach (Native.RasterImageControlDataKind item in System.Enum.GetValues(typeof(Native.RasterImageControlDataKind)))
      {
        InternalItems.Add(CreateNewItem(item));
      }
    }

    #endregion Constructors

    #region Public Methods

    public IList<IRasterImageControlDataKindItemViewModel> GetItemsForDesignViewConfiguration()
    {
      List<IRasterImageControlDataKindItemViewModel> lists = new List<IRasterImageControlDataKindItemViewModel>();

      // OfType keeps only items of the concrete item class, which carries the view configuration
      // flag.
      foreach (RasterImageControlDataKindItemViewModel itemViewModel in InternalItems.OfType<RasterImageControlDataKindItemViewModel>())
      {
        if (itemViewModel.IsAllowedForViewConfiguration)
        {
          lists.Add(itemViewModel);
        }
      }

      return lists;
    }

    public IRasterImageControlDataKindItemViewModel GetItem(Native.RasterImageControlDataKind rasterImageControlDataKind)
    {
      // Returns the first item whose Value equals the kind, or null if none does.
      return Items.FirstOrDefault(itm => itm.Value == rasterImageControlDataKind);
    }

    #endregion Public Methods

    #region Internal Methods

    internal sealed override IRasterImageControlDataKindItemViewModel CreateNewItem(Native.RasterImageControlDataKind? value)
    {
      return new RasterImageControlDataKindItemViewModel(value);
    }

    #endregion Internal Methods

    #region Protected Methods

    protected override void SetBaseInformation()
    {
    }

    #endregion Protected Methods
  }
}
