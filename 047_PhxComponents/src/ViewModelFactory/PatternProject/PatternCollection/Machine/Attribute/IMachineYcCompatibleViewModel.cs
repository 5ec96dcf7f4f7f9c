/*
 * Exposes a two-level read-only lookup: for two YcType values a and b,
 * YcCompatibleTypeMapping[a][b] yields their YcCompatibility. The IMcAttribYcCompatible record is
 * also exposed.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineYcCompatibleViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IReadOnlyDictionary<YcType, IReadOnlyDictionary<YcType, YcCompatibility>> YcCompatibleTypeMapping { get; }
    IMcAttribYcCompatible DataAttribute { get; }
}
