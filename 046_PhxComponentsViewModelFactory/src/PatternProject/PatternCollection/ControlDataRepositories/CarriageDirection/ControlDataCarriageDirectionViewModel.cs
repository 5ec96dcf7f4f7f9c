/*
 * Repository view model for carriage-direction control data. It wraps each stored record in an
 * item view model and, for editing, produces one new item for every value of the CarriageDirection
 * enum.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection
{
  #region Using directives

  using CarriageDirection = Phx.Components.Data.PatternData.State.CarriageDirection;

  #endregion

  public class ControlDataCarriageDirectionViewModel : ControlDataRepository<IControlDataItemCarriageDirectionViewModel, IControlDataCarriageDirectionRw>, IControlDataCarriageDirectionViewModel
  {
    #region Constructor & Destructor

    public ControlDataCarriageDirectionViewModel()
    {
      SetBaseInformation();
    }

    #endregion

    public override IControlDataItemCarriageDirectionViewModel CreateNewItem(IControlDataCarriageDirectionRw cdItem) => 
      new ControlDataItemCarriageDirectionViewModel(cdItem);

    public override IEnumerable<IControlDataItemCarriageDirectionViewModel> CreateNewEditableItems()
    {
      // Creates one new record per enum member, in the order Enum.GetValues returns them. The
      // iterator is lazy, so records are only created as the caller enumerates.
      foreach (var value in System.Enum.GetValues(typeof (CarriageDirection)))
      {
        var data = DependencyInjectionFactory.GetInstance<IControlDataCarriageDirectionRw>();
        data.SetCarriageDirectionInstruction((CarriageDirection) value);

        yield return this.CreateNewItem(data);
      }
    }
  }
}
