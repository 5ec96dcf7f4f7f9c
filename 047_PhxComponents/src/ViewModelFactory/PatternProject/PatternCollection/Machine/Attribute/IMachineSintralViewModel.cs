/*
 * Presents a read-only view of Sintral settings: five integer sizes and the TypeNameSintral string
 * are getters, and DataAttribute gives direct access to the IMcAttribSintral record itself.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineSintralViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribSintral DataAttribute { get; }
    int JacLineCount { get; }
    int PABufferWidth { get; }
    int PANPBufferWidth { get; }
    int SintralLineCount { get; }
    int SintralLinesWidth { get; }
    string TypeNameSintral { get; }
}
