/*
 * Gathers layout configuration, general options and default view settings under one bindable view
 * model. It can save the layout configuration on its own, and runs a save step before close that
 * takes the window state string and a repository-item flag.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Option;

public interface IOptionManagementViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    // Layout configuration
    ILayoutConfigurationViewModel LayoutConfigurationViewModel { get; }

    // General options
    IGeneralOptionViewModel GeneralOptionViewModel { get; }

    // Default view settings
    IDefaultViewSettingsViewModel DefaultViewSettingsViewModel { get; }

    // Methods
    void SaveLayoutConfiguration();
    // Saving
    void SaveBeforeClose(string positionSizeAndWindowsState, bool isRepositoryItem);
}
