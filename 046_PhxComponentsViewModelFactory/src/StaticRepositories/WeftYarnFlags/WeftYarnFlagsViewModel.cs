using System;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

/// <summary>
/// View Model to enumerate all available values of <see cref="WeftYarnFlags"/>
/// </summary>
public class WeftYarnFlagsViewModel : StaticRepository<IWeftYarnFlagsItemViewModel, Phx.Components.Data.PatternData.Tables.WeftYarnFlags>, IWeftYarnFlagsViewModel
{
    /// <summary>
    /// Initializes a new instance of <see cref="WeftYarnFlagsViewModel"/>
    /// </summary>
    public WeftYarnFlagsViewModel()
    {
        // fill list with all WeftYarnFlags
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IWeftYarnFlagsItemViewModel>();
        // Every declared member of the enum becomes one entry, in the order Enum.GetValues
        // returns, so a new enum member shows up in the list with no change here.
        foreach (Phx.Components.Data.PatternData.Tables.WeftYarnFlags item in Enum.GetValues(typeof(Phx.Components.Data.PatternData.Tables.WeftYarnFlags)))
        {
            InternalItems.Add(CreateNewItem(item));
        }
    }

    /// <summary>
    /// Sealed so that every entry in this repository is always a WeftYarnFlagsItemViewModel built
    /// from exactly one enum value.
    /// </summary>
    internal sealed override IWeftYarnFlagsItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.WeftYarnFlags value)
    {
        return new WeftYarnFlagsItemViewModel(value);
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        // do nothing
    }
}
