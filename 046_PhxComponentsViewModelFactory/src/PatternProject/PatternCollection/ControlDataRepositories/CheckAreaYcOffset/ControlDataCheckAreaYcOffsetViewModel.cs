/*
 * Repository view model for check-area yarn-carrier offset control data. Besides wrapping stored
 * records, it builds one editable item per offset kind, each seeded with a single entry.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset
{
  #region Using directives

  using static Phx.Components.Data.PatternData.State.IControlDataEnums;

  #endregion

  public class ControlDataCheckAreaYcOffsetViewModel : ControlDataRepository<IControlDataItemCheckAreaYcOffsetViewModel, IControlDataCheckAreaYcOffsetRw>, IControlDataCheckAreaYcOffsetViewModel
  {
    #region Constructor & Destructor

    public ControlDataCheckAreaYcOffsetViewModel()
    {
      SetBaseInformation();
    }

    #endregion

    public override IControlDataItemCheckAreaYcOffsetViewModel CreateNewItem(IControlDataCheckAreaYcOffsetRw cdItem) => 
      new ControlDataItemCheckAreaYcOffsetViewModel(cdItem);

    public override IEnumerable<IControlDataItemCheckAreaYcOffsetViewModel> CreateNewEditableItems()
    {
      foreach (var value in System.Enum.GetValues(typeof (CheckAreaYcOffsetKind)))
      {
        // Every kind except NoMoveYc starts with a 1-needle offset, and NoMoveYc starts at 0.
        var initialData = new CheckAreaYcOffsetData((CheckAreaYcOffsetKind) value, (byte) (!value.Equals(CheckAreaYcOffsetKind.NoMoveYc) ? 1 : 0));
        var data = DependencyInjectionFactory.GetInstance<IControlDataCheckAreaYcOffsetRw>();
        data.Add(initialData);

        var vm = this.CreateNewItem(data);
        ((ControlDataItemCheckAreaYcOffsetViewModel) vm).SelectorValue = new CheckAreaYcOffsetDataViewModel(initialData, (ControlDataItemCheckAreaYcOffsetViewModel) vm);

        yield return vm;
      }
    }
  }
}
