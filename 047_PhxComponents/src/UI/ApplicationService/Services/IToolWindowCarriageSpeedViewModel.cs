/*
 * Tool window contract for showing carriage speed entries, either with no argument or for a Key16
 * array, with separate main-item and if-visible variants.
 */
using System.ComponentModel;
using Phx.Components.Data;

namespace Phx.Components.UI.ApplicationService.Services;
public interface IToolWindowCarriageSpeedViewModel : IToolWindowViewModel, INotifyPropertyChanged
{
    void ShowCarriageSpeed();
    void ShowCarriageSpeed(Key16[] carriageSpeedKeys);
    void ShowCarriageSpeedMainItems(Key16[] carriageSpeedKeys);
    void ShowCarriageSpeedIfVisible(Key16[] carriageSpeedKeys);
}
