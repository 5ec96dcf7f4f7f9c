/*
 * Builds a fixed repository of power tension settings modes, each wrapped in an item created
 * through CreateNewItem.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;

/// <summary>
/// Holds exactly Fixed, SwingStroke and Variable in that order, not every enum member.
/// </summary>
public class PowerTensionSettingsModeViewModel : StaticRepository<IPowerTensionSettingsModeItemViewModel, Data.PatternData.Tables.PowerTensionSettingsMode?>,
    IPowerTensionSettingsModeViewModel
{
    #region Constructors and Destructor

    public PowerTensionSettingsModeViewModel()
    {
        // The items are built in a local collection, and InternalItems is set only after all three
        // have been added.
        var items = new AsyncObservableCollection<IPowerTensionSettingsModeItemViewModel>();
        items.Add(CreateNewItem(Data.PatternData.Tables.PowerTensionSettingsMode.Fixed));
        items.Add(CreateNewItem(Data.PatternData.Tables.PowerTensionSettingsMode.SwingStroke));
        items.Add(CreateNewItem(Data.PatternData.Tables.PowerTensionSettingsMode.Variable));
        InternalItems = items;
    }
    #endregion

    #region Methods

    internal sealed override IPowerTensionSettingsModeItemViewModel CreateNewItem(Data.PatternData.Tables.PowerTensionSettingsMode? value)
    {
        // value.Value throws InvalidOperationException when value is null, so callers must pass a
        // mode. The constructor passes only non-null members.
        return new PowerTensionSettingsModeItemViewModel(value.Value);
    }

    protected override void SetBaseInformation()
    {
    }
    #endregion
}
