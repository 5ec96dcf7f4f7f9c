/*
 * Lists one item view model for each yarn carrier type enum value, filled in the constructor
 * through CreateNewItem.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YcType;

public class YcTypeViewModel : StaticRepository<IYcTypeItemViewModel, Data.PatternData.Machine.YcType>, IYcTypeViewModel
{
    public YcTypeViewModel()
    {
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IYcTypeItemViewModel>();

        // Every enum member is listed. A type with no explicit case in the item view model falls
        // to that class's default branches.
        foreach (var yarnCarrierType in Enum.GetValues<Data.PatternData.Machine.YcType>())
        {
            InternalItems.Add(CreateNewItem(yarnCarrierType));
        }
    }

    internal sealed override IYcTypeItemViewModel CreateNewItem(Data.PatternData.Machine.YcType value)
    {
        return new YcTypeItemViewModel(value);
    }
    
    protected override void SetBaseInformation()
    {
    }
}
