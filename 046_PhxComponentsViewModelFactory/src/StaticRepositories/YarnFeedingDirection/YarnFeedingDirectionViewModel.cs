/*
 * Holds one item view model for each YarnFeedingDirection enum value, built through CreateNewItem
 * in the order that Enum.GetValues returns them, which is by unsigned magnitude.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;

public class YarnFeedingDirectionViewModel : StaticRepository<IYarnFeedingDirectionItemViewModel, Data.PatternData.Tables.YarnFeedingDirection>, IYarnFeedingDirectionViewModel
{
    public YarnFeedingDirectionViewModel()
    {
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IYarnFeedingDirectionItemViewModel>();

        // A member added to the enum is listed automatically. Without a matching case in the item
        // view model, it gets the empty key and no icon.
        foreach (Data.PatternData.Tables.YarnFeedingDirection YarnFeedingDirection in Enum.GetValues<Data.PatternData.Tables.YarnFeedingDirection>())
        {
            InternalItems.Add(CreateNewItem(YarnFeedingDirection));
        }
    }

    internal sealed override IYarnFeedingDirectionItemViewModel CreateNewItem(Data.PatternData.Tables.YarnFeedingDirection value)
    {
        return new YarnFeedingDirectionItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }
}
