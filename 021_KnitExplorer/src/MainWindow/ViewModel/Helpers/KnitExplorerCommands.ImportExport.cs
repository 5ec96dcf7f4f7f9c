/*
 * Implements the can-execute checks and execute handlers behind the explorer's send-to-machine,
 * quick-info, import and export commands, all acting on providerViewModel's active directory and
 * current selection. Import handlers show a CommonOpenFileDialog and pass each chosen file to the
 * active directory's ImportFromFile or ImportJacFromFile. The folder import walks a disk folder
 * recursively and creates one repository directory per subfolder. Export handlers write the
 * selected items, or a whole directory tree, to a chosen disk folder through BuildFileName and
 * ExportElement. Every dialog opens in the folder kept by InterProcessData, and the longer loops
 * show a wait cursor that is put back once they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;
using KnitExplorer.RepositoryProviderViewModels.Items;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    /// <summary>
    /// Enthält alle für KnitExplorer relevanten Befehle welche eine
    /// Registerkarte des RepositoryProvider ansteuert.
    /// 
    /// Definiert Kondition ob Befehl angesprochen werden darf (OnCommandCanExecute), 
    /// dann Befehl (OnCommandExecute).
    /// </summary>
    public partial class KnitExplorerCommands : BindingBase
    {
        /// <summary>
        /// Enabled only outside the recycle bin, with exactly one selected item that is a machine
        /// whose last known status is Online.
        /// </summary>
        private bool OnSendToMachineCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
                return false;

            // The cast yields null when the first item is not a machine, so a single selected
            // pattern makes the null-conditional comparison below false.
            var selected = providerViewModel.SelectedItems.FirstOrDefault() as RepositoryMachineViewModel;
            return providerViewModel.SelectedItems.Count == 1 && selected?.LastOnlineStatus == OnlineStatus.Online;
        }

        /// <summary>
        /// Flips the quick-info flag and returns the new state, so a call that starts from false
        /// returns true.
        /// </summary>
        private bool OnToggleQuickInfoStateCommandExecute()
        {
            providerViewModel.ShowItemsQuickInfo = !providerViewModel.ShowItemsQuickInfo;
            return providerViewModel.ShowItemsQuickInfo;
        }

        /// <summary>
        /// Disabled while a search is active or while any selected item reports
        /// BaseCanEditDisplayName; an empty selection passes the All check, so it is enabled.
        /// </summary>
        private bool OnToggleQuickInfoStateCommandCanExecute(object obj)
        {
            return !providerViewModel.SearchOptions.IsSearchActive && providerViewModel.SelectedItems.All(d => !(d.BaseCanEditDisplayName));
        }

        private bool OnImportCommandCanExecute(object obj)
        {
            var d = providerViewModel.ActiveDirectory;
            if (false /* other version: d?.RepositoryItem.RepositoryKind == RepositoryKind.Samba (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline || providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return false;
                }
            }
            // File import needs a non-null active directory that is a subdirectory; the && keeps
            // IsSubDirectory from being read when ActiveDirectory is null.
            return providerViewModel.ActiveDirectory != null &&
                   providerViewModel.ActiveDirectory.IsSubDirectory;
        }

        private bool OnImportFolderStructureCommandCanExecute(object obj)
        {
            var d = providerViewModel.ActiveDirectory;
            if (false /* other version: d?.RepositoryItem.RepositoryKind == RepositoryKind.Samba (no such repository kind here) */)
            {
                return false;
            }
            // With a null ActiveDirectory, the ?. yields null, which is not equal to RecycleBin,
            // so the first operand is true; the second operand is what actually rejects null.
            return providerViewModel.ActiveDirectory?.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin &&
                   providerViewModel.ActiveDirectory != null;
        }

        private bool OnExportFolderStructureCommandCanExecute(object obj)
        {
            var d = providerViewModel.ActiveDirectory;
            if (false /* other version: d?.RepositoryItem.RepositoryKind == RepositoryKind.Samba (no such repository kind here) */)
            {
                return false;
            }
            // Same rule as the folder-structure import: any non-null active directory except the
            // recycle bin.
            return providerViewModel.ActiveDirectory?.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin &&
                   providerViewModel.ActiveDirectory != null;
        }

        private bool OnImportJacCommandCanExecute(object obj)
        {
            var d = providerViewModel.ActiveDirectory;
            if (false /* other version: d?.RepositoryItem.RepositoryKind == RepositoryKind.Samba (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline || providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return false;
                }
            }
            // Jacquard import uses the same rule as the plain file import: a non-null active
            // subdirectory.
            return providerViewModel.ActiveDirectory != null &&
                 providerViewModel.ActiveDirectory.IsSubDirectory;
        }

        /// <summary>
        /// From Hard drive -> to server
        /// </summary>
        private void OnImportCommandExecute()
        {
            // The filters differ by target: a machine folder accepts only machine files, and any
            // other folder accepts the eight element types.
            var fileDialog = new CommonOpenFileDialog();

            // Create a filter for knitting elements and pattern elements
            if (!providerViewModel.IsMachineFolder())
            {
                // This combined filter is added first, so the dialog opens with all element
                // extensions visible at once.
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterAllKnitExplorerDocuments"].ToString(), ".smf, .spef, .scaf, .smaf, .syf, .sytf, .slsf, .sgsf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterKnittingElements"].ToString(), ".smf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterPatternElements"].ToString(), ".spef"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterColorArrangeElements"].ToString(), ".scaf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterKnittingArrangeElements"].ToString(), ".smaf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_YarnType"].ToString(), ".syf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_YarnTexture"].ToString(), ".sytf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_LineShape"].ToString(), ".slsf"));
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_GradingShape"].ToString(), ".sgsf"));
            }

            if (providerViewModel.IsMachineFolder())
            {
                fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_Machine"].ToString(), ".smd"));
            }

            // The shortcut to the user's knitting elements folder is pinned only when that folder
            // exists on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                fileDialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
            }

            fileDialog.DefaultExtension = ".smf";
            // Starts in the folder remembered from the last import or export, shared with the
            // other dialogs here.
            fileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportExportKnitExplorer();
            // Several files can be chosen, and each one is imported separately in the loop below.
            fileDialog.Multiselect = true;

            // Any result other than Cancel goes on to the import.
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var filenames = fileDialog.FileNames;

            if ((providerViewModel.ActiveDirectory != null) && filenames.Any())
            {
                var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // The remembered folder is taken from the first selected file and stored before
                // importing, so it is set even if an import call fails.
                InterProcessData.SetLastDirectoryForImportExportKnitExplorer(Path.GetDirectoryName(filenames.First()));
                foreach (var filename in filenames)
                {
                    // Each file lands in whichever directory is active; no extension check is made
                    // here, since the dialog filters already narrowed the choice.
                    providerViewModel.ActiveDirectory.ImportFromFile(filename);
                }
                // Puts back whatever cursor override was in place before, which may be null.
                System.Windows.Input.Mouse.OverrideCursor = oldCursor;

            }
        }

        /// <summary>
        /// From Hard drive -> to server
        /// </summary>
        private void OnImportFolderStructureCommandExecute()
        {
            // In folder-picker mode, FileName holds the path of the chosen folder.
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                dialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
            }

            dialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportExportKnitExplorer();

            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // An empty FileName or no active directory ends the command without importing
            // anything.
            if ((providerViewModel.ActiveDirectory != null) && dialog.FileName != string.Empty)
            {
                var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // Imports the whole chosen tree into the active directory under the wait cursor.
                ImportFoldersAndFiles(dialog.FileName);
                System.Windows.Input.Mouse.OverrideCursor = oldCursor;

            }
        }

        /// <summary>
        /// From  server-> To Hard drive 
        /// </summary>
        private void OnExportFolderStructureCommandExecute()
        {
            // Picks the disk folder that the active repository directory will be exported into.
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                dialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
            }

            dialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportExportKnitExplorer();

            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            if ((providerViewModel.ActiveDirectory != null) && dialog.FileName != string.Empty)
            {
                var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // ExportFoldersAndFiles creates a subfolder named after the active directory
                // inside the chosen folder and writes the tree there.
                ExportFoldersAndFiles(dialog.FileName);
                System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            }
        }
        /// <summary>
        /// Imports one disk folder into the current ActiveDirectory, then repeats for each
        /// subfolder. ImportFromFile, ImportJacFromFile and AddDirectory all act on
        /// ActiveDirectory, so the recursion works by switching ActiveDirectory to each new child
        /// before descending.
        /// </summary>
        private void ImportFoldersAndFiles(string directory)
        {
            var files = Directory.GetFiles(directory);
            foreach (var file in files)
            {
                // Extensions are compared with ==, which is case-sensitive: "a.SMF" matches none
                // of them and is skipped. The list is the eight element types plus the machine
                // extension; any other file is ignored silently.
                if (Path.GetExtension(file) == ".smf"
                         || Path.GetExtension(file) == ".spef"
                         || Path.GetExtension(file) == ".scaf"
                         || Path.GetExtension(file) == ".smaf"
                         || Path.GetExtension(file) == ".syf"
                         || Path.GetExtension(file) == ".sytf"
                         || Path.GetExtension(file) == ".slsf"
                         || Path.GetExtension(file) == ".sgsf"
                         || Path.GetExtension(file) == ".smd"
                         )
                {
                    providerViewModel.ActiveDirectory.ImportFromFile(file);
                }
                else if (Path.GetExtension(file) == ".jac")
                {
                    // Jacquard files take their own import path, the same one used by the Jacquard
                    // import command.
                    providerViewModel.ActiveDirectory.ImportJacFromFile(file);
                }
            }

            // Every child directory is created first and paired with its disk path, and only then
            // entered. Creating and recursing in one loop would leave ActiveDirectory on the
            // previous child, so later siblings would be nested inside it.
            var directories = new List<Tuple<RepositoryDirectoryViewModel, string>>();

            foreach (var newDirectory in Directory.GetDirectories(directory))
            {

                Guid newGuid = Guid.NewGuid();
                // The fresh Guid lets the new entry be found again straight away among
                // RepositoryItems; First throws if AddDirectory did not add an item with that id.
                providerViewModel.ActiveDirectory.AddDirectory(newGuid, false);
                var newDirectoryItem = providerViewModel.ActiveDirectory.RepositoryItems.First(x => x.ItemId == newGuid);
                // GetFileNameWithoutExtension drops anything after the last dot, so a disk folder
                // "Old.Patterns" becomes the repository directory "Old".
                newDirectoryItem.DisplayName = Path.GetFileNameWithoutExtension(newDirectory);
                // The as-cast yields null if the new item is not a RepositoryDirectoryViewModel.
                RepositoryDirectoryViewModel repositoryDirectoryViewModel = newDirectoryItem as RepositoryDirectoryViewModel;
                directories.Add(new Tuple<RepositoryDirectoryViewModel, string>(repositoryDirectoryViewModel,newDirectory));
            }

            foreach(Tuple<RepositoryDirectoryViewModel,string> directory1 in directories)
            {
                // Switches the active directory to the new child so that the nested call imports
                // into it.
                providerViewModel.ActiveDirectory = directory1.Item1;
                ImportFoldersAndFiles(directory1.Item2);
            }
            
        }
        /// <summary>
        /// Writes the active directory and all its contents under the chosen disk folder, always
        /// using the schema instance after LoadLatestSchema, unlike the single-item export where a
        /// file version is chosen.
        /// </summary>
        private void ExportFoldersAndFiles(string directory)
        {
            var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            schema.LoadLatestSchema();
            var activeDirectory = providerViewModel.ActiveDirectory;

            // For "C:\Out" and an active directory named "Stock", this creates "C:\Out\Stock";
            // CreateDirectory does not fail if that folder already exists.
            DirectoryInfo dir = Directory.CreateDirectory(directory+"\\"+activeDirectory.DisplayName);

            ExportFoldersAndItems(activeDirectory, dir.FullName, schema);
    }
        /// <summary>
        /// Depth-first walk: a directory item becomes a disk subfolder named by its DisplayName and
        /// is recursed into, and every other item is written into the current folder.
        /// </summary>
        private void ExportFoldersAndItems(RepositoryDirectoryViewModel activeDirectory, string newDirectory, IStorageSchema schema)
        {

            foreach (var RepositoryItem in activeDirectory.RepositoryItems)
            {
                if (RepositoryItem.IsDirectory)
                {
                    DirectoryInfo dir = Directory.CreateDirectory(newDirectory + "\\" + RepositoryItem.DisplayName);
                    ExportFoldersAndItems(RepositoryItem as RepositoryDirectoryViewModel, dir.FullName, schema);
                }
                else
                {
                    // The trailing backslash is added because BuildFileName receives a folder
                    // path, as in the single export where the chosen path gets the same suffix. No
                    // overwrite prompt or CanExportElement check happens on this path.
                    var fileName = BuildFileName(newDirectory+"\\", RepositoryItem);
                    ExportElement(fileName, schema, RepositoryItem);
                }
            }
        }

        /// <summary>
        /// From Hard drive -> to server
        /// </summary>
        private void OnImportJacCommandExecute()
        {
            // Same flow as the plain file import, but limited to Jacquard files and routed to
            // ImportJacFromFile.
            var fileDialog = new CommonOpenFileDialog();

            // Create a filter for JAC-files
            fileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterJacquard"].ToString(), ".jac"));

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                fileDialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
            }

            fileDialog.DefaultExtension = ".jac";
            fileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportExportKnitExplorer();
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var filenames = fileDialog.FileNames;

            if ((providerViewModel.ActiveDirectory != null) && filenames.Any())
            {
                var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // As in the plain import, the folder of the first chosen file is remembered before
                // any import runs.
                InterProcessData.SetLastDirectoryForImportExportKnitExplorer(Path.GetDirectoryName(filenames.First()));
                foreach (var filename in filenames)
                {
                    providerViewModel.ActiveDirectory.ImportJacFromFile(filename);
                }
                System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// Export needs an active subdirectory, at least one selected item and a valid file version
        /// for the selection. Every selected item must be one of the eight element types, so a
        /// selection holding a machine or a folder disables the command.
        /// </summary>
        private bool OnExportCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory == null)
            {
                return false;
            }

            if (IsFileVersionInvalidForSelection())
            {
                return false;
            }

            // Any() is needed because All() returns true on an empty selection.
            return providerViewModel.ActiveDirectory.IsSubDirectory && providerViewModel.SelectedItems.Any() && providerViewModel.SelectedItems.All(itm => (itm.RepositoryItemType == RepositoryItemType.KnittingElement ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.PatternElement ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.ColorArrangement ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.ModuleArrangement ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.YarnType ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.YarnTexture ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.GradingShape ||
                                                                                                                                                          itm.RepositoryItemType == RepositoryItemType.LineShape
                                                                                                                                                          ));
        }

        private void OnExportCommandExecute()
        {
            var dialog = new CommonOpenFileDialog();
            // DefaultDirectory and InitialDirectory both point to the remembered folder.
            dialog.DefaultDirectory = InterProcessData.GetLastDirectoryForImportExportKnitExplorer();
            dialog.InitialDirectory = dialog.DefaultDirectory;
            dialog.IsFolderPicker = true;
            dialog.EnsurePathExists = true;

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                dialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
            }
            // Schemas are sorted by numeric version in ascending order and then reversed, so
            // versions 3, 5 and 4 become 5, 4, 3 and the newest is at index 0.
            var fileVersions = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

            var grp = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var comboBox = new CommonFileDialogComboBox("cb1");
            foreach (var version in fileVersions)
            {
                // An entry without a title shows just the version; for version "2.1" with title
                // "Beta", the entry reads "2.1 (Beta)".
                if (string.IsNullOrEmpty(version.SchemaTitle))
                    comboBox.Items.Add(new CommonFileDialogComboBoxItem(version.SchemaVersion));
                else
                    comboBox.Items.Add(new CommonFileDialogComboBoxItem($"{version.SchemaVersion} ({version.SchemaTitle})"));

            }
            // The combo items are added in the same order as fileVersions, so index 0 preselects
            // the newest version, and SelectedIndex later maps straight back into the list.
            comboBox.SelectedIndex = 0;
            grp.Items.Add(comboBox);
            dialog.Controls.Add(grp);


            // Passing the main window as owner makes the dialog modal to it.
            var showDialog = dialog.ShowDialog(Application.Current.MainWindow);
            if (showDialog == CommonFileDialogResult.Cancel)
            {
                return;
            }
            // For a chosen folder "C:\Out", this gives "C:\Out\", which is both remembered and
            // used as the prefix for every file name.
            var fileName = dialog.FileName + "\\";
            InterProcessData.SetLastDirectoryForImportExportKnitExplorer(fileName);
            var successfullyExportedFiles = new List<string>();
            var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            foreach (var item in providerViewModel.SelectedItems)
            {
                // CanExportElement is checked again for each item; items it rejects are skipped
                // without a message.
                if (CanExportElement(item))
                {
                    var file = BuildFileName(fileName, item);

                    // Before an existing file is overwritten, the user chooses: Yes overwrites, No
                    // skips this item, and Cancel stops the whole loop.
                    if (File.Exists(file))
                    {
                        var textPart1 = Translation["KnitExplorer_ExportFileMessageBox_TextFileExistQuestionOverrideTextPart1"];
                        var textPart2 = Translation["KnitExplorer_ExportFileMessageBox_TextFileExistQuestionOverrideTextPart2"];
                        var messageBoxText = $"{textPart1}\n\n{file}\n\n{textPart2}";
                        string caption = Translation["KnitExplorer_ExportFileMessageBox_TextFileExistQuestionOverrideTitle"].ToString();
                        switch (PhxMessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Information))
                        {
                            case MessageBoxResult.No:
                                continue;
                            case MessageBoxResult.Cancel:
                                // The jump skips the remaining items but still restores the cursor
                                // and still reports files that were written before the cancel.
                                goto exportFinished;

                        }
                    }
                    // The combo box is read after the dialog has closed, so the version chosen
                    // there applies to every item in this export.
                    var result = ExportElement(file, fileVersions[comboBox.SelectedIndex], item);
                    // A failed item shows an error box and the loop goes on with the next one.
                    if (result == false)
                    {
                        string message = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                        string title = Translation["Error"].ToString();
                        PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // Only the bare file name is collected for the summary shown at the end.
                        successfullyExportedFiles.Add(Path.GetFileName(file));
                    }
                }
            }
            exportFinished:
            System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            // The summary appears only if at least one file was written; when all items fail or
            // are skipped, no summary is shown.
            if (successfullyExportedFiles.Any())
            {
                string successMessage = Translation["KnitExplorer_ExportFileMessageBox_TextExportSuccceedText"].ToString() + "\n";
                // Builds the heading and a line break, then one line per file of the form newline,
                // tab, name.
                successfullyExportedFiles.ForEach(file =>
                                                  successMessage = successMessage + "\n\t" + file);
                PhxMessageBox.Show(successMessage, Translation["KnitExplorer_ExportFileMessageBox_TextExportSuccceedTitle"].ToString(), MessageBoxButton.OK);
            }
        }
    }
}
