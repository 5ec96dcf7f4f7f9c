/*
 * Declares a folder picker contract: callers set Title, RootFolder and CanMultiSelect and call
 * ShowDialog with a window handle, which returns a DialogExitState; SelectedFolder may be null and
 * SelectedFolders is an array.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.Dialogs.Common.FolderBrowser;

[Guid("FDDBB6D2-8833-41A7-BAFE-94436C31192B")]
public interface IFolderBrowserDialog
{
    string Title { get; set; }

    string RootFolder { get; set; }

    bool CanMultiSelect { get; set; }

    string? SelectedFolder { get; }

    string[] SelectedFolders { get; }

    DialogExitState ShowDialog(IntPtr parent);
}
