/*
 * Describes a configuration item's regionized state, its reset command, and settable tooltip and
 * equality values.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;

using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;

public interface IRegionizedConfigurationInfo
{
    bool HasRegionizedData { get; }
    /// <summary>
    /// Read-only, so each implementer supplies this command itself.
    /// </summary>
    ActionCommand ResetRegionizedConfigurationDataCommand { get; }
    ToolTipInfo ToolTipInfo { get; set; }
    bool IsEqual { get; set; }
}
