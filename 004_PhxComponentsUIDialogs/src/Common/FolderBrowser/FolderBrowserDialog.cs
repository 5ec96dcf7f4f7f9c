using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.Dialogs.Common.FolderBrowser;

/// <summary>
/// The folder picker the services ask for by IFolderBrowserDialog: a common open dialog in folder
/// mode that starts in RootFolder; the picked folders are kept for SelectedFolder(s).
/// </summary>
public class FolderBrowserDialog : IFolderBrowserDialog
{
    public string Title { get; set; }

    public string RootFolder { get; set; }

    public bool CanMultiSelect { get; set; }

    public string? SelectedFolder => this.SelectedFolders.FirstOrDefault();

    public string[] SelectedFolders { get; private set; } = Array.Empty<string>();

    public DialogExitState ShowDialog(IntPtr parent)
    {
        using var dialog = new CommonOpenFileDialog
        {
            IsFolderPicker = true,
            Multiselect = this.CanMultiSelect,
            EnsurePathExists = true,
            InitialDirectory = this.RootFolder,
        };

        if (this.Title != null)
        {
            dialog.Title = this.Title;
        }

        if (dialog.ShowDialog(parent) != CommonFileDialogResult.Ok)
        {
            return DialogExitState.Cancel;
        }

        this.SelectedFolders = dialog.FileNames.ToArray();
        return DialogExitState.OK;
    }
}
