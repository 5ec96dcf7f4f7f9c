/*
 * Declares a machine-creation dialog with no Init member, so callers only read back the name
 * entered and the resulting machine data.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineCreation
{
    [Guid("99A54B1A-83B3-43D8-994F-E7972C7C51AB")]
    public interface IMachineCreationFromKnitExplorerDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        string NameForCreation { get; }

        IMachineData MachineData { get; }
    }
}
