/*
 * Exposes an IMcAttribSetup record for binding. Type is the only writable member,
 * PossibleSetupTypes offers candidate values for it, and AttributeChanged carries a
 * SetupProperties payload.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineSetupViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribSetup DataAttribute { get; }

    SetupType[] PossibleSetupTypes { get; }
    SetupType Type { get; set; }

    event EventHandler<EventArgs<SetupProperties>>? AttributeChanged;
}
