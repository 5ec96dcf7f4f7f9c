/*
 * Declares a dialog that reports the selected device, or null when none was chosen.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineSnsSelection
{
    [Guid("1131E477-FA8E-47FE-9AAA-1E77AF1FA228")]
    public interface IMachineSnsSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
    { 
        Sns.IDevice? SelectedDevice { get; }
    }
}
