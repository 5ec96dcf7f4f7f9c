/*
 * Tool window contract exposing the current configuration, a view model accessor, and a call that
 * replaces the configuration with a new one.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.ApplicationService.Services;
public interface IToolWindowConfigurationViewModel : IToolWindowViewModel, INotifyPropertyChanged
{
    IConfigurationData CurrentConfigurationData { get; }

    ViewModelBase GetViewModel();

    void UpdateConfiguration(IConfigurationData newConfig);
}
