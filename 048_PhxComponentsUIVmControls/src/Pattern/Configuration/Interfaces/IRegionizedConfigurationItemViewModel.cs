/*
 * Adds cleanup and a reload step to the regionized info contract. The owner injects delegates that
 * reset a configuration property, test whether a property is regionized, and look up region info
 * by key. The owner also sets the section view model.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;

using System;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

public interface IRegionizedConfigurationItemViewModel : IRegionizedConfigurationInfo, ICleanup
{
    SectionViewModelBase SectionViewModelBase { get; set; }
    Action<Phx.Components.Data.PatternData.Config.ConfigurationProperties> ResetValue { get; set; }
    Func<Phx.Components.Data.PatternData.Config.ConfigurationProperties, bool> GetIsRegionized { get; set; }
    Func<Phx.Components.Data.Key16, IRegionItemInfo> GetRegionInfo { get; set; }
    void Reload();
}
