/*
 * A repository of plie model kind items, built by walking every value of the enum and making one
 * item for each. The Cylinder kind is left out of the list.
 */
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using PlieModelKindData = Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;

public class PlieModelKindViewModel : StaticRepository<IPlieModelKindItemViewModel, PlieModelKindData.PlieModelKind>, IPlieModelKindViewModel
{
  public PlieModelKindViewModel()
  {
    // The collection must exist before the loop below adds to it.
    InternalItems = new AsyncObservableCollection<IPlieModelKindItemViewModel>();

    // Enum.GetValues returns the values sorted by their underlying number, which sets the item
    // order.
    foreach (PlieModelKindData.PlieModelKind id in Enum.GetValues(typeof(PlieModelKindData.PlieModelKind)))
    {
      // Cylinder is skipped here even though the item view model has a translation key for it.
      if (id != PlieModelKindData.PlieModelKind.Cylinder)
      {
        InternalItems.Add(CreateNewItem(id));
      }
    }
  }

  internal sealed override IPlieModelKindItemViewModel CreateNewItem(PlieModelKindData.PlieModelKind value) => new PlieModelKindItemViewModel(value);

  protected override void SetBaseInformation()
  {
    // do nothing:
  }
}
