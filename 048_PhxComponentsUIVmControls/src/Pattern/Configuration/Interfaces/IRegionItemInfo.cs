/*
 * Contract for a configuration region entry: its project view model, active flag, name, read-only
 * UI value and project-config flag.
 */
using Phx.Components.ViewModelFactory.PatternProject;
    
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;

public interface IRegionItemInfo
{
    IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }
    bool IsActiveRegion { get; set; }
    string RegionName { get; set; }
    string UiValue { get; }
    bool IsProjectConfig { get; set; }
}
