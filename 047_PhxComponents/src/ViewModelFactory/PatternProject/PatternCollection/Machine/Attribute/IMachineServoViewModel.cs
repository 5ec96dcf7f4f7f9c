/*
 * Declares a read-only view of servo values for data binding: ten getters expose double and int
 * settings, and DataAttribute hands out the underlying IMcAttribServo record.
 * INotifyPropertyChanged lets bound views refresh when a value changes.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineServoViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    double RampLengthStart { get; }
    double RampLengthStopp { get; }
    double VRef { get; }
    double VFactor { get; }
    double DistanceRotationFactor { get; }
    int RampType { get; }
    int Type { get; }
    int FastTurningBack { get; }
    int SWEndSwitchLeft { get; }
    int SWEndSwitchRight { get; }
    IMcAttribServo DataAttribute { get; }
}
