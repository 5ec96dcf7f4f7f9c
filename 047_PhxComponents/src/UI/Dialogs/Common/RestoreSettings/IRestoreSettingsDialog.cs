/*
 * A restore settings dialog contract: the caller may set RestoreFilePath, which is nullable, and
 * reads four flags for the customer repository, layouts, machines and reports.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.RestoreSettings;

[Guid("D294A3FD-AE80-4AC9-9350-8BEA0B05084E")]
public interface IRestoreSettingsDialog : IDialogBase, ICleanup, IHotKeyClient
{
    bool RestoreCustomerRepository { get; }

    bool RestoreLayouts { get; }

    bool RestoreMachines { get; }

    bool RestoreReports { get; }

    string? RestoreFilePath { get; set; }
}
