/*
 * PossibleDalranixYcSettings takes two bool flags, clamp and kw, and returns
 * IMcAttribYcSettingItem entries. DataAttribute exposes the IMcAttribYcSettings record.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineYcSettingsViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IEnumerable<IMcAttribYcSettingItem> PossibleDalranixYcSettings(bool clamp, bool kw);
    IMcAttribYcSettings DataAttribute { get; }
}
