/*
 * Read-only view of an IMcAttribTakeDown record. It exposes a Check flag, two min/max pairs of
 * doubles (needle bed and value), and three integers: RollerTypeId, Sensors and WmfIndizes.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineTakeDownViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    bool Check { get; }
    IMcAttribTakeDown DataAttribute { get; }
    double NeedleBedMax { get; }
    double NeedleBedMin { get; }
    int RollerTypeId { get; }
    int Sensors { get; }
    double ValueMax { get; }
    double ValueMin { get; }
    int WmfIndizes { get; }
}
