/*
 * Supplies a selectable list of WMNType values as item view models for binding. The constructor
 * gives InternalItems a collection and adds nothing to it, so the list starts empty.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

public class WmnTypeViewModel : StaticRepository<IWmnTypeItemViewModel, Data.PatternData.Tables.WMNType?>, IWmnTypeViewModel
{
    public WmnTypeViewModel()
    {
        var wmnTypes = new AsyncObservableCollection<IWmnTypeItemViewModel>();

        // wmnTypes.Add(CreateNewItem(Data.PatternData.Tables.WMNType.Horizontal)); (other version: WMNType holds WM and WMN)
        // wmnTypes.Add(CreateNewItem(Data.PatternData.Tables.WMNType.Vertical)); (other version)

        InternalItems = wmnTypes;
    }

    /// <summary>
    /// Wraps a possibly null WMNType in a WmnTypeItemViewModel, which fills its own display
    /// properties from that value.
    /// </summary>
    internal sealed override IWmnTypeItemViewModel CreateNewItem(Data.PatternData.Tables.WMNType? value)
    {
        return new WmnTypeItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
