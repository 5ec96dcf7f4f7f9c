/*
 * A repository that holds the fixed set of operation-mode items, with one item for each of the
 * three OperationModeSfo values it names. It builds them through CreateNewItem and stores them as
 * InternalItems.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;

public class OperationModeViewModel : StaticRepository<IOperationModeItemViewModel, OperationModeSfo>, IOperationModeViewModel
{
  public OperationModeViewModel()
  {
    // Items are added in this order, so InternalItems always lists DescentVoltage, Commute,
    // WorkingVoltage and holds no other modes.
    var indicatorListItems = new AsyncObservableCollection<IOperationModeItemViewModel>
    {
      CreateNewItem(OperationModeSfo.DescentVoltage),
      CreateNewItem(OperationModeSfo.Commute),
      CreateNewItem(OperationModeSfo.WorkingVoltage)
    };

    InternalItems = indicatorListItems;
  }

  protected override void SetBaseInformation()
  {
    // do nothing;
  }
  
  internal sealed override IOperationModeItemViewModel CreateNewItem(OperationModeSfo value) => new OperationModeItemViewModel(value);
}
