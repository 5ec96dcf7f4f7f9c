/*
 * A dialog contract that adds only a parameterless Init to the shared dialog, cleanup and hot key
 * contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.MultiplySwitchableCycles;

[Guid("5787C144-8337-41A0-B550-3049CBDF02D6")]
public interface IMultiplySwitchableCyclesDialog: IDialogBase, ICleanup, IHotKeyClient
{
    void Init();
}
