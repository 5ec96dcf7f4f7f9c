/*
 * Lists every YarnQualityUnit enum value as an item view model. The constructor fills
 * InternalItems through CreateNewItem.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;

public class YarnQualityUnitViewModel :StaticRepository<IYarnQualityUnitItemViewModel, Data.PatternData.Tables.YarnQualityUnit>, IYarnQualityUnitViewModel
{
    public YarnQualityUnitViewModel()
    {
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IYarnQualityUnitItemViewModel>();

        // Enum.GetValues sorts by unsigned magnitude, so the unit with value -1 is read as a large
        // unsigned number and comes after the positive ones.
        foreach (Data.PatternData.Tables.YarnQualityUnit yarnQualityUnit in Enum.GetValues<Data.PatternData.Tables.YarnQualityUnit>())
        {
            InternalItems.Add(CreateNewItem(yarnQualityUnit));
        }
    }

    internal sealed override IYarnQualityUnitItemViewModel CreateNewItem(Data.PatternData.Tables.YarnQualityUnit value)
    {
        return new YarnQualityUnitItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }
}
