/*
 * A dialog contract with two settable flags, IsEALL and IsEAY, on top of the shared dialog,
 * cleanup and hot key contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SendToMachine;

[Guid("A46B9E8F-2C11-43CA-AF62-4DF752957896")]
public interface ISendToMachineDialog:IDialogBase, ICleanup, IHotKeyClient
{
    public bool IsEALL { get; set; }
    public bool IsEAY { get; set; }
}
