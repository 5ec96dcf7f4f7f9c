/*
 * Lists every SteppingHeight member as an item, wrapping each one through CreateNewItem when the
 * repository is constructed.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;

public class SteppingHeightViewModel : StaticRepository<ISteppingHeightItemViewModel, Data.PatternData.Shape.SteppingHeight>,
    ISteppingHeightViewModel
{
    public SteppingHeightViewModel()
    {
        this.InternalItems = new AsyncObservableCollection<ISteppingHeightItemViewModel>();

        // GetValues yields members in ascending underlying value, which fixes the list order. New
        // members are picked up automatically but need a matching EnumToString resource.
        foreach (Data.PatternData.Shape.SteppingHeight item in System.Enum.GetValues(typeof(Data.PatternData.Shape.SteppingHeight)))
        {
            this.InternalItems.Add(this.CreateNewItem(item));
        }
    }

    internal sealed override ISteppingHeightItemViewModel CreateNewItem(Data.PatternData.Shape.SteppingHeight value)
    {
        return new SteppingHeightItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
