/*
 * Lists one item view model for each YarnRotationModel enum value. The constructor fills
 * InternalItems through CreateNewItem, and SetBaseInformation adds nothing.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;

public class YarnRotationModelViewModel : StaticRepository<IYarnRotationModelItemViewModel, Data.PatternData.Yarn.YarnRotationModel>, IYarnRotationModelViewModel
{
    public YarnRotationModelViewModel()
    {
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IYarnRotationModelItemViewModel>();

        // The list follows the enum, so a new member appears here without change, but the item's
        // switch maps only Automatic and Manual to keys.
        foreach (Data.PatternData.Yarn.YarnRotationModel YarnRotationModel in Enum.GetValues<Data.PatternData.Yarn.YarnRotationModel>())
        {
            InternalItems.Add(CreateNewItem(YarnRotationModel));
        }
    }

    internal sealed override IYarnRotationModelItemViewModel CreateNewItem(Data.PatternData.Yarn.YarnRotationModel value)
    {
        return new YarnRotationModelItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
