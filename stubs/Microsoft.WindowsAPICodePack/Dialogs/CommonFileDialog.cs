// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialog, CommonOpenFileDialog and
// CommonSaveFileDialog: the settings are handed to the WPF file dialogs (Microsoft.Win32), which
// return the path the user picked. Added controls (group and combo boxes) are not shown there; they
// keep the selection the caller set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public abstract class CommonFileDialog : IDisposable
    {
        private readonly List<(ShellContainer Place, FileDialogAddPlaceLocation Location)> places = new List<(ShellContainer, FileDialogAddPlaceLocation)>();
        protected readonly List<string> fileNames = new List<string>();

        protected CommonFileDialog()
        {
        }

        protected CommonFileDialog(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public CommonFileDialogFilterCollection Filters { get; } = new CommonFileDialogFilterCollection();

        public CommonFileDialogControlCollection<CommonFileDialogControl> Controls { get; } = new CommonFileDialogControlCollection<CommonFileDialogControl>();

        public string InitialDirectory { get; set; }

        public string DefaultDirectory { get; set; }

        public string DefaultExtension { get; set; }

        public string DefaultFileName { get; set; }

        public bool EnsureValidNames { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureFileExists { get; set; }

        /// <summary>The 1-based index of the filter the user chose.</summary>
        public int SelectedFileTypeIndex { get; protected set; }

        /// <summary>
        /// Before any accepted dialog this gives null, and after a cancel it keeps the last
        /// accepted path. The Windows API Code Pack throws InvalidOperationException when no name
        /// is available.
        /// </summary>
        public string FileName => fileNames.FirstOrDefault();

        public void AddPlace(ShellContainer place, FileDialogAddPlaceLocation location)
        {
            places.Add((place, location));
        }

        public void AddPlace(string path, FileDialogAddPlaceLocation location)
        {
            places.Add((ShellFileSystemFolder.FromFolderPath(path), location));
        }

        public CommonFileDialogResult ShowDialog() => Show(null);

        public CommonFileDialogResult ShowDialog(Window window) => Show(window);

        /// <summary>
        /// The handle is ignored here and the dialog opens without an owner, unlike the Windows API
        /// Code Pack, which parents the dialog to that window.
        /// </summary>
        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle) => Show(null);

        protected abstract Microsoft.Win32.CommonDialog CreateDialog();

        protected abstract void ReadResult(Microsoft.Win32.CommonDialog dialog);

        private CommonFileDialogResult Show(Window owner)
        {
            var dialog = CreateDialog();
            if (dialog is Microsoft.Win32.FileDialog fileDialog)
            {
                fileDialog.Title = Title;
                fileDialog.Filter = string.Join("|", Filters.Select(f => f.ToFilterString()));
                fileDialog.InitialDirectory = InitialDirectory ?? DefaultDirectory;
                fileDialog.DefaultExt = DefaultExtension;
                fileDialog.FileName = DefaultFileName;
                fileDialog.CheckPathExists = EnsurePathExists;
                fileDialog.CheckFileExists = EnsureFileExists;
                fileDialog.ValidateNames = EnsureValidNames;
                foreach (var place in places.OrderBy(p => p.Location == FileDialogAddPlaceLocation.Top ? 0 : 1))
                    fileDialog.CustomPlaces.Add(new Microsoft.Win32.FileDialogCustomPlace(place.Place.ParsingName));
            }
            else if (dialog is Microsoft.Win32.OpenFolderDialog folderDialog)
            {
                folderDialog.Title = Title;
                folderDialog.InitialDirectory = InitialDirectory ?? DefaultDirectory;
                folderDialog.FolderName = DefaultFileName;
            }

            var ok = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (ok != true) return CommonFileDialogResult.Cancel;
            fileNames.Clear();
            ReadResult(dialog);
            if (dialog is Microsoft.Win32.FileDialog shown) SelectedFileTypeIndex = shown.FilterIndex;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }

    public sealed class CommonOpenFileDialog : CommonFileDialog
    {
        public CommonOpenFileDialog()
        {
        }

        public CommonOpenFileDialog(string name) : base(name)
        {
        }

        public bool Multiselect { get; set; }

        public bool IsFolderPicker { get; set; }

        public IEnumerable<string> FileNames => fileNames;

        public ICollection<ShellObject> FilesAsShellObject => fileNames.Select(ShellObject.FromParsingName).ToList();

        protected override Microsoft.Win32.CommonDialog CreateDialog() =>
            IsFolderPicker
                ? new Microsoft.Win32.OpenFolderDialog { Multiselect = Multiselect }
                : new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect };

        protected override void ReadResult(Microsoft.Win32.CommonDialog dialog)
        {
            if (dialog is Microsoft.Win32.OpenFolderDialog folderDialog) fileNames.AddRange(folderDialog.FolderNames);
            else fileNames.AddRange(((Microsoft.Win32.OpenFileDialog)dialog).FileNames);
        }
    }

    public sealed class CommonSaveFileDialog : CommonFileDialog
    {
        public CommonSaveFileDialog()
        {
        }

        public CommonSaveFileDialog(string name) : base(name)
        {
        }

        public bool AlwaysAppendDefaultExtension { get; set; }

        public ShellObject FileAsShellObject => FileName == null ? null : ShellObject.FromParsingName(FileName);

        protected override Microsoft.Win32.CommonDialog CreateDialog() =>
            new Microsoft.Win32.SaveFileDialog { AddExtension = AlwaysAppendDefaultExtension };

        protected override void ReadResult(Microsoft.Win32.CommonDialog dialog)
        {
            fileNames.Add(((Microsoft.Win32.SaveFileDialog)dialog).FileName);
        }
    }

    /// <summary>A filter of the file type list: a display name and its extensions.</summary>
    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter()
        {
        }

        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            DisplayName = rawDisplayName;
            if (string.IsNullOrEmpty(extensionList)) return;
            foreach (var extension in extensionList.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                Extensions.Add(extension.Trim().TrimStart('*').TrimStart('.'));
        }

        public string DisplayName { get; set; }

        public Collection<string> Extensions { get; } = new Collection<string>();

        internal string ToFilterString()
        {
            var patterns = string.Join(";", Extensions.Select(e => "*." + e));
            if (Extensions.Count == 0) patterns = "*.*";
            return $"{DisplayName} ({patterns})|{patterns}";
        }
    }

    public class CommonFileDialogFilterCollection : Collection<CommonFileDialogFilter>
    {
    }
}
