/*
 * A software update dialog contract that adds only a read-only IsValid flag to the shared
 * contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SoftwareUpdate;

[Guid("1CB6D926-FDCA-471C-A71B-277900D18641")]
public interface ISoftwareUpdateDialog : IDialogBase, ICleanup, IHotKeyClient
{
    public bool IsValid { get; }
}
