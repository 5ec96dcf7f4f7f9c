using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.FileOpen;

/// <summary>
/// The Open command of the ribbon, backstage and start page: the user picks documents of the kinds
/// the main window opens (MainWindowService.OpenFile), and each one is opened in its own
/// application process, like a recent document.
/// </summary>
public class FileOpenDialog : IFileOpenDialog
{
    public bool DoFileOpen(Window parentWindow, string? initialDirectory = null)
    {
        var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        using var dialog = new CommonOpenFileDialog
        {
            EnsureFileExists = true,
            EnsurePathExists = true,
            Multiselect = true,
            InitialDirectory = string.IsNullOrEmpty(initialDirectory) ? interProcessData.GetLastDirectory() : initialDirectory,
        };

        dialog.Filters.Add(new CommonFileDialogFilter(
            TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterAllDocuments"].ToString(),
            ".spf, .spfkw, .slsf, .slsfkw, .sgsf, .gks, .srf, .sdpf, .spef, .sprf, .smf, .scaf, .smaf, .spfm1, .smfm1, .simx, .jac, .shp, .dxf"));

        var result = parentWindow != null ? dialog.ShowDialog(parentWindow) : dialog.ShowDialog();
        if (result != CommonFileDialogResult.Ok || !dialog.FileNames.Any())
        {
            return false;
        }

        interProcessData.SetLastDirectory(Path.GetDirectoryName(dialog.FileNames.First()));
        foreach (var fileName in dialog.FileNames)
        {
            ProcessStarter.StartPhxApp("\"" + fileName + "\"");
        }

        return true;
    }
}
