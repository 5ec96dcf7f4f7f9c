/*
 * Holds the Behavior sub-tab of the carriage speed setup container. It has no table of its own:
 * its data contract is the configuration data reached through the parent container's pattern
 * project, and it exposes a list of Key16 keys that the view can bind to and replace. Key
 * handling, cleanup and committing edits do nothing here.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class CarriageSpeedBehaviorSubContainerViewModel : ContainerViewModelBase<CarriageSpeedSubTab>
{
    /// <summary>
    /// Starts as an empty list rather than null, so bindings see no keys until a list is assigned.
    /// </summary>
    private IList<Key16> activeSinglePatternFilter = new List<Key16>();

    public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel
    {
        get;
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel => CarriageSpeedContainerViewModel.PatternProjectDataViewModel;

    public override IDataContract DataContract
    {
        get;
    }

    public IList<Key16> ActiveSinglePatternFilter
    {
        get
        {
            return activeSinglePatternFilter;
        }
        set
        {
            // object.Equals on lists compares references, because List<T> does not override
            // Equals. Assigning a new list with the same keys still raises the notification,
            // reassigning the same instance does not, and adding or removing keys in place raises
            // nothing.
            if (!object.Equals(ActiveSinglePatternFilter, value))
            {
                activeSinglePatternFilter = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Orders sub-tabs by the numeric value of ContainerValue.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public CarriageSpeedBehaviorSubContainerViewModel(CarriageSpeedContainerViewModel carriageSpeedContainerViewModel)
        : base(CarriageSpeedSubTab.Behavior)
    {
        // This must be assigned first, because the next line reads PatternProjectDataViewModel,
        // which goes through this container.
        CarriageSpeedContainerViewModel = carriageSpeedContainerViewModel;
        DataContract = PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return false;
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
    }

    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
        base.Name = base.Translation["SetupData_CarriageSpeedContainer_Behavior"].ToString();
        // Raising the change for Translation makes bindings that read translated text through it
        // refresh after a language switch.
        OnPropertyChanged(() => Translation);
    }

    internal override void CommitTableEditBeforeClose()
    {
    }
}
