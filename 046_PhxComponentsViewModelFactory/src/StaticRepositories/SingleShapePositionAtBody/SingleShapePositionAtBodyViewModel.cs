/*
 * Builds the list of position items that can be offered for selection, one per member of
 * SingleShapePositionAtBody, each wrapped in its own item view model by CreateNewItem.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;

public class SingleShapePositionAtBodyViewModel : StaticRepository<ISingleShapePositionAtBodyItemViewModel, Data.PatternData.Tables.SingleShapePositionAtBody>,
    ISingleShapePositionAtBodyViewModel
{
    public SingleShapePositionAtBodyViewModel()
    {
        this.InternalItems = new AsyncObservableCollection<ISingleShapePositionAtBodyItemViewModel>();

        // Enum.GetValues returns members sorted by underlying value, so list order follows the
        // numbers, and a new enum member appears here without any code change.
        foreach (Data.PatternData.Tables.SingleShapePositionAtBody item in System.Enum.GetValues(typeof(Data.PatternData.Tables.SingleShapePositionAtBody)))
        {
            this.InternalItems.Add(this.CreateNewItem(item));
        }
    }
    internal sealed override ISingleShapePositionAtBodyItemViewModel CreateNewItem(Data.PatternData.Tables.SingleShapePositionAtBody value)
    {
        return new SingleShapePositionAtBodyItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
