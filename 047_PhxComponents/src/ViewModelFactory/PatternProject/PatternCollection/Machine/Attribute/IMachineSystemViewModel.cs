/*
 * Read-only view of machine system values: five bool flags, a PresserFootType, the integer
 * SysCount and four doubles, plus the IMcAttribSystem record via DataAttribute. No member has a
 * setter, so none of these values can be edited through this interface.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineSystemViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribSystem DataAttribute { get; }
    bool IsReclaiming { get; }
    bool IsSecondStitchLength { get; }
    bool IsSinkerControllable { get; }
    bool IsSplit { get; }
    bool IsSplitDoubleJersey { get; }
    PresserFootType PresserFootType { get; }
    int SysCount { get; }
    double SysDistance { get; }
    double VMax { get; }
    double VMaxIntarsia { get; }
    double VMaxS0 { get; }
}
